/*
 * Declares a track point that combines location and motion through inheritance and adds a
 * PointStatus. IInventorySpecific arrives by several paths but its members exist once.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryPoint : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryLocation, IInventoryMotion, IInventoryGeofences, IInventoryUnknownState
{
	PointStatus PointStatus { get; set; }
}
