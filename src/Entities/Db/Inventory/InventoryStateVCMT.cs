/*
 * Minimal inventory row of a serial, event and received times and a metric, plus a signed-byte
 * Sign, an unsigned 64-bit Version and an InsertAt time, all freely settable.
 */
using System.Diagnostics.CodeAnalysis;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

[SuppressMessage("ReSharper", "InconsistentNaming")]
public class InventoryStateVCMT : IInventoryStateVCMT
{
    public long Serial { get; set; }
    public DateTimeOffset EventTime { get; set; }
    public DateTimeOffset ReceivedTime { get; set; }
    public Metrics Metrics { get; set; }
    public sbyte Sign { get; set; }
    public ulong Version { get; set; }
    public DateTimeOffset InsertAt { get; set; }
}
