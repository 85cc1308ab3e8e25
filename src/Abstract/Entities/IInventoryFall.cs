/*
 * Declares a fall event with a ushort duration, a comment, an incident flag, metrics state and
 * geofences.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryFall : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryComment, IInventoryGeofences, IInventoryUnknownState, IInventoryIsIncident
{
	ushort FallDuration { get; set; }
}
