namespace Server.Lib.Geo.Models;

/// <summary>
/// GeoJSON geometry; TCoordinates is the coordinate container, e.g. LineString.
/// </summary>
public class Geometry<TCoordinates>
{
    public TCoordinates Coordinates { get; set; }
}
