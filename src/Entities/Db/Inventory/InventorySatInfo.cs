/*
 * Record of satellite info: fix mode, satellite counts, and a number, signal, azimuth and
 * elevation, over InventorySpecific's serial and times, with an unknown state driven by
 * MetricsState.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;
using System;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventorySatInfo : InventorySpecific, IInventorySatInfo
{
    public Metrics Metrics { get; } = Metrics.Sat;
    /// <summary>
    /// Starts at the enum default; only SetUnknown or a direct assignment changes it.
    /// </summary>
    public MetricsState MetricsState { get; set; }
    public int[] LocationGeofences { get; set; } = [];

    public GnssFixMode SatInfoFixMode { get; set; }
    public byte SatInfoSatsInView { get; set; }
    public byte SatInfoSatsUsed { get; set; }
    public byte SatInfoNum { get; set; }
    public int SatInfoSignal { get; set; }
    public ushort SatInfoAzimuth { get; set; }
    public ushort SatInfoElevation { get; set; }

    /// <summary>
    /// MinValue marks previous times that have not been assigned yet, the default every record
    /// class in this folder uses.
    /// </summary>
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    public bool IsUnknown() => MetricsState == MetricsState.Unknown;

    public void SetUnknown()
    {
        MetricsState = MetricsState.Unknown;
    }
}
