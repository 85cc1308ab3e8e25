/*
 * Records a Bluetooth-derived reading for a device: a name, a radar value and RSSI, latitude and
 * longitude as doubles and a short Z value, under Metrics fixed to Bluetooth and a settable
 * MetricsState.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryBluetooth : InventorySpecific, IInventoryBluetooth
{
    public Metrics Metrics { get; } = Metrics.Bluetooth;

    public int[] LocationGeofences { get; set; } = Array.Empty<int>();
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    public MetricsState MetricsState { get; set; }

    public string BluetoothName { get; set; }

    public long LocationRadar { get; set; }
    public short LocationRssi { get; set; }
    public double LocationLat { get; set; }
    public double LocationLon { get; set; }
    public short LocationZ { get; set; }

    /// <summary>
    /// Unknown lives in MetricsState, so SetUnknown leaves the name and every location field as
    /// they were and only this check changes.
    /// </summary>
    public bool IsUnknown()
    {
        return MetricsState == MetricsState.Unknown;
    }

    public void SetUnknown()
    {
        MetricsState = MetricsState.Unknown;
    }
}
