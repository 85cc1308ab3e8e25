/*
 * Builds ClickHouse SQL fragments from entity types and request models. Column lists, parameter
 * lists and row values all come from PropertiesInfo.Get for the entity type, filtered by one
 * name-exclusion list. When callers pass the same exclusions, an INSERT's columns, its @parameters
 * and each row's values line up, as long as that call keeps a stable property order. Filter, limit
 * and date helpers return an empty string or null for absent input, so callers can add the pieces
 * conditionally.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Concrete.Db
{
    public class ClickhouseHelper : IClickhouseHelper
    {
        /// <summary>
        /// Column names written straight into generated filters, so the queried tables must use
        /// these exact names.
        /// </summary>
        private const string ColumnSerial = "Serial";
        private const string ColumnEventTime = "EventTime";
        private const string ColumnMetrics = "Metrics";
        private const string ColumnGeofences = "LocationGeofences";

        /// <summary>
        /// Maps each entity type to its lower-cased property names plus asc and desc. CheckOrderBy
        /// fills it lazily, it is never cleared, and all instances share it.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, HashSet<string>> _allowedCache = new();

        /// <summary>
        /// Yields names lazily in PropertiesInfo.Get order and drops any name found in the
        /// exclusion list. Matching is case-sensitive, and a null list excludes nothing.
        /// </summary>
        public IEnumerable<string> GetNames<T>(List<string> excludedFields = null)
            where T : class, new()
        {
            List<string> localExcludedFields = excludedFields ?? new List<string>();
            return PropertiesInfo.Get(typeof(T))
                .Where(x => !localExcludedFields.Contains(x.Name))
                .Select(x => x.Name);
        }

        public string GetNamesEscaped<T>(List<string> excludedFields = null) where T : class, new()
            => string.Join(',', GetNames<T>(excludedFields));

        /// <summary>
        /// Keeps the group-by columns and, for each other non-excluded property, takes the value
        /// from the row with the largest max column. Alias is prepended as is, so it carries its
        /// own dot. Example: groupby [Serial], max EventTime, alias t. and properties Serial,
        /// EventTime, Value give t.Serial,argMax(t.EventTime,t.EventTime) AS
        /// EventTime,argMax(t.Value,t.EventTime) AS Value.
        /// </summary>
        public string GetArgMaxNames<T>(List<string> groupby, List<string> excludeFields,
            string max, string alias) where T : class, new()
        {
            if (groupby == null || groupby.Count == 0)
                return "";

            // Group-by columns are excluded here so each appears only once, unwrapped, at the
            // front.
            List<string> exclude = new();
            exclude.AddRange(groupby);
            if (excludeFields != null)
                exclude.AddRange(excludeFields);

            IEnumerable<string> selectedArgMax = GetNames<T>(exclude)
                .Select(arg => $"argMax({alias}{arg},{alias}{max}) AS {arg}");

            return string.Join(',', groupby.Select(x => alias + x)) + "," + string.Join(',', selectedArgMax);
        }

        /// <summary>
        /// Same shape as GetArgMaxNames but sums each remaining column, e.g. t.Serial,SUM(t.Value)
        /// AS Value.
        /// </summary>
        public string GetSumNames<T>(List<string> groupby, List<string> excludeFields, string alias)
            where T : class, new()
        {
            if (groupby == null || groupby.Count == 0)
                return "";

            List<string> exclude = new();
            exclude.AddRange(groupby);
            if (excludeFields != null)
                exclude.AddRange(excludeFields);

            IEnumerable<string> selectedArgMax = GetNames<T>(exclude)
                .Select(arg => $"SUM({alias}{arg}) AS {arg}");

            return string.Join(',', groupby.Select(x => alias + x)) + "," + string.Join(',', selectedArgMax);
        }

        public string GetNamesParams<T>(List<string> excludedFields = null) where T : class, new()
            => string.Join(',', GetNames<T>(excludedFields).Select(x => "@" + x));

        /// <summary>
        /// Returns null for null or empty input; otherwise one array per entity, in entity order.
        /// Each array is ordered like GetFields for the same exclusions, which the bulk insert
        /// relies on.
        /// </summary>
        public object[][] GetValues<T>(T[] entities, List<string> excludedFields = null)
            where T : class, new()
        {
            if (entities == null || entities.Length == 0)
                return null;

            List<string> excluded = excludedFields ?? new List<string>();
            List<object[]> values = new();
            foreach (T entity in entities)
                values.Add(GetValue(entity, excluded));

            return values.ToArray();
        }

        private static object[] GetValue<T>(T entity, List<string> excludedFields)
            where T : class, new()
            => PropertiesInfo.Get(typeof(T))
                .Where(x => !excludedFields.Contains(x.Name))
                .Select(x => x.GetValue(entity))
                .ToArray();

        public string GetInsert<T>(string table, List<string> excludedFields = null) where T : class, new()
            => $"INSERT INTO {table} ({GetNamesEscaped<T>(excludedFields)}) VALUES ({GetNamesParams<T>(excludedFields)})";

        public string GetDelete(string table)
        {
            return "DELETE FROM " + table;
        }

        public IReadOnlyCollection<string> GetFields<T>(List<string> excludedFields = null) where T : class, new()
            => GetNames<T>(excludedFields).ToList().AsReadOnly();

        /// <summary>
        /// Converts to UTC first, then wraps a millisecond literal in toDateTime64 with precision 3
        /// and the UTC zone. Null in gives null out. The two methods below do the same at second
        /// and day resolution.
        /// </summary>
        public string GetDateTime64UTC(DateTimeOffset? dateTime)
            => dateTime == null ? null : "toDateTime64('" + dateTime?.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss.fff") + "', 3, 'UTC')";

        public string GetDateTimeUTC(DateTimeOffset? dateTime)
            => dateTime == null ? null : "toDateTime('" + dateTime?.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss") + "', 'UTC')";

        public string GetDateUTC(DateTimeOffset? dateTime)
            => dateTime == null ? null : "toDate('" + dateTime?.ToUniversalTime().ToString("yyyy-MM-dd") + "', 'UTC')";

        /// <summary>
        /// Joins event-time and received-time bounds, serials and geofences with AND, and skips any
        /// bound that is null or DateTimeOffset.MinValue. Bounds are inclusive. With prefix t., a
        /// From value and Serials [5,7], the result is t.EventTime&gt;=toDateTime64(...) AND
        /// t.Serial IN (5,7).
        /// </summary>
        public string GetWhereFromRequest(MetricsRequest request, string prefix = "")
        {
            string where = "";
            if (request == null)
                return where;

            if (request.From != null && request.From != DateTimeOffset.MinValue)
                where = prefix + ColumnEventTime + ">=" + GetDateTime64UTC(request.From);

            if (request.To != null && request.To != DateTimeOffset.MinValue)
                where += (where == "" ? "" : " AND ") + prefix + ColumnEventTime + "<=" + GetDateTime64UTC(request.To);

            if (request.ReceivedTimeFrom != null && request.ReceivedTimeFrom != DateTimeOffset.MinValue)
                where += (where == "" ? "" : " AND ") + prefix + "ReceivedTime" + ">=" + GetDateTime64UTC(request.ReceivedTimeFrom);

            if (request.ReceivedTimeTo != null && request.ReceivedTimeTo != DateTimeOffset.MinValue)
                where += (where == "" ? "" : " AND ") + prefix + "ReceivedTime" + "<=" + GetDateTime64UTC(request.ReceivedTimeTo);

            string serials = GetWhereSerials(request, prefix);
            if (!string.IsNullOrEmpty(serials))
                where += (where == "" ? "" : " AND ") + serials;

            string geofences = GetWhereGeofences(request, prefix);
            if (!string.IsNullOrEmpty(geofences))
                where += (where == "" ? "" : " AND ") + geofences;

            // Where text is appended after one space with no AND, so it must begin with its own
            // connective when other conditions come before it.
            if (!string.IsNullOrEmpty(request.Where))
                where += " " + request.Where;

            return where;
        }

        public string GetWhereSerials(MetricsRequest request, string prefix = "")
            => request?.Serials == null ? "" : GetWhereSerials(request.Serials, prefix);

        /// <summary>
        /// One serial gives Serial=5 and several give Serial IN (5,7). Null or empty gives an empty
        /// string, which also keeps Aggregate away from an empty sequence, where it would throw.
        /// </summary>
        public string GetWhereSerials(long[] serials, string prefix = "")
            => serials == null ? "" :
                serials.Length == 1 ? $"{prefix}{ColumnSerial}={serials[0]}" :
                serials.Length > 1 ? $"{prefix}{ColumnSerial} IN ({serials.Select(x => x.ToString()).Aggregate((c, n) => c + "," + n)})" : "";

        /// <summary>
        /// A positive GeofenceId wins over the Geofences array. Either one becomes
        /// hasAny(LocationGeofences, [3,4]), which matches rows sharing any of those ids.
        /// </summary>
        public string GetWhereGeofences(MetricsRequest request, string prefix = "")
        {
            string serials = "";
            if (request.GeofenceId > 0)
                serials = request.GeofenceId.ToString();
            else if (request.Geofences != null && request.Geofences.Length != 0)
                serials = request.Geofences.Select(x => x.ToString()).Aggregate((c, n) => c + "," + n);

            if (serials != "")
                return $"hasAny({prefix}{ColumnGeofences}, [{serials}])";

            return "";
        }

        /// <summary>
        /// Enum values are quoted by name, e.g. Metrics = 'RpmEngine'. A null or empty list gives
        /// an empty string.
        /// </summary>
        public string GetWhereMetrics(List<Metrics> metrics, string prefix = "")
            => metrics?.Count == 1 ? $"{prefix}{ColumnMetrics} = '{metrics.First()}'" :
                metrics?.Count > 1 ? $"{prefix}{ColumnMetrics} IN ({metrics.Select(x => $"'{x}'").Aggregate((c, n) => c + "," + n)})" : "";

        /// <summary>
        /// Take must be positive for any clause. Take 10 with no positive Skip gives LIMIT 10, and
        /// Take 10 with Skip 20 gives LIMIT 20, 10 (offset, count). The leading space lets the
        /// result be appended directly.
        /// </summary>
        public string GetLimitFromRequest(MetricsRequest request)
            => request == null ? "" :
                request.Take > 0 && (request.Skip == null || request.Skip <= 0) ?
                    $@" LIMIT {request.Take}" :
                    request.Take > 0 && request.Skip > 0 ?
                        $@" LIMIT {request.Skip}, {request.Take}" : "";

        /// <summary>
        /// Blank input passes. Otherwise the text is lower-cased and split on commas and spaces,
        /// and every token must be a property name of T, asc or desc. EventTime DESC, Serial
        /// passes; a function call or an unknown column fails.
        /// </summary>
        public bool CheckOrderBy<T>(string orderBy) where T : class, new()
        {
            if (string.IsNullOrWhiteSpace(orderBy) == true)
                return true;

            var allowed = _allowedCache.GetOrAdd(typeof(T), t =>
                GetNames<T>()
                .Select(x => x.ToLowerInvariant())
                .Concat(new[] { "asc", "desc" })
                .ToHashSet(StringComparer.Ordinal));

            return orderBy
                .ToLowerInvariant()
                .Split([',', ' '], StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .All(x => allowed.Contains(x));
        }
    }
}
