/*
 * Declares the main store for per-serial metric entities. It offers paged and request-based reads,
 * latest-value reads with optional grouping, an existence check, and lookups just after or before
 * an event time. It also offers deletes and raw queries, and inherits bulk insert from
 * IBulkInsert. Most members are generic over IInventorySpecificMetrics entities with parameterless
 * constructors, and several take withComments, which defaults to true.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IStateRepository : IBulkInsert
{
	/// <summary>
	/// The dates, take and skip are all nullable, so callers may leave any of them unset.
	/// </summary>
	Task<IEnumerable<T>> GetMetricsAsync<T>(
		long serial,
		DateTimeOffset? dateFrom,
		DateTimeOffset? dateTo,
		int? take,
		int? skip
	) where T : class, IInventorySpecificMetrics, new();

	Task<IEnumerable<T>> GetMetricsAsync<T>(MetricsRequest request, bool withComments = true)
		where T : class, IInventorySpecificMetrics, new();

	Task<IEnumerable<T>> GetLastMetricsAsync<T>(MetricsRequest request, bool withComments = true)
		where T : class, IInventorySpecificMetrics, new();

	/// <summary>
	/// Same as the overload above, plus a list of strings passed as groupBy.
	/// </summary>
	Task<IEnumerable<T>> GetLastMetricsAsync<T>(MetricsRequest request, List<string> groupBy, bool withComments = true)
		where T : class, IInventorySpecificMetrics, new();

	/// <summary>
	/// thresholdMsec defaults to 0 when the caller gives none.
	/// </summary>
	Task<bool> MetricsExistsAsync<T>(T sensor, int thresholdMsec = 0)
		where T : class, IInventorySpecificMetrics, new();

	/// <summary>
	/// notUnknown is a flag passed straight through. GetPrevMetricsAsync takes the same parameters.
	/// </summary>
	Task<IEnumerable<T>> GetNextMetricsAsync<T>(long serial, DateTimeOffset eventTime, bool notUnknown)
		where T : class, IInventorySpecificMetrics, new();

	Task<IEnumerable<T>> GetPrevMetricsAsync<T>(long serial, DateTimeOffset eventTime, bool notUnknown)
		where T : class, IInventorySpecificMetrics, new();

	Task DeleteAsync<T>(MetricsRequest request)
		where T : class, IInventorySpecificMetrics, new();

	/// <summary>
	/// Non-generic overload: it takes only the request and has no entity type argument.
	/// </summary>
	Task DeleteAsync(MetricsRequest request);

	/// <summary>
	/// limit defaults to 100000. That is ten times the 10000 default of BulkDeleteVCMTAsync in
	/// IReportActivityRepository.
	/// </summary>
	Task DeleteVCMTAsync(MetricsRequest request, int limit = 100000);

	/// <summary>
	/// Two overloads take the query text and named parameters as a dictionary. This one maps rows
	/// to T; the next returns long values.
	/// </summary>
	Task<IEnumerable<T>> QueryAsync<T>(string query, Dictionary<string, object> parameters) where T : class, new();

	Task<IEnumerable<long>> QueryAsync(string query, Dictionary<string, object> parameters);

	Task<IEnumerable<SerialsForProcessed>> GetForProcessingAsync(DateTimeOffset from, DateTimeOffset to, long[] serials);
}
