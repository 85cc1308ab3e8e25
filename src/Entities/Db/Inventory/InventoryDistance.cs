/*
 * Holds a distance reading for a device as an array of distance values and a minimum value. It
 * also keeps the geofences it was recorded in and the previous event and received times. Whether
 * the reading is unknown is kept in MetricsState.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryDistance : InventorySpecific, IInventoryDistance
{
    public ushort[] DistanceValues { get; set; } = [];

    public int[] LocationGeofences { get; set; } = [];

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;

    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;

    /// <summary>
    /// Starts at -1, the same default the other inventory types here give this field.
    /// </summary>
    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Reads the unknown flag from MetricsState rather than from a separate field, so after
    /// SetUnknown this returns true.
    /// </summary>
    public bool IsUnknown()
    {
        return MetricsState == MetricsState.Unknown;
    }

    public void SetUnknown()
    {
        MetricsState = MetricsState.Unknown;
    }

    public Metrics Metrics { get; } = Metrics.Distance;

    public MetricsState MetricsState { get; set; }

    public ushort DistanceMinValue { get; set; }
}
