/*
 * Declares a battery metric combining charge state, voltage, BatterySoc, BatterySoh, temperature,
 * capacity and average current.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryBattery : IInventorySpecific, IInventoryMetrics, IInventorySpecificMetrics,
	IInventoryGeofences, IInventoryUnknownState
{
	ChargeState BatteryState { get; set; }
	ushort BatteryVoltageMv { get; set; }
	byte BatterySoc { get; set; }
	byte BatterySoh { get; set; }
	double BatteryTemp { get; set; }

	uint BatteryCapacity { get; set; }

	/// <summary>
	/// A signed int, so negative values can be stored, unlike the unsigned voltage and capacity
	/// fields.
	/// </summary>
	int BatteryAvgCurr { get; set; }
}
