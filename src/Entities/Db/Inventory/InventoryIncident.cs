/*
 * Flat record for an incident of any metric. It declares its own Serial, EventTime and
 * ReceivedTime instead of inheriting InventorySpecific. It carries the danger zone, fall,
 * location, out-of-range, permissible value, shock and system fields side by side, so one type can
 * hold whichever kind Metrics names.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryIncident :
    IInventoryIncident
{
    public long Serial { get; set; }

    public DateTimeOffset EventTime { get; set; }

    public DateTimeOffset ReceivedTime { get; set; }

    /// <summary>
    /// Settable here, unlike the get-only Metrics on the per-metric types, so the same class can
    /// describe any incident kind.
    /// </summary>
    public Metrics Metrics { get; set; }

    public MetricsState MetricsState { get; set; }

    public int DangerZoneGeofenceId { get; set; }

    public string? DangerZoneGeofenceName { get; set; }

    public DangerZoneAction DangerZoneAction { get; set; }

    public ushort FallDuration { get; set; }

    public long LocationRadar { get; set; }

    public double LocationLon { get; set; }

    public double LocationLat { get; set; }

    public uint LocationSpeed { get; set; }

    public ushort LocationCourse { get; set; }

    public LocationSource LocationSource { get; set; }

    public short LocationZ { get; set; }

    public short LocationRssi { get; set; }

    /// <summary>
    /// Starts as an empty array rather than null, so it can be enumerated without a null check.
    /// </summary>
    public int[] LocationGeofences { get; set; } = [];

    public double OutOfRangeValue { get; set; }

    public double OutOfRangeMinValue { get; set; }

    public double OutOfRangeMaxValue { get; set; }

    public int PermissibleValueId { get; set; }

    public string? PermissibleValueName { get; set; }

    public MetricsPermissibleValue PermissibleValueSource { get; set; }

    public ushort ShockDuration { get; set; }

    public ushort ShockMaxAxel { get; set; }

    public byte ShockThresholdNum { get; set; }

    public ushort ShockThresholdDuration { get; set; }

    public ushort ShockThresholdLevel { get; set; }

    public uint SystemSoftwareVersion { get; set; }

    public uint SystemHardwareVersion { get; set; }

    public uint SystemSettingsVersion { get; set; }

    public ResetCause SystemResetCause { get; set; }

    public string? Comment { get; set; }

    /// <summary>
    /// A new instance starts with both IsIncident and HasRestart set to true.
    /// </summary>
    public bool IsIncident { get; set; } = true;

    public bool HasRestart { get; set; } = true;

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;

    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Always returns false, and SetUnknown below changes nothing, so an incident record is never
    /// reported as unknown.
    /// </summary>
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }
}
