/*
 * Holds a free-text note tied to a Metrics value, on top of InventorySpecific fields.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class Comment : InventorySpecific, IComment
{
    public Metrics Metrics { get; set; }
    public string Text { get; set; }
}
