/*
 * Captures one battery report: charge state, voltage in millivolts, state of charge and state of
 * health as bytes, temperature, capacity and average current, under Metrics fixed to Battery.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryBattery : InventorySpecific, IInventoryBattery
{
    public Metrics Metrics { get; } = Metrics.Battery;

    public int[] LocationGeofences { get; set; } = Array.Empty<int>();
    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    public ChargeState BatteryState { get; set; }

    public ushort BatteryVoltageMv { get; set; }

    public byte BatterySoc { get; set; }

    public byte BatterySoh { get; set; }

    public double BatteryTemp { get; set; }

    public uint BatteryCapacity { get; set; }

    /// <summary>
    /// A signed int, so the average current can hold negative values.
    /// </summary>
    public int BatteryAvgCurr { get; set; }

    /// <summary>
    /// Unknown is expressed through BatteryState alone; voltage, charge, health, temperature,
    /// capacity and current keep their values after SetUnknown.
    /// </summary>
    public bool IsUnknown()
    {
        return BatteryState == ChargeState.Unknown;
    }

    public void SetUnknown()
    {
        BatteryState = ChargeState.Unknown;
    }
}
