/*
 * Incident record for a low-charge event: Metrics fixed to ChargeLow, MetricsState starting at On,
 * IsIncident starting true and geofence ids starting empty.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryChargeLow : InventorySpecific, IInventoryChargeLow
{
    public Metrics Metrics { get; } = Metrics.ChargeLow;

    public MetricsState MetricsState { get; set; } = MetricsState.On;

    public int[] LocationGeofences { get; set; } = Array.Empty<int>();

    public string Comment { get; set; }

    public bool IsIncident { get; set; } = true;
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Always known; SetUnknown below is empty, so a caller cannot move this record into an unknown
    /// state.
    /// </summary>
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }
}
