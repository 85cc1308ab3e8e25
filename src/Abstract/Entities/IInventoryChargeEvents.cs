/*
 * Charge-event row contract: joins the eight shared inventory interfaces, adding no members.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryChargeEvents : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryComment, IInventoryGeofences, IInventoryUnknownState, IInventoryIsIncident
{
}
