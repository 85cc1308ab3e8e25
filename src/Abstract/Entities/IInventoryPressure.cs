/*
 * Declares a pressure metric with a pressure value and a temperature, both doubles.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryPressure : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryGeofences, IInventoryUnknownState
{
	double PressureValue { get; set; }
	double PressureTemperature { get; set; }
}
