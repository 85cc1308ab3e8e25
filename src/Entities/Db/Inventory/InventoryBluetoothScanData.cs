/*
 * A single scan hit: a 64-bit address paired with its RSSI as a short.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryBluetoothScanData : InventorySpecific, IInventoryBluetoothScanData
{
    public long Address { get; set; }
    public short Rssi { get; set; }
}
