/*
 * Declares a shock event with a duration, ShockMaxAxel, and threshold number, duration and level.
 * It also carries a comment, an incident flag and metrics state.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryShock : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryComment, IInventoryGeofences, IInventoryUnknownState, IInventoryIsIncident
{
	ushort ShockDuration { get; set; }
	ushort ShockMaxAxel { get; set; }
	byte ShockThresholdNum { get; set; }
	ushort ShockThresholdDuration { get; set; }
	ushort ShockThresholdLevel { get; set; }
}
