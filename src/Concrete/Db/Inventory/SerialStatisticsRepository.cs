/*
 * Finds, for each time bucket and geofence, the helmet serials seen in inventory.State that have
 * no matching row in report.Activity yet, so those serials can be processed.
 */
using Dapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory {
    public class SerialStatisticsRepository : ClickhouseConnection, ISerialStatisticsRepository {
        private readonly IClickhouseRepository _repo;
        private readonly IClickhouseHelper _helper;

        public SerialStatisticsRepository(ClickhouseSettings settings, IClickhouseRepository repo, IClickhouseHelper helper) : base(settings) {
            _repo = repo;
            _helper = helper;
        }

        public async Task<IEnumerable<SerialStatistics>> GetForProcessingAsync(DateTimeOffset from, DateTimeOffset to, int interval) {
            // A zero or negative interval falls back to 10-minute buckets.
            if (interval <= 0) {
                interval = 10;
            }

            // arrayPushFront adds geofence 0 to every event's list and arrayJoin expands that
            // list, so each serial is counted under 0 as well as under each of its geofences. With
            // interval 10, an event at 12:07 goes into the 12:00 bucket. A (bucket, serial,
            // geofence) triple already in report.Activity for the window is dropped.
            string sql = $@"-- SerialStatisticsRepository, GetForProcessingAsync
  WITH {_helper.GetDateTimeUTC(from)} AS _from, {_helper.GetDateTimeUTC(to)} AS _to
SELECT `From`, GeofenceId, groupUniqArray(Serial) AS Serials
  FROM (SELECT toStartOfInterval(EventTime, INTERVAL {interval} MINUTE) AS `From`,
               arrayJoin(arrayPushFront(LocationGeofences, 0)) AS GeofenceId,
               Serial
          FROM inventory.State
         WHERE EventTime >= _from
           AND EventTime < _to
         GROUP BY 1, 2, 3
         ORDER BY 1, 2, 3)
 WHERE (`From`, Serial, GeofenceId) NOT IN (SELECT r.`From`, r.Serial, r.GeofenceId FROM report.Activity r WHERE r.`From`>=_from AND r.`From`<_to)
 GROUP BY `From`, GeofenceId
 ORDER BY `From`, GeofenceId";

            return await _repo.QueryAsync<SerialStatistics>(connection, sql, null);
        }
    }
}
