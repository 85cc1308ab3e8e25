/*
 * Declares builders that produce ClickHouse SQL text: delete and insert statements, column-name
 * lists in plain, escaped and parameter forms, and row values. It also formats dates as UTC
 * literals and turns a MetricsRequest into WHERE and LIMIT clauses. Most generic members take an
 * optional excludedFields list, so a caller can leave properties of T out of the generated
 * columns.
 */
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Db;

public interface IClickhouseHelper
{
    string GetDelete(string table);
    string GetInsert<T>(string table, List<string> excludedFields = null) where T : class, new();
    IReadOnlyCollection<string> GetFields<T>(List<string> excludedFields = null) where T : class, new();
    IEnumerable<string> GetNames<T>(List<string> excludedFields = null) where T : class, new();
    string GetNamesEscaped<T>(List<string> excludedFields = null) where T : class, new();
    string GetNamesParams<T>(List<string> excludedFields = null) where T : class, new();
    /// <summary>
    /// Returns a jagged array that holds one inner array for each entity passed in.
    /// </summary>
    object[][] GetValues<T>(T[] entities, List<string> excludedFields = null) where T : class, new();
    /// <summary>
    /// Uses the groupby columns and excludeFields together with a max expression and an alias;
    /// GetSumNames takes the same inputs except max.
    /// </summary>
    string GetArgMaxNames<T>(List<string> groupby, List<string> excludeFields, string max, string alias) where T : class, new();
    string GetSumNames<T>(List<string> groupby, List<string> excludeFields, string alias) where T : class, new();
    string GetDateTime64UTC(DateTimeOffset? dateTime);
    string GetDateTimeUTC(DateTimeOffset? dateTime);
    string GetDateUTC(DateTimeOffset? dateTime);
    string GetWhereFromRequest(MetricsRequest request, string prefix = "");
    string GetWhereGeofences(MetricsRequest request, string prefix = "");
    string GetWhereMetrics(List<Metrics> metrics, string prefix = "");
    string GetWhereSerials(MetricsRequest request, string prefix = "");
    /// <summary>
    /// An overload of the request-based version that takes an explicit serial array instead.
    /// </summary>
    string GetWhereSerials(long[] serials, string prefix = "");
    string GetLimitFromRequest(MetricsRequest request);
    /// <summary>
    /// Checks an ORDER BY string against the type T and returns a bool.
    /// </summary>
    bool CheckOrderBy<T>(string orderBy) where T : class, new();
}
