/*
 * Record carrying an integer sensor type and state over InventorySpecific's serial and times,
 * where a zero state counts as unknown.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;
using System;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventorySensorInt : InventorySpecific, IInventorySensorInt
{
    public Metrics Metrics { get; } = Metrics.SensorIn;
    public MetricsState MetricsState { get; set; } = MetricsState.Valid;
    public int[] LocationGeofences { get; set; } = [];

    public int SensorIntType { get; set; }
    public int SensorIntState { get; set; }

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// True if MetricsState is Unknown or SensorIntState is 0; since the int defaults to 0, a new
    /// instance reports unknown even while MetricsState is Valid.
    /// </summary>
    public bool IsUnknown() => MetricsState == MetricsState.Unknown || SensorIntState == 0;

    public void SetUnknown()
    {
        // Both fields are set so IsUnknown holds through either check.
        MetricsState = MetricsState.Unknown;
        SensorIntState = 0;
    }
}
