/*
 * Declares a tilt metric stored as a byte, so values range from 0 to 255.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryAngle : IInventorySpecific, IInventoryMetrics, IInventorySpecificMetrics,
	IInventoryMetricsState, IInventoryGeofences, IInventoryUnknownState
{
	byte AngleTilt { get; set; }
}
