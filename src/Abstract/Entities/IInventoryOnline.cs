/*
 * Declares an online metric holding an OnlineStatus and an int OnlineCount, with geofences and
 * unknown-state tracking.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryOnline : IInventorySpecific, IInventoryMetrics, IInventorySpecificMetrics,
	IInventoryGeofences, IInventoryUnknownState
{
	OnlineStatus OnlineState { get; set; }
	int OnlineCount { get; set; }
}
