/*
 * Activity row tying a serial to a geofence id over a From–To span, carrying the same Sign,
 * Version and InsertAt fields as InventoryStateVCMT.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class ReportActivityVCMT : IReportActivityVCMT
{
    public DateTimeOffset From { get; set; }
    public DateTimeOffset To { get; set; }
    public long Serial { get; set; }
    public int GeofenceId { get; set; }
    public sbyte Sign { get; set; }
    public ulong Version { get; set; }
    public DateTimeOffset InsertAt { get; set; }
}
