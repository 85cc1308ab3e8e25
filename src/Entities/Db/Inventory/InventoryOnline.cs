/*
 * Tracks a device's online status and OnlineCount, together with its geofences and previous times.
 * A new instance starts Offline with Metrics fixed to Online.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryOnline : InventorySpecific, IInventoryOnline
{
    public OnlineStatus OnlineState { get; set; } = OnlineStatus.Offline;

    public int OnlineCount { get; set; }

    public int[] LocationGeofences { get; set; } = [];

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;

    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    public bool IsUnknown()
    {
        // Offline counts as unknown too, so a fresh instance, which starts Offline, reports true
        // here before any status is set.
        return OnlineState is OnlineStatus.Unknown or OnlineStatus.Offline;
    }

    /// <summary>
    /// Stores Unknown rather than Offline; IsUnknown returns true for either value.
    /// </summary>
    public void SetUnknown()
    {
        OnlineState = OnlineStatus.Unknown;
    }

    public Metrics Metrics { get; } = Metrics.Online;
}
