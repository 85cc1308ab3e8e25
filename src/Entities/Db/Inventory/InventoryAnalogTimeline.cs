/*
 * Flattens the state of one serial at one event time into a single row spanning every metric:
 * active state, tilt, condition, motion, on state, online status and sensor values. Unlike the
 * other inventory records here it does not derive from InventorySpecific, so Serial, EventTime and
 * ReceivedTime are declared in this class, and Metrics is settable rather than fixed.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryAnalogTimeline : IInventoryAnalogTimeline
{
    public int[] LocationGeofences { get; set; } = Array.Empty<int>();
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    public long Serial { get; set; }
    public DateTimeOffset EventTime { get; set; }
    public DateTimeOffset ReceivedTime { get; set; }

    public Metrics Metrics { get; set; }
    public MetricsState MetricsState { get; set; }

    public BoolCondition ActiveState { get; set; }

    public byte AngleTilt { get; set; }

    public HelmetCondition Condition { get; set; }

    public MotionState MotionState { get; set; }
    /// <summary>
    /// MotionValue starts at -1 rather than 0 until a value is assigned.
    /// </summary>
    public int MotionValue { get; set; } = -1;

    public BoolCondition OnState { get; set; }

    public OnlineStatus OnlineState { get; set; }
    public int OnlineCount { get; set; }

    public int SensorIntType { get; set; }
    public int SensorIntState { get; set; }

    /// <summary>
    /// Never reports unknown, and SetUnknown does nothing, whatever the fields hold.
    /// </summary>
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }
}
