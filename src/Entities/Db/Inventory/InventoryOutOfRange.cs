/*
 * Record of a range-metric reading: the measured value, its minimum and maximum bounds, and which
 * permissible value it refers to, plus a comment and an incident flag, on top of the serial and
 * times inherited from InventorySpecific.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;
using System;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryOutOfRange : InventorySpecific, IInventoryOutOfRange
{
    /// <summary>
    /// Getter-only with an initializer, so every instance reports Metrics.Range and no caller can
    /// change it.
    /// </summary>
    public Metrics Metrics { get; } = Metrics.Range;
    public MetricsState MetricsState { get; set; } = MetricsState.Valid;
    public int[] LocationGeofences { get; set; } = [];

    public double OutOfRangeValue { get; set; }
    public double OutOfRangeMinValue { get; set; }
    public double OutOfRangeMaxValue { get; set; }
    public int PermissibleValueId { get; set; }
    public string PermissibleValueName { get; set; }
    public MetricsPermissibleValue PermissibleValueSource { get; set; }
    public string Comment { get; set; }
    public bool IsIncident { get; set; } = true;

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Never reports unknown and SetUnknown does nothing, so MetricsState stays whatever was
    /// assigned, Valid by default.
    /// </summary>
    public bool IsUnknown() => false;
    public void SetUnknown() { }
}
