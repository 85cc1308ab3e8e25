/*
 * Lets callers sort an IQueryable by a property named at runtime. Each method builds an x =>
 * x.Property lambda from expression trees, finds the matching two-parameter generic Queryable
 * method by reflection, closes it over the element and property types, and invokes it, so the sort
 * becomes part of the query expression instead of running in memory. Call OrderBy first; ThenBy
 * needs its ordered result.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Server.Helmets.Query.Repository.Extensions;

/// <summary>
/// Merge a LINQ query with an OrderBy using reflection (for non complex code).
/// </summary>
public static class LinqExtension
{
    public static IOrderedQueryable<TSource> OrderBy<TSource>(this IQueryable<TSource> query, string propertyName, bool asc = true)
    {
        var methodName = asc ? "OrderBy" : "OrderByDescending";
        var type = typeof(TSource); 
        // For an unknown name GetProperty returns null, but Expression.Property two lines below
        // throws ArgumentException before that null is used.
        var property = type.GetProperty(propertyName); 
        var parameter = Expression.Parameter(type, "x"); 
        var propertyAccess = Expression.Property(parameter, propertyName); 
        var orderByExpression = Expression.Lambda(propertyAccess, parameter); 
        // Queryable also has an overload taking an IComparer; keeping only two-parameter
        // definitions leaves exactly one match for Single.
        var resultExpression = typeof(Queryable).GetMethods()
            .Where(m => m.Name == methodName && m.IsGenericMethodDefinition)
            .Where(m => m.GetParameters().ToList().Count == 2)
            .Single().MakeGenericMethod(new[] { type, property.PropertyType }); 
        // The first argument to Invoke is ignored because the Queryable method is static.
        return (IOrderedQueryable<TSource>)resultExpression.Invoke(resultExpression, new object[] { query, orderByExpression });
    }


    public static IOrderedQueryable<TSource> ThenBy<TSource>(this IOrderedQueryable<TSource> query, string propertyName, bool asc = true)
    {
        var methodName = asc ? "ThenBy" : "ThenByDescending";
        var type = typeof(TSource);
        var property = type.GetProperty(propertyName);
        var parameter = Expression.Parameter(type, "x");
        var propertyAccess = Expression.Property(parameter, propertyName);
        var orderByExpression = Expression.Lambda(propertyAccess, parameter);
        // Same lookup as OrderBy, choosing ThenBy or ThenByDescending by asc.
        var resultExpression = typeof(Queryable).GetMethods()
            .Where(m => m.Name == methodName && m.IsGenericMethodDefinition)
            .Where(m => m.GetParameters().ToList().Count == 2)
            .Single().MakeGenericMethod(new[] { type, property.PropertyType });
        return (IOrderedQueryable<TSource>)resultExpression.Invoke(resultExpression, new object[] { query, orderByExpression });
    }
}
