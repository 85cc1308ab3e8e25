namespace Server.Lib.Geo.Models;

/// <summary>
/// GeoJSON feature: a geometry whose coordinates have type TGeometry, plus typed properties.
/// </summary>
public class Feature<TGeometry, TProperties>
{
    public Geometry<TGeometry> Geometry { get; set; }
    public TProperties Properties { get; set; }
}
