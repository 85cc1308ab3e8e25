/*
 * Flat record that can hold a reading of any kind: it implements every per-kind inventory
 * interface at once, with one property per field across all of them, and the settable Metrics
 * tells which group applies. Serial and the two times are declared here instead of being
 * inherited, since the class does not derive from InventorySpecific. Groups that are not set keep
 * their defaults.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;
using System;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

/// <summary>
/// Implementing all these interfaces implicitly lets one instance be passed wherever any single
/// kind is expected; each public property here satisfies every implemented interface member with
/// the same name and type.
/// </summary>
public class InventoryRaw :
    IInventoryRaw,
    IInventoryAccelerometer,
    IInventoryAngle,
    IInventoryBattery,
    IInventoryBluetooth,
    IInventoryDangerZone,
    IInventoryLocation,
    IInventoryDistance,
    IInventoryFall,
    IInventoryMotion,
    IInventoryOnline,
    IInventoryOutOfRange,
    IInventoryPressure,
    IInventorySatInfo,
    IInventorySensorInt,
    IInventoryShock,
    IInventorySos,
    IInventorySystem,
    IInventoryTemperature,
    IInventoryChargeOn,
    IInventoryChargeOff,
    IInventoryChargeLow,
    IInventoryWentOnline,
    IInventoryWentOffline
{
    public long Serial { get; set; }
    public DateTimeOffset EventTime { get; set; }
    public DateTimeOffset ReceivedTime { get; set; }

    /// <summary>
    /// Settable here, unlike the getter-only Metrics of the per-kind records, because this one
    /// class carries every kind.
    /// </summary>
    public Metrics Metrics { get; set; }
    public MetricsState MetricsState { get; set; }

    // Accelerometer
    public sbyte AccelerometerX { get; set; }
    public sbyte AccelerometerY { get; set; }
    public sbyte AccelerometerZ { get; set; }

    // Angle
    public byte AngleTilt { get; set; }

    // Battery
    public ChargeState BatteryState { get; set; }
    public ushort BatteryVoltageMv { get; set; }
    public byte BatterySoc { get; set; }
    public byte BatterySoh { get; set; }
    public double BatteryTemp { get; set; }
    public uint BatteryCapacity { get; set; }
    public int BatteryAvgCurr { get; set; }
    
    // Bluetooth
    public string BluetoothName { get; set; }
    
    // DangerZone
    public int DangerZoneGeofenceId { get; set; }
    public string DangerZoneGeofenceName { get; set; }
    public DangerZoneAction DangerZoneAction { get; set; }

    // Distance
    public ushort[] DistanceValues { get; set; } = [];
    /// <summary>
    /// DistanceValues above starts as an empty array, not null, so a raw record without distance
    /// data can still be enumerated.
    /// </summary>
    public ushort DistanceMinValue { get; set; }

    // Fall
    public ushort FallDuration { get; set; }

    // Location
    public LocationSource LocationSource { get; set; }
    public double LocationLat { get; set; }
    public double LocationLon { get; set; }
    public uint LocationSpeed { get; set; }
    public ushort LocationCourse { get; set; }
    public short LocationZ { get; set; }
    public short LocationRssi { get; set; }
    public long LocationRadar { get; set; }

    // Motion
    public MotionState MotionState { get; set; }

    // Online
    public OnlineStatus OnlineState { get; set; }
    public int OnlineCount { get; set; }

    // OutOfRange
    public double OutOfRangeValue { get; set; }
    public double OutOfRangeMinValue { get; set; }
    public double OutOfRangeMaxValue { get; set; }
    public int PermissibleValueId { get; set; }
    public string PermissibleValueName { get; set; }
    public MetricsPermissibleValue PermissibleValueSource { get; set; }

    // Pressure
    public double PressureValue { get; set; }
    public double PressureTemperature { get; set; }

    // SatInfo
    public GnssFixMode SatInfoFixMode { get; set; }
    public byte SatInfoSatsInView { get; set; }
    public byte SatInfoSatsUsed { get; set; }
    public byte SatInfoNum { get; set; }
    public int SatInfoSignal { get; set; }
    public ushort SatInfoAzimuth { get; set; }
    public ushort SatInfoElevation { get; set; }

    // SensorInt
    public int SensorIntType { get; set; }
    public int SensorIntState { get; set; }

    // Shock
    public ushort ShockDuration { get; set; }
    public ushort ShockMaxAxel { get; set; }
    public byte ShockThresholdNum { get; set; }
    public ushort ShockThresholdDuration { get; set; }
    public ushort ShockThresholdLevel { get; set; }

    // Sos
    public string Comment { get; set; }

    // System
    public uint SystemSoftwareVersion { get; set; }
    public uint SystemHardwareVersion { get; set; }
    public uint SystemSettingsVersion { get; set; }
    public ResetCause SystemResetCause { get; set; }

    // Temperature
    public double TemperatureValue { get; set; }

    /// <summary>
    /// Defaults to an empty array like the per-kind records, so callers can enumerate geofences
    /// without a null check.
    /// </summary>
    public int[] LocationGeofences { get; set; } = [];

    // Incident
    public bool IsIncident { get; set; }

    // Restart
    public bool HasRestart { get; set; }

    // Motion
    public int MotionValue { get; set; } = -1;

    /// <summary>
    /// MinValue stays in both previous-time properties until they are assigned, the same default
    /// the per-kind records use; IsIncident above defaults to false here, unlike the true default
    /// in the event records.
    /// </summary>
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    /// <summary>
    /// Starts at -1, as does MotionValue above, matching InventoryPoint.
    /// </summary>
    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Always reports known and SetUnknown does nothing, so a raw record never enters the unknown
    /// state whatever MetricsState holds.
    /// </summary>
    public bool IsUnknown() => false;
    public void SetUnknown() { }
}
