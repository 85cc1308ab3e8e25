using Server.Lib.Geo.Models;

namespace Server.Lib.Geo.Abstract;

/// <summary>
/// Projects a WGS84 point ([lat, lon, ...]) to planar metric coordinates.
/// </summary>
public interface IProjectionService
{
    NetTopologySuite.Geometries.Point ToLocal(Point point);
}
