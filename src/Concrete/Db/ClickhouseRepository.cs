/*
 * Runs Dapper queries and bulk inserts on a ClickHouse connection owned by the caller, which is
 * neither opened nor disposed here. Query helpers only replace a null parameter dictionary with an
 * empty one. BulkInsertAsync takes column names and row values from the helper using the same
 * exclusion list, so the two stay aligned, and retries a failed write a limited number of times.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ClickHouse.Client.ADO;
using ClickHouse.Client.Copy;
using Dapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Concrete.Db
{
    public class ClickhouseRepository : IClickhouseRepository
    {
        /// <summary>
        /// Upper bound on rows per batch; smaller inputs use a single batch of their own size.
        /// </summary>
        private const int MaxBatchSize = 100000;
        private readonly IClickhouseHelper _helper;

        public ClickhouseRepository(IClickhouseHelper helper)
        {
            _helper = helper;
        }

        public Task<IEnumerable<T>> QueryAsync<T>(ClickHouseConnection connection, string query,
            Dictionary<string, object> parameters = null)
            where T : class, new()
        {
            return connection.QueryAsync<T>(query, parameters ?? new Dictionary<string, object>());
        }

        public IEnumerable<T> Query<T>(ClickHouseConnection connection, string query,
            Dictionary<string, object> parameters = null)
            where T : class, new()
        {
            return connection.Query<T>(query, parameters ?? new Dictionary<string, object>());
        }

        public Task<IEnumerable<long>> QueryAsync(ClickHouseConnection connection, string query,
            Dictionary<string, object> parameters = null)
        {
            return connection.QueryAsync<long>(query, parameters ?? new Dictionary<string, object>());
        }

        public IEnumerable<long> Query(ClickHouseConnection connection, string query,
            Dictionary<string, object> parameters = null)
        {
            return connection.Query<long>(query, parameters ?? new Dictionary<string, object>());
        }

        /// <summary>
        /// Returns without contacting the server when there are no items, no columns or no values.
        /// </summary>
        public async Task BulkInsertAsync<T>(ClickHouseConnection connection, string table, T[] items,
            List<string> excludeFields) where T : class, new()
        {
            if (items == null || items.Length == 0)
                return;

            IReadOnlyCollection<string> columnNames = _helper.GetFields<T>(excludeFields);
            if(columnNames == null || columnNames.Count == 0)
                return;

            object[][] values = _helper.GetValues(items, excludeFields);
            if (values == null || values.Length == 0)
                return;

            using var bulkCopy = new ClickHouseBulkCopy(connection)
            {
                DestinationTableName = table,
                ColumnNames = columnNames,
                BatchSize = items.Length > MaxBatchSize ? MaxBatchSize : items.Length,
                MaxDegreeOfParallelism = 8
            };

            // Initialized once before the loop, so every attempt reuses the same copier and its
            // RowsWritten count.
            await bulkCopy.InitAsync();

            // Allows up to three attempts with a 500 ms pause between them. The first failure is
            // not logged but later ones are, and the third failure is rethrown.
            int iter = 0;
            while (iter < 3)
            {
                try
                {
                    iter++;
                    await bulkCopy.WriteToServerAsync(values);
                    break;
                }
                catch (Exception ex)
                {
                    if (iter > 1)
                    {
                        // Keeps only the last dotted segment, so a type named A.B.Row logs as Row.
                        string typeName = $"{typeof(T)}".Split(".").LastOrDefault();
                        LogError($"BulkInsertAsync, type: {typeName}, count: {values.Length}, iter: {iter}", ex.ToString());
                    }
                    // A retry writes every row again, so it runs only while no batch has been written.
                    if (iter == 3 || bulkCopy.RowsWritten > 0)
                        throw;
                    await Task.Delay(500);
                }
            }
        }

        /// <summary>
        /// Writes a pipe-separated error line with a local timestamp to standard output, followed
        /// by the message on its own line.
        /// </summary>
        private static void LogError(string topic, string msg)
        {
            Console.WriteLine($"{DateTimeOffset.Now.ToString("yyyy-MM-dd HH:mm:ss.FFFF")} ERROR|" +
                              $"Server.Helmets.Query.Repository.Concrete.ClickhouseRepository" +
                              $"||1.0.0.0|{topic}\n" +
                              $"{msg}");
        }
    }
}
