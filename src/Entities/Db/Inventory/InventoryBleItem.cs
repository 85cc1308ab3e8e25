/*
 * One BLE item: a short time offset and RSSI, a 64-bit address, a raw byte payload and a radar
 * value.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryBleItem : InventorySpecific, IInventoryBleItem
{
    public short TimeOffset { get; set; }
    public short Rssi { get; set; }
    public long Address { get; set; }
    public byte[] Data { get; set; }
    public long Radar { get; set; }
}
