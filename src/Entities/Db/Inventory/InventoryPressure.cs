/*
 * Record of a pressure reading with its value and temperature, over InventorySpecific's serial and
 * times, where MetricsState drives the unknown check.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;
using System;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryPressure : InventorySpecific, IInventoryPressure
{
    public Metrics Metrics { get; } = Metrics.Pressure;
    /// <summary>
    /// Starts at the enum default, not Valid.
    /// </summary>
    public MetricsState MetricsState { get; set; }
    public int[] LocationGeofences { get; set; } = [];

    public double PressureValue { get; set; }
    public double PressureTemperature { get; set; }

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// True only once MetricsState is Unknown, which is what SetUnknown assigns.
    /// </summary>
    public bool IsUnknown() => MetricsState == MetricsState.Unknown;

    public void SetUnknown()
    {
        MetricsState = MetricsState.Unknown;
    }
}
