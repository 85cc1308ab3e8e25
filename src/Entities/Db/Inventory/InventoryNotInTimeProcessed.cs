/*
 * Same shape and interface as InventoryNotInTime plus a ProcessedTime stamp, so both classes can
 * be handled through IInventoryNotInTime.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryNotInTimeProcessed : InventorySpecific, IInventoryNotInTime
{
    public Metrics Metrics { get; set; }

    public DateTimeOffset ProcessedTime { get; set; }
}
