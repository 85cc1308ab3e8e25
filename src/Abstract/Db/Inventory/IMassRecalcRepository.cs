/*
 * Declares storage for mass recalculation work, covering pending items returned as
 * RecalculationResponse, raw MassRecalc records by serial, and processed records by date range.
 * Unlike the other inventory repositories, it does not extend IBulkInsert. Instead it has two
 * typed BulkInsertAsync overloads, one for each record type.
 */
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IMassRecalcRepository
{
    Task<IEnumerable<RecalculationResponse>> GetForProcessingAsync(DateTimeOffset? dateTime);
    Task<IEnumerable<MassRecalc>> GetBySerialAsync(long serial, DateTimeOffset dateFrom, DateTimeOffset? dateTo);
    Task<IEnumerable<MassRecalcProcessed>> GetProcessedAsync(DateTimeOffset dateFrom, DateTimeOffset? dateTo);
    Task BulkInsertAsync(MassRecalc[] items);
    Task BulkInsertAsync(MassRecalcProcessed[] items);
}
