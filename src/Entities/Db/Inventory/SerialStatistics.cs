/*
 * Groups serials under one geofence id from a start time, with Serials null until assigned.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class SerialStatistics : ISerialStatistics
{
    public DateTimeOffset From { get; set; }
    public int GeofenceId { get; set; }
    public long[] Serials { get; set; } = null!;
}
