/*
 * Declares a danger-zone event with a geofence id, a name and a DangerZoneAction. It also carries
 * a comment, an incident flag and metrics state, and inherits IInventoryLocation, so every
 * location field comes with it.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryDangerZone : IInventorySpecific, IInventorySpecificMetrics, IInventoryMetrics,
	IInventoryMetricsState, IInventoryLocation, IInventoryComment, IInventoryGeofences, IInventoryUnknownState,
	IInventoryIsIncident
{
	int DangerZoneGeofenceId { get; set; }
	string DangerZoneGeofenceName { get; set; }
	DangerZoneAction DangerZoneAction { get; set; }
}
