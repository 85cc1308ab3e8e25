/*
 * Declares queries for InventoryInvalid records, by serial over a time range where dateTo may be
 * null, or by an InvalidRequest. Bulk insert comes from IBulkInsert.
 */
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IInvalidRepository : IBulkInsert
{
    Task<IEnumerable<InventoryInvalid>> GetBySerialAsync(long serial, DateTimeOffset dateFrom, DateTimeOffset? dateTo);
    Task<IEnumerable<InventoryInvalid>> GetInvalidAsync(InvalidRequest request);
}
