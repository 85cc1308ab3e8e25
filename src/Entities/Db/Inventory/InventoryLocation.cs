/*
 * Stores one location fix for a device: source, latitude, longitude, speed, course, Z, RSSI and
 * radar, plus a MetricsState.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryLocation : InventorySpecific, IInventoryLocation
{
    public MetricsState MetricsState { get; set; }

    public LocationSource LocationSource { get; set; }

    public double LocationLat { get; set; }

    public double LocationLon { get; set; }

    public uint LocationSpeed { get; set; }

    public ushort LocationCourse { get; set; }

    public short LocationZ { get; set; }

    public short LocationRssi { get; set; }

    public long LocationRadar { get; set; }

    /// <summary>
    /// Get-only with an initializer, so every instance reports Location and it cannot be changed
    /// after construction.
    /// </summary>
    public Metrics Metrics { get; } = Metrics.Location;
}
