/*
 * Declares a Bluetooth metric with a device name and its own radar, RSSI, latitude, longitude and
 * Z fields. It does not inherit IInventoryLocation, so these only match that interface by name.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryBluetooth : IInventorySpecificMetrics, IInventorySpecific, IInventoryMetrics,
	IInventoryMetricsState, IInventoryGeofences, IInventoryUnknownState
{
	string BluetoothName { get; set; }
	long LocationRadar { get; set; }
	short LocationRssi { get; set; }
	double LocationLat { get; set; }
	double LocationLon { get; set; }
	short LocationZ { get; set; }
}
