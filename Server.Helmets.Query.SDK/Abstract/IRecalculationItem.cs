namespace Server.Helmets.Query.SDK.Abstract;

/// <summary>A period of a helmet's rows that must be recalculated.</summary>
public interface IRecalculationItem
{
}

/// <summary>One row of a helmet's activity report.</summary>
public interface IHelmetActivityItem
{
}
