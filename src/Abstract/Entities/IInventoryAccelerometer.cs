/*
 * Declares a metric entity with three sbyte axis readings, so each axis ranges from -128 to 127.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryAccelerometer : IInventorySpecific, IInventoryMetrics, IInventorySpecificMetrics,
	IInventoryUnknownState
{
	sbyte AccelerometerX { get; set; }
	sbyte AccelerometerY { get; set; }
	sbyte AccelerometerZ { get; set; }
}
