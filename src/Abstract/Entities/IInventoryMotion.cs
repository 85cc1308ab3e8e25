/*
 * Declares a motion metric pairing a MotionState with an int MotionValue. IInventoryPoint inherits
 * it.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryMotion : IInventorySpecific, IInventoryMetrics, IInventorySpecificMetrics,
	IInventoryGeofences, IInventoryUnknownState
{
	MotionState MotionState { get; set; }
	int MotionValue { get; set; }
}
