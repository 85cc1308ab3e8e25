/*
 * Declares a metric entity whose ActiveState is a BoolCondition, with geofences and unknown-state
 * tracking.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryActive : IInventorySpecific, IInventoryMetrics, IInventorySpecificMetrics,
	IInventoryGeofences, IInventoryUnknownState
{
	BoolCondition ActiveState { get; set; }
}
