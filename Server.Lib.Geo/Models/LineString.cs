namespace Server.Lib.Geo.Models;

/// <summary>
/// GeoJSON LineString coordinates: points in order.
/// </summary>
public class LineString : LinkedList<Point>
{
}
