/*
 * Flat record that holds the fields of every metric kind side by side. These cover activity, tilt,
 * battery, Bluetooth name, condition, danger zone, distance, fall, location, motion, on and online
 * state, out-of-range and permissible value. They also cover pressure, satellite info, sensor,
 * system, shock and temperature. Like InventoryIncident, it declares its own Serial and times
 * instead of inheriting InventorySpecific. Its only logic is its defaults and an unknown check
 * that never reports unknown.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryLookupCondition :
    IInventoryLookupCondition
{
    public long Serial { get; set; }

    public DateTimeOffset EventTime { get; set; }

    public DateTimeOffset ReceivedTime { get; set; }

    /// <summary>
    /// Metrics and MetricsState are plain settable properties, so the kind of row is set by whoever
    /// fills it rather than fixed by the type.
    /// </summary>
    public Metrics Metrics { get; set; }

    public MetricsState MetricsState { get; set; }

    public BoolCondition ActiveState { get; set; }

    public byte AngleTilt { get; set; }

    public ChargeState BatteryState { get; set; }

    public ushort BatteryVoltageMv { get; set; }

    public byte BatterySoc { get; set; }

    public byte BatterySoh { get; set; }

    public double BatteryTemp { get; set; }

    public uint BatteryCapacity { get; set; }

    public int BatteryAvgCurr { get; set; }

    public string? BluetoothName { get; set; }

    public HelmetCondition Condition { get; set; }

    public int DangerZoneGeofenceId { get; set; }

    public string? DangerZoneGeofenceName { get; set; }

    public DangerZoneAction DangerZoneAction { get; set; }

    /// <summary>
    /// DistanceValues and LocationGeofences start as empty arrays, so a row can be enumerated
    /// without a null check even when those metrics were never filled.
    /// </summary>
    public ushort[] DistanceValues { get; set; } = [];

    public ushort DistanceMinValue { get; set; }

    public ushort FallDuration { get; set; }

    public long LocationRadar { get; set; }

    public double LocationLon { get; set; }

    public double LocationLat { get; set; }

    public uint LocationSpeed { get; set; }

    public ushort LocationCourse { get; set; }

    public LocationSource LocationSource { get; set; }

    public short LocationZ { get; set; }

    public short LocationRssi { get; set; }

    public int[] LocationGeofences { get; set; } = [];

    public PointStatus PointStatus { get; set; }

    public MotionState MotionState { get; set; }

    /// <summary>
    /// Defaults to -1, as in InventoryMotion, so a real reading of 0 differs from a value that was
    /// never assigned.
    /// </summary>
    public int MotionValue { get; set; } = -1;

    public BoolCondition OnState { get; set; }

    public OnlineStatus OnlineState { get; set; }

    public int OnlineCount { get; set; }

    public double OutOfRangeValue { get; set; }

    public double OutOfRangeMinValue { get; set; }

    public double OutOfRangeMaxValue { get; set; }

    public int PermissibleValueId { get; set; }

    public string? PermissibleValueName { get; set; }

    public MetricsPermissibleValue PermissibleValueSource { get; set; }

    public double PressureValue { get; set; }

    public double PressureTemperature { get; set; }

    public GnssFixMode SatInfoFixMode { get; set; }

    public byte SatInfoSatsInView { get; set; }

    public byte SatInfoSatsUsed { get; set; }

    public byte SatInfoNum { get; set; }

    public int SatInfoSignal { get; set; }

    public ushort SatInfoAzimuth { get; set; }

    public ushort SatInfoElevation { get; set; }

    public int SensorIntType { get; set; }

    public int SensorIntState { get; set; }

    public uint SystemSoftwareVersion { get; set; }

    public uint SystemHardwareVersion { get; set; }

    public uint SystemSettingsVersion { get; set; }

    public ResetCause SystemResetCause { get; set; }

    public ushort ShockDuration { get; set; }

    public ushort ShockMaxAxel { get; set; }

    public byte ShockThresholdNum { get; set; }

    public ushort ShockThresholdDuration { get; set; }

    public ushort ShockThresholdLevel { get; set; }

    public double TemperatureValue { get; set; }

    public string? Comment { get; set; }

    /// <summary>
    /// Unlike InventoryIncident, IsIncident defaults to false here, while HasRestart still defaults
    /// to true.
    /// </summary>
    public bool IsIncident { get; set; }

    public bool HasRestart { get; set; } = true;

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;

    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Always returns false, and SetUnknown below changes nothing, so a lookup row never counts as
    /// unknown.
    /// </summary>
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }
}
