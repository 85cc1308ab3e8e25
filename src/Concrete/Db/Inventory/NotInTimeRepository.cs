/*
 * Stores not-in-time events per serial in ClickHouse and hands out the ones not yet processed,
 * grouped into fixed time buckets. GetForProcessingAsync selects events received after a cutoff
 * that have no matching (ReceivedTime, Serial) row in the processed table and buckets them by
 * EventTime. It then either drops the empty buckets or merges runs of adjacent non-empty buckets
 * through CombinePeriods and buf2res. BulkInsertAsync picks the target table from the runtime type
 * of the first item, so events are marked processed by inserting InventoryNotInTimeProcessed rows.
 * Lookups by serial or time range read each table directly.
 */
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory
{
    public class NotInTimeRepository : ClickhouseConnection, INotInTimeRepository, IBulkInsert
    {
        private const string _table = "inventory.NotInTimeV2";
        private const string _query = "SELECT * FROM inventory.NotInTimeV2";
        private const string _tableProcessed = "inventory.NotInTimeProcessedV2";

        private readonly IClickhouseRepository _repo;
        private readonly IClickhouseHelper _helper;

        public NotInTimeRepository(ClickhouseSettings settings, IClickhouseRepository repo, IClickhouseHelper helper) : base(settings) 
        {
            _repo = repo;
            _helper = helper;
        }

        public async Task<IEnumerable<NotInTimeResponse>> GetForProcessingAsync(DateTimeOffset dateTime, int period, bool combinePeriods)
        {
            var dtDefault = _helper.GetDateTime64UTC(dateTime);
            // A zero or negative bucket size falls back to 60 minutes.
            if (period <= 0) period = 60;

            // WITH FILL inserts rows with empty arrays for buckets that have no events between the
            // first and last non-empty bucket, and these gaps are what CombinePeriods splits on.
            // Example: with period 60 and events at 10:05 and 12:10, buckets 10:00 and 12:00 hold
            // data and an empty 11:00 bucket is filled in.
            var stat = @$"-- NotInTime, GetForProcessing
  WITH {dtDefault} AS _dateTime
SELECT toStartOfInterval(EventTime, INTERVAL {period} minute) AS Period,
       groupUniqArray(Serial) AS UniqSerials,
       MIN(EventTime) AS MinEventTime,
       MAX(EventTime) AS MaxEventTime,
       groupArray(Serial) AS Serials,
       groupArray(EventTime) AS EventTimes,
       groupArray(ReceivedTime) AS ReceivedTimes
  FROM (
        SELECT n.Serial, n.EventTime, n.ReceivedTime
          FROM {_table} AS n
         WHERE (n.ReceivedTime, n.Serial) NOT IN (SELECT ReceivedTime, Serial FROM {_tableProcessed} WHERE ReceivedTime>_dateTime)
           AND (n.ReceivedTime>_dateTime)
         ORDER BY n.ReceivedTime, n.EventTime, n.Serial
       )
 GROUP BY Period
 ORDER BY Period WITH FILL STEP toIntervalMinute({period})";

            var timeLog = await _repo.QueryAsync<NotInTimeResponse>(connection, stat);
            // No rows gives an empty array rather than null, so callers can enumerate the result
            // without a check.
            if (timeLog == null || !timeLog.Any())
                return Array.Empty<NotInTimeResponse>();

            if (combinePeriods)
                return CombinePeriods(timeLog);

            // Without combining, the filled empty buckets are removed and each remaining bucket is
            // returned unchanged.
            return timeLog.Where(x => x.UniqSerials.Length > 0);
        }

        /// <summary>
        /// Walks the buckets in query order and gathers consecutive non-empty ones in buf, and each
        /// empty bucket flushes buf into one merged entry. In the example above, 10:00 and 12:00
        /// stay separate because the empty 11:00 bucket splits them. If 10:00 and 11:00 both held
        /// events, they would merge into one entry whose Period is 10:00. A null input returns
        /// null.
        /// </summary>
        private static List<NotInTimeResponse> CombinePeriods(IEnumerable<NotInTimeResponse> items)
        {
            if (items == null)
                return null;

            var result = new List<NotInTimeResponse>();
            var buf = new List<NotInTimeResponse>();
            foreach (var item in items)
            {
                if (item.UniqSerials.Length != 0)
                {
                    buf.Add(item);
                }
                else
                {
                    buf2res(result, buf);
                    buf.Clear();
                }
            }
            // Flushes the last run, which has no empty bucket after it to trigger the flush.
            buf2res(result, buf);
            return result;
        }

        /// <summary>
        /// Merges a run of buckets into one entry. Period and MinEventTime come from the first
        /// bucket and MaxEventTime from the last, which relies on the buckets arriving in time
        /// order. Serials, EventTimes and ReceivedTimes are concatenated bucket by bucket so their
        /// positions still line up, while UniqSerials is deduplicated across the whole run. An
        /// empty or null buf adds nothing.
        /// </summary>
        private static void buf2res(List<NotInTimeResponse> res, List<NotInTimeResponse> buf)
        {
            if (res == null || buf == null || buf.Count == 0)
                return;

            var item = new NotInTimeResponse
            {
                Period = buf.First().Period,
                MinEventTime = buf.First().MinEventTime,
                MaxEventTime = buf.Last().MaxEventTime
            };
            var uniqSerials = new List<long>();
            var serials = new List<long>();
            var eventTime = new List<DateTime>();
            var receivedTime = new List<DateTime>();
            foreach (var x in buf)
            {
                uniqSerials.AddRange(x.UniqSerials);
                serials.AddRange(x.Serials);
                eventTime.AddRange(x.EventTimes);
                receivedTime.AddRange(x.ReceivedTimes);
            }
            item.UniqSerials = uniqSerials.Distinct().ToArray();
            item.Serials = serials.ToArray();
            item.EventTimes = eventTime.ToArray();
            item.ReceivedTimes = receivedTime.ToArray();
            res.Add(item);
        }

        public async Task<IEnumerable<InventoryNotInTime>> GetBySerialAsync(long serial, DateTimeOffset dateFrom, DateTimeOffset? dateTo = null)
        {
            var stat = _query;
            stat += $" WHERE Serial={serial}";
            // Without dateTo only the lower bound applies; with it, BETWEEN makes both ends
            // inclusive.
            if (dateTo == null)
                stat += $" AND EventTime>={_helper.GetDateTime64UTC(dateFrom)}";
            else
                stat += $" AND EventTime BETWEEN {_helper.GetDateTime64UTC(dateFrom)} AND {_helper.GetDateTime64UTC(dateTo)}";
            stat += $" ORDER BY Serial, Metrics, EventTime";

            var result = await _repo.QueryAsync<InventoryNotInTime>(connection, stat);
            return result;
        }

        public async Task<IEnumerable<InventoryNotInTimeProcessed>> GetProcessedAsync(DateTimeOffset dateFrom, DateTimeOffset? dateTo)
        {
            // Applies the same EventTime rule as GetBySerialAsync to the processed table, across
            // all serials.
            var stat = @$"SELECT * FROM inventory.NotInTimeProcessedV2 WHERE";
            if (dateTo == null)
                stat += $" EventTime>={_helper.GetDateTime64UTC(dateFrom)}";
            else
                stat += $" EventTime BETWEEN {_helper.GetDateTime64UTC(dateFrom)} AND {_helper.GetDateTime64UTC(dateTo)}";
            stat += $" ORDER BY Serial, Metrics, EventTime";

            var result = await _repo.QueryAsync<InventoryNotInTimeProcessed>(connection, stat);
            return result;
        }

        public async Task BulkInsertAsync<T>(T[] items) where T : class, IInventorySpecific, new()
        {
            if (items == null || items.Length == 0) return;

            // Only the first item's type decides the table. Any other IInventorySpecific type maps
            // to an empty name, and then nothing is written.
            string table = items[0] switch
            {
                InventoryNotInTime => _table,
                InventoryNotInTimeProcessed => _tableProcessed,
                _ => ""
            };

            if (!string.IsNullOrEmpty(table))
                await _repo.BulkInsertAsync(connection, table, items, new List<string>());
        }
    }
}
