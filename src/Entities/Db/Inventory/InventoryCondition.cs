/*
 * Tracks a helmet's HelmetCondition, with Metrics fixed to Condition and geofence ids starting as
 * an empty array.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryCondition : InventorySpecific, IInventoryCondition
{
    public Metrics Metrics { get; } = Metrics.Condition;

    public int[] LocationGeofences { get; set; } = Array.Empty<int>();
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    public HelmetCondition Condition { get; set; }

    /// <summary>
    /// Both unknown methods read and write Condition, so SetUnknown followed by IsUnknown yields
    /// true.
    /// </summary>
    public bool IsUnknown()
    {
        return Condition == HelmetCondition.Unknown;
    }

    public void SetUnknown()
    {
        Condition = HelmetCondition.Unknown;
    }
}
