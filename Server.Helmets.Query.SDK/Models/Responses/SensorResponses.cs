/*
 * Current-value payloads for single sensors, plus the recalculation item. The GPS reply reuses
 * Server.Lib.Geo's Point, a [lat, lon, ...] list, and lists geofences with their floors.
 */
using Server.Lib.Geo.Models;

namespace Server.Helmets.Query.SDK.Models.Responses;

public class ChargeSensorResponse
{
    /// <summary>
    /// Charge as volts and as percent.
    /// </summary>
    public float Volts { get; set; }
    public float Percent { get; set; }
    /// <summary>Seconds of charge left.</summary>
    public int TimeToLive { get; set; }
}

public class BleSensorResponse
{
    /// <summary>
    /// Unsigned here, while BleItem.Address is a signed long.
    /// </summary>
    public ulong Address { get; set; }
    public string Name { get; set; }
    public double Lat { get; set; }
    public double Lon { get; set; }
    public int Z { get; set; }
    public int Rssi { get; set; }
}

public class GpsSensorResponse
{
    public int Speed { get; set; }
    public int Course { get; set; }
    /// <summary>
    /// A Server.Lib.Geo Point: latitude first, then longitude.
    /// </summary>
    public Point Point { get; set; }
    public List<GeofenceConditionResponse> Geofences { get; set; }
    public int Sats { get; set; }
    public int SatsAvgSignal { get; set; }
}

public class GeofenceConditionResponse
{
    public int Id { get; set; }
    public string Name { get; set; }
    public short[] Floors { get; set; }
}

public class TimezoneResponse
{
    /// <summary>
    /// Offset in minutes alongside the Olson zone name.
    /// </summary>
    public int OffsetMinutes { get; set; }
    public string OlsonName { get; set; }
}

public class VersionResponse
{
    public uint SoftwareVersion { get; set; }
    public uint HardwareVersion { get; set; }
    public uint SettingsVersion { get; set; }
}

/// <summary>
/// A recalculation period: the event-time bounds, the serials involved and the received times.
/// ReceivedTimes uses DateTime, so unlike the DateTimeOffset bounds it carries no offset.
/// </summary>
public class RecalculationResponse : Abstract.IRecalculationItem
{
    public DateTimeOffset MinEventTime { get; set; }
    public DateTimeOffset MaxEventTime { get; set; }
    public long[] UniqSerials { get; set; }
    public long[] Serials { get; set; }
    public DateTime[] ReceivedTimes { get; set; }
}
