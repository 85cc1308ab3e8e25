// Sensor messages reported by a helmet; EventTime is encoded by EventTimeDecoder (the SDK's incoming device messages, written here with what src/ uses).
using Server.Helmets.Query.SDK.Enums;
using ChargeStateEnum = Server.Helmets.Query.SDK.Enums.ChargeState;

namespace Server.Helmets.Query.SDK.Models.IncomingEvents;

public class AccelerometerData
{
    /// <summary>
    /// Decoding casts this unchecked to long, so a count above long.MaxValue turns negative, and a
    /// count outside DateTimeOffset's range makes FromUnixTimeMilliseconds throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public ulong EventTime { get; set; }
    public int X { get; set; }
    public int Y { get; set; }
    public int Z { get; set; }
}

public class AngleData
{
    public ulong EventTime { get; set; }
    public int Tilt { get; set; }
}

public class BatteryData
{
    public ulong EventTime { get; set; }
    /// <summary>
    /// Typed through the ChargeStateEnum alias because inside this class the name ChargeState also
    /// means this property and the nested Types.ChargeState class.
    /// </summary>
    public ChargeStateEnum ChargeState { get; set; }
    public uint VoltageMv { get; set; }
    public uint Voltage { get; set; }
    public uint SOC { get; set; }
    public uint SOH { get; set; }
    public uint BatTemp { get; set; }
    public uint Capacity { get; set; }
    public int AvgCurr { get; set; }

    public static class Types
    {
        public static class ChargeState
        {
            /// <summary>
            /// Lets callers write BatteryData.Types.ChargeState.Discharging and get the shared SDK
            /// enum value through a nested path.
            /// </summary>
            public const ChargeStateEnum Discharging = ChargeStateEnum.Discharging;
        }
    }
}

public class DistanceData
{
    public ulong EventTime { get; set; }
    public uint MinValue { get; set; }
    /// <summary>
    /// Starts as an empty list; MinValue is a separate field and is not computed from SensValue
    /// here.
    /// </summary>
    public List<uint> SensValue { get; set; } = [];
}

public class FallData
{
    public ulong EventTime { get; set; }
    public uint Duration { get; set; }
}

public class MotionData
{
    public ulong EventTime { get; set; }
    public MotionState Tag { get; set; }
}

public class PressureData
{
    public ulong EventTime { get; set; }
    public uint Value { get; set; }
    public uint Temperature { get; set; }
}

public class ShockData
{
    /// <summary>
    /// Named EventTimeMs where the other sensor messages use EventTime, so code reading times
    /// across message types must handle this class apart.
    /// </summary>
    public ulong EventTimeMs { get; set; }
    public uint TimeExceedMs { get; set; }
    public uint ThresholdTime { get; set; }
    public uint ThresholdTag { get; set; }
    public uint ThresholdLevel { get; set; }
}

public class SOSData
{
    public ulong EventTime { get; set; }
}

/// <summary>
/// The one sensor message with no event time field.
/// </summary>
public class SystemData
{
    public uint HwVer { get; set; }
    public uint FwVer { get; set; }
    public ResetCause ResetCause { get; set; }
}

public class TemperatureData
{
    public ulong EventTime { get; set; }
    public uint Value { get; set; }
}
