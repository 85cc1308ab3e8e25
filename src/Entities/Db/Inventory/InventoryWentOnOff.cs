/*
 * Records an on/off transition event whose Metrics and MetricsState are both settable, so whoever
 * fills it decides which metric it reports.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryWentOnOff :
    InventorySpecific,
    IInventoryWentOnOff
{
    public Metrics Metrics { get; set; }

    public MetricsState MetricsState { get; set; }

    public int[] LocationGeofences { get; set; }

    public string? Comment { get; set; }

    /// <summary>
    /// Defaults to false, whereas the WentOnline and WentOffline types start with IsIncident true.
    /// </summary>
    public bool IsIncident { get; set; }

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;

    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Always returns false, and SetUnknown below does nothing.
    /// </summary>
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }
}
