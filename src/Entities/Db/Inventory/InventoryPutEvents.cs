/*
 * Generic event record whose Metrics kind is settable rather than fixed, carrying a comment and an
 * incident flag over InventorySpecific's serial and times.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;
using System;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryPutEvents : InventorySpecific, IInventoryPutEvents
{
    public Metrics Metrics { get; set; }
    public MetricsState MetricsState { get; set; }
    /// <summary>
    /// No initializer here, so it is null until assigned, unlike the empty array in the sibling
    /// records.
    /// </summary>
    public int[] LocationGeofences { get; set; }
    public string Comment { get; set; }
    public bool IsIncident { get; set; } = true;

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    public bool IsUnknown() => false;
    public void SetUnknown() { }
}
