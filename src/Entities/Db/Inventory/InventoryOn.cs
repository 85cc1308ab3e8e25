/*
 * Holds a device's on state as a BoolCondition, along with its geofences and previous event and
 * received times. Metrics is fixed to On.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryOn : InventorySpecific, IInventoryOn
{
    public BoolCondition OnState { get; set; }

    public int[] LocationGeofences { get; set; } = [];

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;

    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Unknown is a value of OnState itself, so SetUnknown overwrites whatever state was stored and
    /// this then returns true.
    /// </summary>
    public bool IsUnknown()
    {
        return OnState == BoolCondition.Unknown;
    }

    public void SetUnknown()
    {
        OnState = BoolCondition.Unknown;
    }

    public Metrics Metrics { get; } = Metrics.On;
}
