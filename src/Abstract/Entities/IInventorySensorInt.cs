/*
 * Declares an entity with int SensorIntType and SensorIntState. ISensorIntRepository and the
 * sensor-int helpers constrain their generic types to it.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventorySensorInt : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryGeofences, IInventoryUnknownState
{
	int SensorIntType { get; set; }
	int SensorIntState { get; set; }
}
