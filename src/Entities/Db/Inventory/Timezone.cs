/*
 * Timezone record built on InventorySpecific, holding a reference point's latitude and longitude,
 * an offset in minutes (180 is three hours) and an Olson zone name.
 */
using System.Diagnostics.CodeAnalysis;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class Timezone : InventorySpecific, ITimezone
{
    public double ReferencePointLat { get; set; }
    public double ReferencePointLon { get; set; }
    public int OffsetMinutes { get; set; }
    public string OlsonName { get; set; } = null!;
}
