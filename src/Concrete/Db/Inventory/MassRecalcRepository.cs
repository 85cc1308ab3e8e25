/*
 * Reads and writes mass recalculation requests held in two ClickHouse tables: inventory.MassRecalc
 * for requests and inventory.MassRecalcProcessed for requests already handled. Each method builds
 * SQL text and runs it on the inherited connection through the injected repository, and the helper
 * renders every date into that text. GetForProcessingAsync returns requests received after a
 * cutoff that have no exact match in the processed table, grouped by time range. Inserting handled
 * rows through the processed-table BulkInsertAsync overload keeps those requests out of later
 * GetForProcessingAsync results.
 */
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Models.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory
{
    public class MassRecalcRepository : ClickhouseConnection, IMassRecalcRepository
    {
        private const string _table = "inventory.MassRecalc";
        private const string _query = "SELECT * FROM inventory.MassRecalc";
        private const string _tableProcessed = "inventory.MassRecalcProcessed";

        private readonly IClickhouseRepository _repo;
        private readonly IClickhouseHelper _helper;

        public MassRecalcRepository(ClickhouseSettings settings, IClickhouseRepository repo, IClickhouseHelper helper) : base(settings)
        {
            _repo = repo;
            _helper = helper;
        }

        public async Task<IEnumerable<RecalculationResponse>> GetForProcessingAsync(DateTimeOffset? dateTime)
        {
            // A null cutoff falls back to DateTimeOffset.MinValue, so the ReceivedTime filter then
            // excludes only rows at that exact value.
            var dt = _helper.GetDateTime64UTC(dateTime ?? DateTimeOffset.MinValue);
            // A request counts as processed only when ReceivedTime, Serial, From and To all match
            // one processed row. Each output row is one From/To pair. Serials and ReceivedTimes
            // are filled in the same aggregation, so entry i of both arrays describes the same
            // request row. UniqSerials keeps each serial once.
            var stat = @$"-- MassRecalcRepository, GetForProcessingAsync
SELECT `From` AS MinEventTime,
       `To` AS MaxEventTime,
       groupUniqArray(Serial) AS UniqSerials,
       groupArray(Serial) AS Serials,
       groupArray(ReceivedTime) AS ReceivedTimes
  FROM (SELECT n.Serial, n.`From`, n.`To`, n.ReceivedTime
		  FROM {_table} AS n
		 WHERE (n.ReceivedTime, n.Serial, n.`From`, n.`To`) NOT IN (SELECT ReceivedTime, Serial, `From`, `To` FROM {_tableProcessed} WHERE ReceivedTime>{dt})
		   AND (n.ReceivedTime>{dt})
		 ORDER BY n.Serial, n.`From`, n.`To`, n.ReceivedTime)
 GROUP BY 1, 2
 ORDER BY 1, 2";

            var result = await _repo.QueryAsync<RecalculationResponse>(connection, stat);
            return result;
        }

        public async Task<IEnumerable<MassRecalc>> GetBySerialAsync(long serial, DateTimeOffset dateFrom, DateTimeOffset? dateTo = null)
        {
            var stat = _query;
            // From is an inclusive lower bound on the request start. When dateTo is given it caps
            // the request end, so only requests lying wholly inside the window match.
            stat += $" WHERE Serial={serial} AND `From`>={_helper.GetDateTime64UTC(dateFrom)}";
            if (dateTo != null)
                stat += $" AND `To`<={_helper.GetDateTime64UTC(dateTo)}";
            stat += $" ORDER BY `From`";

            var result = await _repo.QueryAsync<MassRecalc>(connection, stat);
            return result;
        }

        public async Task<IEnumerable<MassRecalcProcessed>> GetProcessedAsync(DateTimeOffset dateFrom, DateTimeOffset? dateTo)
        {
            // Uses the same window rule as GetBySerialAsync, but across all serials. The ordering
            // returns each serial's rows together, by range.
            var stat = @$"SELECT * FROM inventory.MassRecalcProcessed WHERE `From`>={_helper.GetDateTime64UTC(dateFrom)}";
            if (dateTo != null)
                stat += $" AND `To`<={_helper.GetDateTime64UTC(dateTo)}";
            stat += $" ORDER BY Serial, `From`, `To`";

            var result = await _repo.QueryAsync<MassRecalcProcessed>(connection, stat);
            return result;
        }

        public async Task BulkInsertAsync(MassRecalc[] items)
        {
            // A null or empty array returns without touching the database, and the processed-table
            // overload below does the same.
            if (items == null || items.Length == 0)
                return;

            await _repo.BulkInsertAsync(connection, _table, items, new List<string>());
        }

        public async Task BulkInsertAsync(MassRecalcProcessed[] items)
        {
            if (items == null || items.Length == 0)
                return;

            // Rows written here are the ones GetForProcessingAsync matches to leave requests out.
            await _repo.BulkInsertAsync(connection, _tableProcessed, items, new List<string>());
        }
    }
}
