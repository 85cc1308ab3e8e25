/*
 * Keeps a reading that was invalidated: which metric it belonged to, its real event time, the kind
 * of invalidation and its content as the string Data.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryInvalid : InventorySpecific, IInventoryInvalid
{
    public Metrics Metrics { get; set; }

    public DateTimeOffset RealEventTime { get; set; }

    public InvalidationType InvalidationType { get; set; }

    /// <summary>
    /// null! only satisfies the non-nullable check; Data is null until assigned.
    /// </summary>
    public string Data { get; set; } = null!;
}
