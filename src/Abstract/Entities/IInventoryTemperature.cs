/*
 * Declares a temperature metric with one double value, metrics state, geofences and unknown-state
 * tracking.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryTemperature : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryGeofences, IInventoryUnknownState
{
	double TemperatureValue { get; set; }
}
