/*
 * Declares satellite info: a GnssFixMode, satellites in view and used, SatInfoNum, signal, azimuth
 * and elevation. The in-view and used counts are bytes, so they cap at 255.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventorySatInfo : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryGeofences, IInventoryUnknownState
{
	GnssFixMode SatInfoFixMode { get; set; }
	byte SatInfoSatsInView { get; set; }
	byte SatInfoSatsUsed { get; set; }
	byte SatInfoNum { get; set; }
	int SatInfoSignal { get; set; }
	ushort SatInfoAzimuth { get; set; }
	ushort SatInfoElevation { get; set; }
}
