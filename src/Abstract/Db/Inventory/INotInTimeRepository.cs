/*
 * Declares storage for not-in-time records: pending results for a time, an int period and a
 * combinePeriods flag, raw records by serial, and processed records by date range. Bulk insert
 * comes from IBulkInsert.
 */
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface INotInTimeRepository : IBulkInsert
{
    Task<IEnumerable<NotInTimeResponse>> GetForProcessingAsync(DateTimeOffset dateTime, int period, bool combinePeriods);
    Task<IEnumerable<InventoryNotInTime>> GetBySerialAsync(long serial, DateTimeOffset dateFrom, DateTimeOffset? dateTo);
    Task<IEnumerable<InventoryNotInTimeProcessed>> GetProcessedAsync(DateTimeOffset dateFrom, DateTimeOffset? dateTo);
}
