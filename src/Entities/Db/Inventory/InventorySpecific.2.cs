/*
 * Adds a get-only Metrics to the partial class, which subclasses hide with new.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public partial class InventorySpecific
{
    public Metrics Metrics { get; }
}
