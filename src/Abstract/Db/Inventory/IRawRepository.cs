/*
 * Declares generic access to raw inventory data. It covers typed metric reads by serial with
 * optional date bounds and take/skip paging, or by MetricsRequest, serial lookups driven by a
 * request, and the latest event time. It also allows free-form queries with a parameter
 * dictionary, which map rows to T or return long values.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IRawRepository : IBulkInsert
{
    /// <summary>
    /// All four paging and date arguments are nullable, so each can be left unset.
    /// </summary>
    Task<IEnumerable<T>> GetMetricsAsync<T>(long serial, DateTimeOffset? dateFrom, DateTimeOffset? dateTo, int? take, int? skip) where T : class, IInventorySpecific, new();
    Task<IEnumerable<T>> GetMetricsAsync<T>(MetricsRequest request) where T : class, IInventorySpecific, new();
    Task<IEnumerable<long>> GetUniqSerialsAsync(MetricsRequest request);
    Task<IEnumerable<long>> GetDependetSerialsAsync(MetricsRequest request);
    Task<DateTimeOffset> GetMaxEventTimeAsync(long serial, DateTimeOffset from, DateTimeOffset to);
    /// <summary>
    /// This overload takes several serials and returns a single DateTimeOffset, not one per serial.
    /// </summary>
    Task<DateTimeOffset> GetMaxEventTimeAsync(long[] serials, DateTimeOffset from, DateTimeOffset to);
    Task<IEnumerable<T>> QueryAsync<T>(string query, Dictionary<string, object> parameters) where T : class, new();
    Task<IEnumerable<long>> QueryAsync(string query, Dictionary<string, object> parameters);
}
