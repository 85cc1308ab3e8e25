/*
 * Declares a location metric with LocationSource, double latitude and longitude, unsigned speed,
 * ushort course, signed Z, RSSI and radar. The point and danger-zone entities inherit all of
 * these.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryLocation : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics
{
	LocationSource LocationSource { get; set; }
	double LocationLat { get; set; }
	double LocationLon { get; set; }
	uint LocationSpeed { get; set; }
	ushort LocationCourse { get; set; }
	short LocationZ { get; set; }
	short LocationRssi { get; set; }
	long LocationRadar { get; set; }
}
