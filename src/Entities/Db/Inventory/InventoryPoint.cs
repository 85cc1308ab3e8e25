/*
 * Record of a location point: coordinates, speed, course and the other location fields, plus point
 * status and motion, over the serial and times inherited from InventorySpecific. Unlike the event
 * records, its MetricsState can be switched to Unknown and checked.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;
using System;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryPoint : InventorySpecific, IInventoryPoint
{
    public Metrics Metrics { get; } = Metrics.Point;
    /// <summary>
    /// No initializer, so it starts at the enum's default value rather than Valid as in the event
    /// records.
    /// </summary>
    public MetricsState MetricsState { get; set; }
    public int[] LocationGeofences { get; set; } = [];

    public LocationSource LocationSource { get; set; }
    public double LocationLat { get; set; }
    public double LocationLon { get; set; }
    public uint LocationSpeed { get; set; }
    public ushort LocationCourse { get; set; }
    public short LocationZ { get; set; }
    public short LocationRssi { get; set; }
    public long LocationRadar { get; set; }
    public PointStatus PointStatus { get; set; }
    public MotionState MotionState { get; set; }
    /// <summary>
    /// -1 until assigned, the same default InventoryRaw uses.
    /// </summary>
    public int MotionValue { get; set; } = -1;

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Only MetricsState decides this; SetUnknown below sets it, so IsUnknown returns true right
    /// after that call.
    /// </summary>
    public bool IsUnknown() => MetricsState == MetricsState.Unknown;

    public void SetUnknown()
    {
        MetricsState = MetricsState.Unknown;
    }
}
