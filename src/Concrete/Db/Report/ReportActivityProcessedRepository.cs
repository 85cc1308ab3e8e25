/*
 * Reads, inserts and deletes rows of report.ActivityProcessed selected by a ProcessedTime window.
 * GetWhere validates the request and builds the half-open range filter used by both the read and
 * the delete, so a delete matches exactly the rows a read with the same request would select.
 * GetMaxAsync queries through Dapper directly on the inherited connection instead of the shared
 * repository.
 */
using Dapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Report;
using Server.Helmets.Query.Repository.Entities.Db.Report;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Concrete.Db.Report
{
    public class ReportActivityProcessedRepository : ClickhouseConnection, IReportActivityProcessedRepository
    {
        #region Private constants

        private const string _table = "report.ActivityProcessed";

        #endregion


        #region Private constants

        private const string ErrorParamsFromTo = "<From> and <To> is not defined";

        #endregion


        #region Private fields

        private readonly IClickhouseHelper _helper;
        private readonly IClickhouseRepository _repo;

        #endregion


        #region .ctor

        public ReportActivityProcessedRepository(ClickhouseSettings settings, IClickhouseRepository repo, IClickhouseHelper helper) : base(settings)
        {
            _repo = repo;
            _helper = helper;
        }

        #endregion


        #region Public

        public Task<IEnumerable<ReportActivityProcessed>> GetAsync(ReportActivityProcessedRequest request)
        {
            // Ordering by ProcessedTime first, then EventTime, returns rows in processing order,
            // with event time breaking ties.
            string expr = $"SELECT * FROM {_table} WHERE {GetWhere(request)} ORDER BY ProcessedTime, EventTime";
            return _repo.QueryAsync<ReportActivityProcessed>(connection, expr);
        }
        /// <summary>
        /// Reads the latest ProcessedTime as a plain DateTime and tags it with a zero offset, so it
        /// is treated as UTC. Returns null when the query yields no value.
        /// </summary>
        public async Task<DateTimeOffset?> GetMaxAsync()
        {
            const string expr = "SELECT MAX(ProcessedTime) FROM report.ActivityProcessed";
            var response = await connection.QuerySingleOrDefaultAsync<DateTime?>(expr);
            return response.HasValue ? new DateTimeOffset(response.Value, TimeSpan.Zero) : null;
        }
        /// <summary>
        /// Items are handed to the shared bulk insert as given, with no empty-array check.
        /// </summary>
        public Task BulkInsertAsync(ReportActivityProcessed[] items)
        {
            return _repo.BulkInsertAsync(connection, _table, items, []);
        }
        public Task DeleteAsync(ReportActivityProcessedRequest request)
        {
            string text = $"DELETE FROM report.ActivityProcessed WHERE {GetWhere(request)}";
            return _repo.QueryAsync(connection, text, null);
        }

        #endregion


        #region Private

        private string GetWhere(ReportActivityProcessedRequest request, string prefix = "")
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            // MinValue marks an unset From. To is also rejected at MaxValue, so every window has a
            // real upper end.
            if (request.From == DateTimeOffset.MinValue)
            {
                throw new ArgumentException(ErrorParamsFromTo, nameof(request));
            }

            if (request.To == DateTimeOffset.MinValue || request.To == DateTimeOffset.MaxValue)
            {
                throw new ArgumentException(ErrorParamsFromTo, nameof(request));
            }

            // The lower bound is inclusive and the upper exclusive. With From at 10:00 and To at
            // 11:00, a row processed at 11:00 belongs to the next window, so back-to-back windows
            // never count a row twice.
            string where = $"{prefix}`ProcessedTime`>={_helper.GetDateTime64UTC(request.From)} AND {prefix}`ProcessedTime`<{_helper.GetDateTime64UTC(request.To)}";


            return where;
        }

        #endregion
    }
}
