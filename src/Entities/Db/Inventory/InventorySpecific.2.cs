using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

/// <summary>
/// Base row for a single metric; Metrics has no setter, so subclasses hide it with a fixed value.
/// </summary>
public class InventorySpecific : IInventorySpecific
{
    public long Serial { get; set; }
    public DateTimeOffset EventTime { get; set; }
    public DateTimeOffset ReceivedTime { get; set; }
    public Metrics Metrics { get; }
}
