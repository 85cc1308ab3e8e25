/*
 * Base holding the serial and the event and received times that each per-kind record inherits;
 * InventoryRaw declares them itself.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using System;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public partial class InventorySpecific : IInventorySpecific
{
    public long Serial { get; set; }
    public DateTimeOffset EventTime { get; set; }
    public DateTimeOffset ReceivedTime { get; set; }
}
