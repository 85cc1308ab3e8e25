/*
 * Geofence row owned by a company id, with a category, flags for detecting entry and exit, a floor
 * list, and polygons held as three levels of nested arrays of double pairs. Floors and Polygons
 * stay null until assigned.
 */
using Server.Helmets.Broker.SDK.Models.Responses.Customer;

namespace Server.Helmets.Query.Repository.Entities.Db.Broker;

public class Geofence
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    public int CompanyId { get; set; }
    public GeofenceCategory Category { get; set; }
    public bool NeedDetectEntry { get; set; }
    public bool NeedDetectExit { get; set; }
    public short[] Floors { get; set; } = null!;
    public Tuple<double, double>[][][] Polygons { get; set; } = null!;
}
