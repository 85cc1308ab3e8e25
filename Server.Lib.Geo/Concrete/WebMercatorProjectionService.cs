using NetTopologySuite.Geometries;
using Server.Lib.Geo.Abstract;

namespace Server.Lib.Geo.Concrete;

/// <summary>
/// Spherical Web Mercator (EPSG:3857): X easting and Y northing in metres, true to scale at the
/// equator and stretched by 1 / cos(lat) elsewhere.
/// </summary>
public class WebMercatorProjectionService : IProjectionService
{
    private const int Srid = 3857;
    private const double EarthRadius = 6378137D;
    private const double MaxLatitude = 85.05112878D;
    private static readonly GeometryFactory Factory = new(new PrecisionModel(), Srid);

    public Point ToLocal(Models.Point point)
    {
        var lat = Math.Clamp(point[0], -MaxLatitude, MaxLatitude) * Math.PI / 180D;
        var lon = point[1] * Math.PI / 180D;
        var x = EarthRadius * lon;
        var y = EarthRadius * Math.Log(Math.Tan(Math.PI / 4D + lat / 2D));
        return Factory.CreatePoint(new Coordinate(x, y));
    }
}
