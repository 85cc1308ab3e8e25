/*
 * Queries, aggregates, inserts and cancels rows of report.Activity_v2, selected by a window on the
 * `From` column plus optional serial and geofence filters. Reads use FINAL so they see rows as the
 * table's merge logic resolves them, and their column lists come from the helper's escaped names
 * for the entity type. GetWhere, GetOrderBy and GetLimit produce the WHERE, ORDER BY and LIMIT
 * pieces that the read, sum and delete methods splice into their SQL text. BulkDeleteVCMTAsync
 * takes rows out of the FINAL view by reading them in pages and inserting copies with Sign set to
 * -1.
 */
using System.Text.RegularExpressions;
using AutoMapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Report;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Entities.Db.Report;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Concrete.Db.Report
{
    public class ReportActivityRepository : ClickhouseConnection, IReportActivityRepository
    {
        #region Private constants

        private const string _table = "report.Activity_v2";

        #endregion


        #region Private constants

        private const string ErrorParamsFromTo = "<From> and <To> is not defined";
        private const string ErrorParamsListFields = 
            
            
            "List of fields is empty";
        private const string ErrorParamsOrderBy = "<OrderBy> contains invalid characters";

        /// <summary>
        /// Accepts only word characters, backticks, dots, commas and whitespace. "`From` DESC,
        /// Serial" passes, while text with parentheses, quotes or semicolons is rejected.
        /// </summary>
        private static readonly Regex OrderByPattern = new(@"^[\w`.,\s]+$", RegexOptions.Compiled);

        #endregion


        #region Private fields

        private readonly IClickhouseHelper _helper;
        private readonly IClickhouseRepository _repo;
        /// <summary>
        /// Used only to copy requests in BulkDeleteVCMTAsync.
        /// </summary>
        private readonly IMapper _mapper;


        #endregion


        #region .ctor

        public ReportActivityRepository(ClickhouseSettings settings, IClickhouseRepository repo, IClickhouseHelper helper, IMapper mapper) : base(settings)
        {
            _repo = repo;
            _helper = helper;
            _mapper = mapper;
        }

        #endregion


        #region Public

        /// <summary>
        /// GetAsync and GetVCMTAsync differ only in the entity whose escaped column names form the
        /// SELECT list and the result type.
        /// </summary>
        public Task<IEnumerable<ReportActivity>> GetAsync(ReportActivityRequest request)
        {
            var fields = _helper.GetNamesEscaped<ReportActivity>([]);
            if (string.IsNullOrEmpty(fields))
            {
                throw new ArgumentNullException(nameof(request), ErrorParamsListFields);
            }

            string expr = $"SELECT {fields} FROM {_table} FINAL WHERE {GetWhere(request)}";

            // ORDER BY is added only when requested and only after the pattern check; without it,
            // row order, and so any LIMIT page, is not fixed.
            if (!string.IsNullOrEmpty(request.OrderBy))
            {
                expr += $" ORDER BY {GetOrderBy(request.OrderBy)}";
            }

            expr += GetLimit(request);

            return _repo.QueryAsync<ReportActivity>(connection, expr);
        }
        public Task<IEnumerable<ReportActivityVCMT>> GetVCMTAsync(ReportActivityRequest request)
        {
            var fields = _helper.GetNamesEscaped<ReportActivityVCMT>([]);
            if (string.IsNullOrEmpty(fields))
            {
                throw new ArgumentNullException(nameof(request), ErrorParamsListFields);
            }

            string expr = $"SELECT {fields} FROM {_table} FINAL WHERE {GetWhere(request)}";

            if (!string.IsNullOrEmpty(request.OrderBy))
            {
                expr += $" ORDER BY {GetOrderBy(request.OrderBy)}";
            }

            expr += GetLimit(request);

            return _repo.QueryAsync<ReportActivityVCMT>(connection, expr);
        }
        public Task<IEnumerable<ReportActivity>> GetSumAsync(ReportActivityRequest request)
        {
            // A null request yields a completed task whose result is null, not an empty sequence.
            if (request == null)
            {
                return Task.FromResult<IEnumerable<ReportActivity>>(null);
            }

            // The prefix makes GetWhere qualify every filtered column with the alias s used in the
            // grouped query.
            string prefix = "s.";
            // Produces one row per Serial and GeofenceId: the earliest From, the latest To, and
            // the sums of every duration and count column over the matching rows.
            string text = $"-- report.Activity - get sum\r\nSELECT s.Serial,\r\n       s.GeofenceId,\r\n       MIN(s.`From`) AS `From`,\r\n       MAX(s.`To`) AS `To`,\r\n       SUM(s.OnDuration) AS OnDuration,\r\n       SUM(s.MotionDuration) AS MotionDuration,\r\n       SUM(s.ActiveDuration) AS ActiveDuration,\r\n       SUM(s.LocationDuration) AS LocationDuration,\r\n       SUM(s.Shock1Count) AS Shock1Count,\r\n       SUM(s.Shock2Count) AS Shock2Count,\r\n       SUM(s.Shock3Count) AS Shock3Count,\r\n       SUM(s.Shock4Count) AS Shock4Count,\r\n       SUM(s.Shock5Count) AS Shock5Count,\r\n       SUM(s.FallCount) AS FallCount,\r\n       SUM(s.SosCount) AS SosCount,\r\n       SUM(s.EnterCount) AS EnterCount,\r\n       SUM(s.ExitCount) AS ExitCount\r\n  FROM {_table} s FINAL\r\n WHERE {GetWhere(request, prefix)}\r\n GROUP BY s.Serial, s.GeofenceId\r\n ORDER BY s.Serial, s.GeofenceId";
            
            return _repo.QueryAsync<ReportActivity>(connection, text);
        }
        public Task BulkInsertAsync(ReportActivity[] items)
        {
            return _repo.BulkInsertAsync(connection, _table, items, []);
        }
        public Task BulkInsertVCMTAsync(ReportActivityVCMT[] items)
        {
            // Same table as BulkInsertAsync; only the entity type differs.
            return _repo.BulkInsertAsync(connection, _table, items, []);
        }
        public Task DeleteAsync(ReportActivityRequest request)
        {
            string text = $"DELETE FROM report.Activity_v2 WHERE {GetWhere(request)}";
            return _repo.QueryAsync(connection, text, null);
        }
        /// <summary>
        /// Issues one DELETE for all requests by joining each request's filter in parentheses with
        /// OR, so two requests give (A) OR (B). The method is not async, so an invalid request
        /// throws to the caller before any statement runs.
        /// </summary>
        public Task BulkDeleteAsync(ReportActivityRequest[] request)
        {
            if (request == null || request.Length == 0)
            {
                return Task.CompletedTask;
            }

            string where = "";

            foreach (var req in request)
            {
                var tmp = GetWhere(req);

                where += (where != "" ? " OR " : "") + $"({tmp})";
            }

            if (where == "")
            {
                return Task.CompletedTask;
            }

            var text = $"DELETE FROM report.Activity_v2 WHERE {where}";

            return _repo.QueryAsync(connection, text, null);
        }
        /// <summary>
        /// limit is the page size for each read. Requests are handled one after another, each until
        /// its window yields a short page.
        /// </summary>
        public async Task BulkDeleteVCMTAsync(ReportActivityRequest[] requests, int limit = 10_000)
        {
            if (requests == null || requests.Length == 0)
            {
                return;
            }

            foreach (var r in requests)
            {
                // Working on a mapped copy leaves the caller's OrderBy, Skip and Take untouched.
                var mapping = _mapper.Map<ReportActivityRequest>(r);
                // A fixed, stable order keeps the pages apart. Cancelled rows leave the FINAL read,
                // so every page is read from the start.
                mapping.OrderBy = $"`From`, Serial, GeofenceId";

                while (true)
                {
                    // Create request
                    mapping.Skip = 0;
                    mapping.Take = limit;

                    // Get items
                    var items = await GetVCMTAsync(mapping);

                    foreach (var i in items)
                    {
                        // Each fetched row becomes its cancelling copy before the insert below;
                        // InsertAt is stamped per row with the current UTC time.
                        i.Sign = -1;
                        i.InsertAt = new DateTimeOffset(DateTime.UtcNow);
                    }

                    // Insert items
                    await BulkInsertVCMTAsync(items.ToArray());

                    // Else break operation
                    if (items.Count() != limit)
                    {
                        // With limit 10000 and 25000 rows, pages of 10000, 10000 and 5000 are
                        // cancelled, and the short third page ends the loop. With exactly 20000
                        // rows, a third, empty read ends it.
                        break;
                    }
                }
            }
        }

        #endregion


        #region Private

        private string GetWhere(ReportActivityRequest request, string prefix = "")
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            // These are the same window rules as the processed report: MinValue means an unset
            // From, and To must be neither MinValue nor MaxValue.
            if (request.From == DateTimeOffset.MinValue)
            {
                throw new ArgumentException(ErrorParamsFromTo, nameof(request));
            }

            if (request.To == DateTimeOffset.MinValue || request.To == DateTimeOffset.MaxValue)
            {
                throw new ArgumentException(ErrorParamsFromTo, nameof(request));
            }

            // The window is half-open on `From`: a row starting exactly at To belongs to the next
            // window.
            string where = $"{prefix}`From`>={_helper.GetDateTime64UTC(request.From)} AND {prefix}`From`<{_helper.GetDateTime64UTC(request.To)}";
            
            // An empty result from the helper adds no serial clause.
            var wSerial = _helper.GetWhereSerials(request.Serials, prefix);
            if (!string.IsNullOrEmpty(wSerial))
            {
                where += " AND " + wSerial;
            }

            // A negative GeofenceId, like null, means all geofences, while 0 is a real filter
            // value.
            if (request.GeofenceId != null && request.GeofenceId >= 0)
            {
                where += $" AND {prefix}GeofenceId={request.GeofenceId}";
            }

            return where;
        }
        private static string GetOrderBy(string orderBy)
        {
            if (!OrderByPattern.IsMatch(orderBy))
            {
                throw new ArgumentException(ErrorParamsOrderBy, nameof(orderBy));
            }

            return orderBy;
        }
        /// <summary>
        /// Take null or not positive gives no LIMIT, and Skip is then ignored. A positive Take
        /// without a positive Skip gives LIMIT Take. Both positive give the offset form: Skip 20
        /// with Take 10 yields LIMIT 20, 10, which is rows 21 to 30.
        /// </summary>
        private static string GetLimit(ReportActivityRequest request)
        {
            if (request != null && request.Take != null && request.Take > 0 && (request.Skip == null || request.Skip <= 0))
            {
                return $" LIMIT {request.Take}";
            }

            if (request != null && request.Take != null && request.Take > 0 && request.Skip != null && request.Skip > 0)
            {
                return $" LIMIT {request.Skip}, {request.Take}";
            }

            return "";
        }

        #endregion
    }
}
