/*
 * Carries four integer bounds, a maximum and a minimum for signal and for angle, on an
 * InventorySpecific record.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class DeviceSettings : InventorySpecific, IDeviceSettings
{
    public int OnMaxSignal { get; set; }
    public int OnMinSignal { get; set; }
    public int OnMaxAngle { get; set; }
    public int OnMinAngle { get; set; }
}
