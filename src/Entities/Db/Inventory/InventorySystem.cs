/*
 * System-metric record built on InventorySpecific, holding system versions, the reset cause,
 * geofences and previous times under the same names InventoryState uses for them. IsUnknown is
 * constant false and SetUnknown does nothing.
 */
using System.Diagnostics.CodeAnalysis;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class InventorySystem :
    InventorySpecific,
    IInventorySystem,
    IInventoryUnknownState
{
    /// <summary>
    /// new hides the inherited Metrics, so reading it through an InventorySpecific reference gets
    /// the base property, not Metrics.System.
    /// </summary>
    public new Metrics Metrics { get; } = Metrics.System;
    public MetricsState MetricsState { get; set; }
    public int[] LocationGeofences { get; set; } = [];
    public uint SystemSoftwareVersion { get; set; }
    public uint SystemHardwareVersion { get; set; }
    public uint SystemSettingsVersion { get; set; }
    public ResetCause SystemResetCause { get; set; }
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;
    public string Comment { get; set; } = null!;
    /// <summary>
    /// Both flags start true, the opposite of the false defaults in InventoryState.
    /// </summary>
    public bool IsIncident { get; set; } = true;
    public bool HasRestart { get; set; } = true;
    
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }
}
