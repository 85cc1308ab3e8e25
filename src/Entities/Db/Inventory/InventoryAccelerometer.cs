/*
 * Stores one three-axis accelerometer sample as signed bytes, with Metrics fixed to Impact by a
 * getter-only property.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryAccelerometer : InventorySpecific, IInventoryAccelerometer
{
    public Metrics Metrics { get; } = Metrics.Impact;

    public DateTimeOffset PrevEventTime { get; set; } = DateTimeOffset.MinValue;
    public DateTimeOffset PrevReceivedTime { get; set; } = DateTimeOffset.MinValue;
    public int UnknownInterval { get; set; } = -1;

    /// <summary>
    /// Each axis is an sbyte, so each reading ranges from -128 to 127.
    /// </summary>
    public sbyte AccelerometerX { get; set; }
    public sbyte AccelerometerY { get; set; }
    public sbyte AccelerometerZ { get; set; }

    /// <summary>
    /// Always reports known, and SetUnknown below changes nothing, so this record never enters an
    /// unknown state.
    /// </summary>
    public bool IsUnknown()
    {
        return false;
    }

    public void SetUnknown()
    {
    }
}
