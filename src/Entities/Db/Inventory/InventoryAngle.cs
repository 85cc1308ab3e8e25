/*
 * Holds a tilt reading as a byte, so 0 to 255, together with a MetricsState, and Metrics fixed to
 * Angle.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryAngle : InventorySpecific, IInventoryAngle
{
    public Metrics Metrics { get; } = Metrics.Angle;

    public int[] LocationGeofences { get; set; } = Array.Empty<int>();
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    public MetricsState MetricsState { get; set; }

    public byte AngleTilt { get; set; }

    /// <summary>
    /// Unknown is tracked through MetricsState only, so SetUnknown overwrites any earlier state and
    /// IsUnknown then returns true while AngleTilt keeps its value.
    /// </summary>
    public bool IsUnknown()
    {
        return MetricsState == MetricsState.Unknown;
    }

    public void SetUnknown()
    {
        MetricsState = MetricsState.Unknown;
    }
}
