/*
 * Record of a hit event with its duration, ShockMaxAxel and threshold fields, plus a comment and
 * an incident flag, over InventorySpecific's serial and times.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;
using System;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryShock : InventorySpecific, IInventoryShock
{
    public Metrics Metrics { get; } = Metrics.Hit;
    public MetricsState MetricsState { get; set; } = MetricsState.Valid;
    public int[] LocationGeofences { get; set; } = [];

    public ushort ShockDuration { get; set; }
    public ushort ShockMaxAxel { get; set; }
    public byte ShockThresholdNum { get; set; }
    public ushort ShockThresholdDuration { get; set; }
    public ushort ShockThresholdLevel { get; set; }
    public string Comment { get; set; }
    /// <summary>
    /// Defaults to true, as in the other event records; InventoryRaw defaults it to false.
    /// </summary>
    public bool IsIncident { get; set; } = true;

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Never unknown; SetUnknown is a no-op.
    /// </summary>
    public bool IsUnknown() => false;
    public void SetUnknown() { }
}
