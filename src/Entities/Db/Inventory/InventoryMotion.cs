/*
 * Holds a movement reading: a MotionState, a numeric MotionValue starting at -1 and the geofences,
 * with Metrics fixed to Movement.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryMotion : InventorySpecific, IInventoryMotion
{
    public MotionState MotionState { get; set; }

    public int MotionValue { get; set; } = -1;

    public int[] LocationGeofences { get; set; } = [];

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;

    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Unknown is a value of MotionState itself. Calling SetUnknown makes this true until
    /// MotionState is assigned again.
    /// </summary>
    public bool IsUnknown()
    {
        return MotionState == MotionState.Unknown;
    }

    public void SetUnknown()
    {
        MotionState = MotionState.Unknown;
    }

    public Metrics Metrics { get; } = Metrics.Movement;
}
