/*
 * Records a went-offline event with an optional comment and geofences. A new instance is an
 * incident with MetricsState Incoming and Metrics fixed to WentOffline.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryWentOffline :
    InventorySpecific,
    IInventoryWentOffline
{
    public string? Comment { get; set; }

    public int[] LocationGeofences { get; set; } = [];

    public bool IsIncident { get; set; } = true;

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;

    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Always returns false, and SetUnknown below is empty, so this event type cannot enter the
    /// unknown state.
    /// </summary>
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }

    public Metrics Metrics { get; } = Metrics.WentOffline;

    public MetricsState MetricsState { get; set; } = MetricsState.Incoming;
}
