/*
 * Temperature-metric record built on InventorySpecific, whose Metrics is hidden by a get-only
 * Metrics.Temperature, adding a temperature value, geofences and previous times.
 */
using System.Diagnostics.CodeAnalysis;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class InventoryTemperature :
    InventorySpecific,
    IInventoryTemperature,
    IInventoryUnknownState
{
    public new Metrics Metrics { get; } = Metrics.Temperature;
    public MetricsState MetricsState { get; set; }
    public double TemperatureValue { get; set; }
    public int[] LocationGeofences { get; set; } = [];
    /// <summary>
    /// Unset previous times read as DateTimeOffset.MinValue, earlier than any real time.
    /// </summary>
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Unknown only means MetricsState equals Unknown, so after SetUnknown this returns true until
    /// some other MetricsState is assigned.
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
