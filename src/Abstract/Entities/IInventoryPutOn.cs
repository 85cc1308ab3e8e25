/*
 * Put-on row contract: joins the eight shared inventory interfaces, adding no members.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryPutOn : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryComment, IInventoryGeofences, IInventoryUnknownState, IInventoryIsIncident
{
}
