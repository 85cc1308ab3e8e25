/*
 * Declares per-device min and max thresholds for signal and angle, tied to a serial and times.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IDeviceSettings : IInventorySpecific
{
	int OnMaxSignal { get; set; }
	int OnMinSignal { get; set; }
	int OnMaxAngle { get; set; }
	int OnMinAngle { get; set; }
}
