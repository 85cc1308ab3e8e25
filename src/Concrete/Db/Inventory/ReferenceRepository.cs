/*
 * Provides a generic repository over a ClickHouse table named "inventory." plus the class name of
 * T, one instance per reference entity type. It lists rows, reads a serial's full history or its
 * latest row up to a time, returns one latest row per serial through grouped aggregation, filters
 * by a MetricsRequest, and supports bulk insert and delete by serial. All SQL is built as text and
 * run on the inherited connection through the injected repository, with dates rendered by the
 * helper.
 */
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using Google.Protobuf.WellKnownTypes;
using System.Data;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory
{
    public class ReferenceRepository<T> : ClickhouseConnection, IReferenceRepository<T> where T : class, IInventorySpecific, new()
    {
        private const string ErrorParamsFromTo = "<From>, <To> and <Where> is not defined";
        private const string ErrorParamsEventTime = "EventTime not defined";
        private const string ErrorParamsListFields = "List of fields is empty";
        private const string ErrorParamsSerial = "Serial not defined";
        private const string ErrorParamsStateField = "State field is empty";

        private readonly string _table;
        private readonly string _query;

        private readonly IClickhouseHelper _helper;
        private readonly IClickhouseRepository _repo;

        public ReferenceRepository(ClickhouseSettings settings, IClickhouseRepository repo, IClickhouseHelper helper) : base(settings) 
        {
            _repo = repo;
            _helper = helper;

            // The table name follows T's class name, so renaming an entity class changes which
            // table is read and written.
            _table = "inventory." + typeof(T).Name;
            _query = "SELECT * FROM " + _table;
        }

        public async Task<IEnumerable<T>> ListAsync()
        {
            string stat = _query + " ORDER BY Serial";

            var result = await _repo.QueryAsync<T>(connection, stat);
            return result;
        }
        public async Task<IEnumerable<T>> GetBySerialAsync(long serial)
        {
            // Returns the serial's whole history, oldest first.
            string stat = _query + " WHERE Serial=" + serial + " ORDER BY EventTime";
            var result = await _repo.QueryAsync<T>(connection, stat);
            return result;
        }

        public async Task<T> GetLastBySerialAsync(long serial, DateTimeOffset? eventTime = null)
        {

            Dictionary<string, object> sqlParams = new();
            string stat = _query + " WHERE Serial=" + serial;
            // MinValue is treated like null, which leaves only the serial filter, so the newest
            // row overall is returned.
            if (eventTime != null && eventTime != DateTimeOffset.MinValue)
            {
                stat += " AND EventTime<=" + _helper.GetDateTime64UTC(eventTime);
            }
            // Sorting newest first and keeping one row yields the latest row at or before
            // eventTime, or null when none exists.
            stat += " ORDER BY EventTime DESC LIMIT 1";
            var result = await _repo.QueryAsync<T>(connection, stat, sqlParams);
            return result.FirstOrDefault();
        }

        public async Task BulkInsertAsync(T[] items)
        {
            await _repo.BulkInsertAsync(connection, _table, items, new List<string>());
        }
        public async Task DeleteAsync(long serial)
        {
            // Removes every row for the serial at all times. The repository call is used only for
            // its effect.
            string stat = $"DELETE FROM {_table} WHERE Serial='{serial}'";
            await _repo.QueryAsync(connection, stat);
        }

        public Task<IEnumerable<T>> GetLastMetricsAsync(MetricsRequest request)
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            // Because the query groups by s.Serial, it returns one row per serial. The helper
            // builds the select list from T, given Serial as the grouping column, no exempt
            // columns and EventTime as the ordering field. The "s." prefix qualifies columns
            // against the table alias used below.
            var groupBy = new List<string>{ "Serial" };
            var notArgMax = new List<string>();
            var prefTable = "s.";

            var names = _helper.GetArgMaxNames<T>(groupBy, notArgMax, "EventTime", prefTable);
            if (string.IsNullOrEmpty(names))
                throw new ArgumentNullException(nameof(request), ErrorParamsListFields);

            var sql = $"SELECT {names} FROM {_table} s";
            var where = _helper.GetWhereFromRequest(request, prefTable);
            // Unlike RawRepository, an empty filter is allowed here, and the query then covers the
            // whole table.
            if (!string.IsNullOrEmpty(where))
                sql += " WHERE " + where;
            sql += " GROUP BY " + prefTable + "Serial";
            sql += " ORDER BY " + prefTable + "Serial";

            return _repo.QueryAsync<T>(connection, sql);
        }

        public Task<IEnumerable<T>> GetMetricsAsync(MetricsRequest request)
        {
            ArgumentNullException.ThrowIfNull(request, nameof(request));

            // Unlike RawRepository, no fields are excluded and no metric filter is added. An empty
            // WHERE reads all rows, and OrderBy is appended exactly as given.
            var names = _helper.GetNamesEscaped<T>();
            if (string.IsNullOrEmpty(names))
                throw new ArgumentNullException(nameof(request), ErrorParamsListFields);

            var sql = "SELECT " + names + " FROM " + _table;
            var where = _helper.GetWhereFromRequest(request);
            if (!string.IsNullOrEmpty(where))
                sql += " WHERE " + where;
            if (!string.IsNullOrEmpty(request.OrderBy))
                sql += " ORDER BY " + request.OrderBy;

            return _repo.QueryAsync<T>(connection, sql);
        }
    }
}
