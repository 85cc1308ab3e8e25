/*
 * Declares a metric entity whose single value is a HelmetCondition, with geofences and
 * unknown-state tracking.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryCondition : IInventorySpecific, IInventoryMetrics, IInventorySpecificMetrics,
	IInventoryGeofences, IInventoryUnknownState
{
	HelmetCondition Condition { get; set; }
}
