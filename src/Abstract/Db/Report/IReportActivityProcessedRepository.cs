/*
 * Declares storage for ReportActivityProcessed rows: a filtered read, the maximum stored
 * timestamp, bulk insert of an array, and delete by request.
 */
using Server.Helmets.Query.Repository.Entities.Db.Report;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Report;

public interface IReportActivityProcessedRepository
{
	Task<IEnumerable<ReportActivityProcessed>> GetAsync(ReportActivityProcessedRequest request);

	/// <summary>
	/// The return is a nullable DateTimeOffset, so callers must handle null.
	/// </summary>
	Task<DateTimeOffset?> GetMaxAsync();

	Task BulkInsertAsync(ReportActivityProcessed[] items);

	Task DeleteAsync(ReportActivityProcessedRequest request);
}
