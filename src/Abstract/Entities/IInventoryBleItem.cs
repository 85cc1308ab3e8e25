/*
 * Declares one received BLE record: RSSI, address, raw payload bytes, a Radar value and a short
 * time offset.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryBleItem : IInventorySpecific
{
	short TimeOffset { get; set; }
	short Rssi { get; set; }
	long Address { get; set; }
	byte[] Data { get; set; }
	long Radar { get; set; }
}
