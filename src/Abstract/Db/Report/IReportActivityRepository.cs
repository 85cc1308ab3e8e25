/*
 * Declares storage for activity report rows in two forms, plain ReportActivity and
 * ReportActivityVCMT. Each form has a read, bulk insert and bulk delete. There is also a summed
 * read and a single-request delete.
 */
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Entities.Db.Report;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Report;

public interface IReportActivityRepository
{
	Task<IEnumerable<ReportActivity>> GetAsync(ReportActivityRequest request);

	Task<IEnumerable<ReportActivityVCMT>> GetVCMTAsync(ReportActivityRequest request);

	Task<IEnumerable<ReportActivity>> GetSumAsync(ReportActivityRequest request);

	Task BulkInsertAsync(ReportActivity[] items);

	Task BulkDeleteAsync(ReportActivityRequest[] request);

	Task BulkInsertVCMTAsync(ReportActivityVCMT[] items);

	/// <summary>
	/// Takes several requests at once. limit defaults to 10000 when not given.
	/// </summary>
	Task BulkDeleteVCMTAsync(ReportActivityRequest[] requests, int limit = 10000);

	Task DeleteAsync(ReportActivityRequest request);
}
