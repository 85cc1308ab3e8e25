/*
 * Declares a system event with uint software, hardware and settings versions, a ResetCause, a
 * HasRestart flag, a comment and an incident flag. IVersion holds the same three versions under
 * shorter names.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventorySystem : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryGeofences, IInventoryUnknownState, IInventoryIsIncident, IInventoryComment
{
	uint SystemSoftwareVersion { get; set; }
	uint SystemHardwareVersion { get; set; }
	uint SystemSettingsVersion { get; set; }
	ResetCause SystemResetCause { get; set; }
	bool HasRestart { get; set; }
}
