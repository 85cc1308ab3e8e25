/*
 * Take-off row contract: joins the eight shared inventory interfaces, adding no members.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryTakeOff : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryComment, IInventoryGeofences, IInventoryUnknownState, IInventoryIsIncident
{
}
