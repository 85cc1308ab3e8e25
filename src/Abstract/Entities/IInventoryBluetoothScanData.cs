/*
 * Declares one scan result: a device address and an RSSI, tied to a serial and times.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryBluetoothScanData : IInventorySpecific
{
	long Address { get; set; }
	short Rssi { get; set; }
}
