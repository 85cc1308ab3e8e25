/*
 * Caches each type's public instance properties in a thread-safe dictionary, so reflection runs
 * once per type and later callers share the same array.
 */
using System.Collections.Concurrent;
using System.Reflection;

namespace Server.Helmets.Query.Repository.Concrete.Db;

public static class PropertiesInfo
{
    private static readonly ConcurrentDictionary<Type, PropertyInfo[]> _properties = new();

    public static PropertyInfo[] Get(Type obj)
    {
        ArgumentNullException.ThrowIfNull(obj, nameof(obj));

        var items = _properties.GetOrAdd(obj, t => t.GetProperties());

        return items;
    }
}
