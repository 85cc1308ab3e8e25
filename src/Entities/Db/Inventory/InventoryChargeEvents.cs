/*
 * General charge incident record whose Metrics and MetricsState are both settable, unlike the
 * ChargeOn, ChargeOff and ChargeLow records that fix Metrics.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryChargeEvents : InventorySpecific, IInventoryChargeEvents
{
    public Metrics Metrics { get; set; }

    public MetricsState MetricsState { get; set; }

    /// <summary>
    /// No initializer, so this stays null until assigned, unlike most sibling records that default
    /// to an empty array.
    /// </summary>
    public int[] LocationGeofences { get; set; }

    public string Comment { get; set; }

    /// <summary>
    /// A new record counts as an incident unless a caller clears this flag.
    /// </summary>
    public bool IsIncident { get; set; } = true;
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }
}
