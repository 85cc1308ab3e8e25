/*
 * Records a fall event with its duration, an optional comment and the geofences in effect. A new
 * instance starts flagged as an incident, with MetricsState Incoming and Metrics fixed to Fall.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryFall :
    InventorySpecific,
    IInventoryFall
{
    public ushort FallDuration { get; set; }

    public string? Comment { get; set; }

    public int[] LocationGeofences { get; set; } = [];

    public bool IsIncident { get; set; } = true;

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;

    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Always returns false, and SetUnknown below is empty, so a fall record can never be put into
    /// the unknown state.
    /// </summary>
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }

    public Metrics Metrics { get; } = Metrics.Fall;

    public MetricsState MetricsState { get; set; } = MetricsState.Incoming;
}
