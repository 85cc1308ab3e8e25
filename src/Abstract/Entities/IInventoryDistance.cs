/*
 * Declares a distance metric with an array of ushort readings and a separate minimum value field.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryDistance : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryGeofences, IInventoryUnknownState
{
	ushort DistanceMinValue { get; set; }
	ushort[] DistanceValues { get; set; }
}
