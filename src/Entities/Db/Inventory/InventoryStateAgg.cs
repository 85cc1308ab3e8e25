/*
 * Aggregate row of an event time, a serial array and a Cnt count that is stored separately from
 * the array.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class InventoryStateAgg : IInventoryStateAgg
{
    public DateTimeOffset EventTime { get; set; }
    public long[] Serials { get; set; } = null!;
    public int Cnt { get; set; }
}
