/*
 * Declares uint software, hardware and settings versions, tied to a serial and times.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IVersion : IInventorySpecific
{
	uint SoftwareVersion { get; set; }
	uint HardwareVersion { get; set; }
	uint SettingsVersion { get; set; }
}
