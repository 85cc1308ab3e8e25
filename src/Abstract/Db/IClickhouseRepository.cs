/*
 * Declares how ClickHouse queries run on a connection that the caller supplies. Generic queries
 * map rows to T, which needs a parameterless constructor. The non-generic forms return long
 * values. Parameters are optional and default to null. Bulk insert takes a table name and a list
 * of fields to exclude.
 */
using ClickHouse.Client.ADO;

namespace Server.Helmets.Query.Repository.Abstract.Db;

public interface IClickhouseRepository
{
    Task<IEnumerable<T>> QueryAsync<T>(ClickHouseConnection connection, string query, Dictionary<string, object> parameters = null) where T : class, new();
    Task<IEnumerable<long>> QueryAsync(ClickHouseConnection connection, string query, Dictionary<string, object> parameters = null);
    IEnumerable<T> Query<T>(ClickHouseConnection connection, string query, Dictionary<string, object> parameters = null) where T : class, new();
    IEnumerable<long> Query(ClickHouseConnection connection, string query, Dictionary<string, object> parameters = null);
    Task BulkInsertAsync<T>(ClickHouseConnection connection, string table, T[] items, List<string> excludeFields) where T : class, new();
}
