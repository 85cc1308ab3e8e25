/*
 * Adds only a settable Metrics to the fields of InventorySpecific, naming which metric the record
 * belongs to.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryNotInTime : InventorySpecific, IInventoryNotInTime
{
    public Metrics Metrics { get; set; }
}
