/*
 * Declares queries for InventoryBleItem records, by serial over a time range where dateTo may be
 * null, or by a BleItemRequest. Bulk insert comes from IBulkInsert.
 */
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IBleItemsRepository : IBulkInsert
{
    Task<IEnumerable<InventoryBleItem>> GetBySerialAsync(long serial, DateTimeOffset dateFrom, DateTimeOffset? dateTo);
    Task<IEnumerable<InventoryBleItem>> GetBleItemsAsync(BleItemRequest request);
}
