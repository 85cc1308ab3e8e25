/*
 * Records whether a device is active as a BoolCondition, with Metrics fixed to Active and geofence
 * ids starting as an empty array rather than null.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryActive : InventorySpecific, IInventoryActive
{
    public Metrics Metrics { get; } = Metrics.Active;

    public int[] LocationGeofences { get; set; } = Array.Empty<int>();
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    public BoolCondition ActiveState { get; set; }

    /// <summary>
    /// IsUnknown and SetUnknown both work on ActiveState alone, so right after SetUnknown this
    /// returns true.
    /// </summary>
    public bool IsUnknown()
    {
        return ActiveState == BoolCondition.Unknown;
    }

    public void SetUnknown()
    {
        ActiveState = BoolCondition.Unknown;
    }
}
