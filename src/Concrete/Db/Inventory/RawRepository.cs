/*
 * Reads raw inventory metric rows from inventory.Raw and writes them in bulk. Typed metric reads
 * go through GetSqlParams, which builds the column list from T's properties, a WHERE clause from
 * the MetricsRequest, an extra Metrics filter from MetricsByInventoryTypeHelper keyed by T's type
 * name, and then ORDER BY and limit clauses. Other methods answer serial-level questions over an
 * EventTime window: which serials appear, which serials are linked through LocationRadar, and the
 * latest of the earliest event times per metric. Two QueryAsync pass-throughs run caller-supplied
 * SQL and parameters on the same connection.
 */
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory
{
    public class RawRepository : ClickhouseConnection, IRawRepository, IBulkInsert
    {
        private const string _table = "inventory.Raw";

        private const string ErrorParamsFromTo = "<From>, <To> and <Where> not defined";
        private const string ErrorSerialsEmpty = "<Serials> not defined";
        private const string ErrorParamsListFields = "List of fields is empty";

        /// <summary>
        /// Comment is skipped both in bulk inserts and in the column list built for typed reads.
        /// </summary>
        private readonly List<string> _excludeFields = ["Comment"];

        private readonly IClickhouseHelper _helper;
        private readonly IClickhouseRepository _repo;

        public RawRepository(ClickhouseSettings settings, IClickhouseHelper helper, IClickhouseRepository repo) : base(settings) 
        {
            _helper = helper;
            _repo = repo;
        }

        public Task<IEnumerable<T>> QueryAsync<T>(string query, Dictionary<string, object> parameters) where T : class, new()
        {
            return _repo.QueryAsync<T>(connection, query, parameters);
        }

        public Task<IEnumerable<long>> QueryAsync(string query, Dictionary<string, object> parameters)
        {
            return _repo.QueryAsync(connection, query, parameters);
        }

        /// <summary>
        /// Wraps one serial in a MetricsRequest. With neither date given and no Where set,
        /// GetSqlParams throws ArgumentNullException.
        /// </summary>
        public async Task<IEnumerable<T>> GetMetricsAsync<T>(long serial, DateTimeOffset? dateFrom, DateTimeOffset? dateTo = null, int? take = null, int? skip = null) where T : class, IInventorySpecific, new()
        {
            var req = new MetricsRequest
            {
                Serials = [serial],
                From = dateFrom,
                To = dateTo,
                Take = take,
                Skip = skip,
            };
            return await GetMetricsAsync<T>(req);
        }

        public Task<IEnumerable<T>> GetMetricsAsync<T>(MetricsRequest request) where T : class, IInventorySpecific, new()
        {
            var sql = GetSqlParams<T>(request);
            return _repo.QueryAsync<T>(connection, sql.Statiment, sql.Params);
        }

        public Task<IEnumerable<long>> GetUniqSerialsAsync(MetricsRequest request)
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            // Both ends of the window are required, and null and DateTimeOffset.MinValue are both
            // treated as missing.
            if ((request.From == null || request.From == DateTimeOffset.MinValue) || (request.To == null || request.To == DateTimeOffset.MinValue))
                throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);

            // Both window bounds are inclusive, and each serial appears once, in ascending order.
            var stat = @$"-- RawRepository, GetUniqSerialsAsync
SELECT DISTINCT Serial
  FROM {_table}
 WHERE EventTime>={_helper.GetDateTime64UTC(request.From)}
   AND EventTime<={_helper.GetDateTime64UTC(request.To)}
 ORDER BY Serial ASC";

            var result = _repo.QueryAsync(connection, stat);
            return result;
        }

        public Task<IEnumerable<long>> GetDependetSerialsAsync(MetricsRequest request)
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            if (request.From == null || request.From == DateTimeOffset.MinValue || request.To == null || request.To == DateTimeOffset.MinValue)
                throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);

            // A null or empty serial list is rejected before any SQL is built.
            if (request.Serials == null || request.Serials.Length == 0)
                throw new ArgumentNullException(nameof(request), ErrorSerialsEmpty);

            // Joins the serials into a comma list placed inside an array literal. Example: [5, 7]
            // becomes "5, 7", giving [5, 7] in the SQL.
            var serials = request.Serials.Select(x => x.ToString()).Aggregate((c, n) => $"{c}, {n}");
            // Expands the given serials by one LocationRadar hop inside the window. q1 keeps the
            // given serials seen in the window, and q2 adds serials whose LocationRadar is one of
            // them. q3 and q4 add the LocationRadar values of q1 and q2. The union is deduplicated
            // and zero is excluded.
            var stat = @$"-- RawRepository, GetDependetSerialsAsync
WITH
  [{serials}] AS _serials,
  {_helper.GetDateTime64UTC(request.From)} AS _from,
  {_helper.GetDateTime64UTC(request.To)} AS _to,
  q1 AS (SELECT DISTINCT Serial FROM {_table} WHERE Serial in (_serials) AND EventTime >= _from AND EventTime <= _to),
  q2 AS (SELECT DISTINCT Serial FROM {_table} WHERE LocationRadar in (SELECT Serial FROM q1) AND EventTime >= _from AND EventTime <= _to),
  q3 AS (SELECT DISTINCT LocationRadar FROM {_table} WHERE Serial IN (SELECT Serial FROM q1) AND EventTime >= _from AND EventTime <= _to),
  q4 AS (SELECT DISTINCT LocationRadar FROM {_table} WHERE Serial IN (SELECT Serial FROM q2) AND EventTime >= _from AND EventTime <= _to),
  q0 AS (SELECT DISTINCT * FROM q1 UNION ALL
         SELECT DISTINCT * FROM q2 UNION ALL
         SELECT DISTINCT * FROM q3 UNION ALL
         SELECT DISTINCT * FROM q4)
SELECT DISTINCT Serial FROM q0 WHERE Serial<>0 ORDER BY 1";

            var result = _repo.QueryAsync(connection, stat);
            return result;
        }

        public async Task<DateTimeOffset> GetMaxEventTimeAsync(long serial, DateTimeOffset from, DateTimeOffset to)
        {
            return await GetMaxEventTimeAsync([serial], from, to);
        }

        public async Task<DateTimeOffset> GetMaxEventTimeAsync(long[] serials, DateTimeOffset from, DateTimeOffset to)
        {
            // An empty or null serial array returns DateTimeOffset.MinValue without querying.
            if (serials == null || serials.Length == 0)
                return DateTimeOffset.MinValue;

            // For each Serial and Metrics pair other than Offline, takes the earliest event in the
            // window, then returns the latest of those earliest times. Example: if pair A first
            // appears at 10:00 and pair B at 10:20, the result is 10:20, the time by which every
            // pair seen in the window has reported at least once.
            var stat = @$"-- RawRepository, GetMaxEventTimeAsync
SELECT MAX(minEventTime) AS EventTime
  FROM (
        SELECT Serial, Metrics, MIN(EventTime) AS minEventTime
          FROM {_table}
         WHERE {_helper.GetWhereSerials(serials)}
           AND Metrics NOT IN ('{Metrics.Offline}')
           AND EventTime>={_helper.GetDateTime64UTC(from)}
           AND EventTime<={_helper.GetDateTime64UTC(to)}
         GROUP BY ALL
  )";
            var result = await _repo.QueryAsync<ET>(connection, stat);
            return result?.First().EventTime ?? DateTimeOffset.MinValue;
        }

        public Task BulkInsertAsync<T>(T[] items) where T: class, IInventorySpecific, new()
        {
            return _repo.BulkInsertAsync<T>(connection, _table, items, _excludeFields);
        }

        private SqlParams GetSqlParams<T>(MetricsRequest request) where T : class, IInventorySpecific, new()
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            // The nested ifs throw only when From, To, ReceivedTimeFrom, ReceivedTimeTo and Where
            // are all unset, and any one of them lets the method continue.
            if (request.From == null)
                if (request.To == null)
                    if (request.ReceivedTimeFrom == null)
                        if (request.ReceivedTimeTo == null)
                            if (string.IsNullOrEmpty(request.Where))
                                throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);

            var names = _helper.GetNamesEscaped<T>(_excludeFields);
            if (string.IsNullOrEmpty(names))
                throw new ArgumentNullException(nameof(request), ErrorParamsListFields);

            var sql = "SELECT " + names + " FROM " + _table;
            var where = _helper.GetWhereFromRequest(request);
            // An empty WHERE from the helper is also rejected, so this path never sends a query
            // without a filter.
            if (string.IsNullOrEmpty(where))
                throw new ArgumentNullException(nameof(request), ErrorParamsFromTo);

            // The metric list registered for T's type name limits rows to that inventory type's
            // metrics. A null or empty list adds no filter.
            var metrics = MetricsByInventoryTypeHelper.Index[typeof(T).Name].Metrics;
            if (metrics != null && metrics.Count > 0)
                where += $" AND {_helper.GetWhereMetrics(metrics)}";

            sql += $" WHERE {where}";
            if (!string.IsNullOrEmpty(request.OrderBy))
                sql += $" ORDER BY {request.OrderBy}";

            // The limit text comes from the helper and is appended after any ORDER BY.
            sql += _helper.GetLimitFromRequest(request);

            // Params is left null, so every value travels inside the statement text.
            return new SqlParams
            {
                Statiment = sql,
                Params = null
            };
        }

        /// <summary>
        /// Holds the single EventTime column returned by GetMaxEventTimeAsync.
        /// </summary>
        internal class ET
        {
            public DateTimeOffset EventTime { get; set; }
        }
    }

    /// <summary>
    /// Carries the statement text built by GetSqlParams together with its parameters.
    /// </summary>
    internal class SqlParams
    {
        public string Statiment { get; set; }
        public Dictionary<string, object> Params { get; set; }
    }
}
