/*
 * Version record built on InventorySpecific, holding software, hardware and settings versions as
 * uints, the same trio that InventoryState and InventorySystem carry with a System prefix.
 */
using System.Diagnostics.CodeAnalysis;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class Version : InventorySpecific, IVersion
{
    public uint SoftwareVersion { get; set; }
    public uint HardwareVersion { get; set; }
    public uint SettingsVersion { get; set; }
}
