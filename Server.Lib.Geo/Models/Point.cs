namespace Server.Lib.Geo.Models;

/// <summary>
/// Coordinate list [lat, lon] or [lat, lon, from] or [lat, lon, from, to]; times are Unix seconds
/// and a point without its own end time ends when it starts.
/// </summary>
public class Point : List<double>
{
    private const int FromIndex = 2;
    private const int ToIndex = 3;

    public double GetUFrom() => this[FromIndex];

    public double GetUTo() => Count > ToIndex ? this[ToIndex] : this[FromIndex];

    /// <summary>
    /// Keeps the end time: an instant point first gets an explicit end equal to its old start.
    /// </summary>
    public void SetUFrom(double unixSeconds)
    {
        if (Count == ToIndex)
        {
            Add(this[FromIndex]);
        }

        this[FromIndex] = unixSeconds;
    }

    public void SetUTo(double unixSeconds)
    {
        if (Count > ToIndex)
        {
            this[ToIndex] = unixSeconds;
        }
        else
        {
            Add(unixSeconds);
        }
    }

    public DateTimeOffset GetFrom() => DateTimeOffset.UnixEpoch.AddSeconds(GetUFrom());

    public DateTimeOffset GetTo() => DateTimeOffset.UnixEpoch.AddSeconds(GetUTo());
}
