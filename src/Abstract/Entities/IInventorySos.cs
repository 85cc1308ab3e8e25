/*
 * SOS row contract: joins the eight shared inventory interfaces, nothing added.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventorySos : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryComment, IInventoryGeofences, IInventoryUnknownState, IInventoryIsIncident
{
}
