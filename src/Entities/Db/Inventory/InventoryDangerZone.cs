/*
 * Describes a danger-zone incident: position fields (source, latitude, longitude, speed, course,
 * Z, RSSI and radar), the geofence id and name involved, and a DangerZoneAction. Metrics is fixed
 * to Zone, MetricsState starts at On, IsIncident starts true and geofence ids start empty.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryDangerZone : InventorySpecific, IInventoryDangerZone
{
    public Metrics Metrics { get; } = Metrics.Zone;

    public MetricsState MetricsState { get; set; } = MetricsState.On;

    public int[] LocationGeofences { get; set; } = Array.Empty<int>();

    public LocationSource LocationSource { get; set; }
    public double LocationLat { get; set; }
    public double LocationLon { get; set; }
    /// <summary>
    /// Speed is a uint and course a ushort, so neither can hold a negative value.
    /// </summary>
    public uint LocationSpeed { get; set; }
    public ushort LocationCourse { get; set; }
    public short LocationZ { get; set; }
    public short LocationRssi { get; set; }
    public long LocationRadar { get; set; }

    public int DangerZoneGeofenceId { get; set; }
    public string DangerZoneGeofenceName { get; set; }
    public DangerZoneAction DangerZoneAction { get; set; }

    public string Comment { get; set; }

    public bool IsIncident { get; set; } = true;
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Never reports unknown, and SetUnknown leaves every field untouched.
    /// </summary>
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }
}
