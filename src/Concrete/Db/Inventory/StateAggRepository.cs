/*
 * Reads pre-aggregated state counts from inventory.StateAgg_v2 for rows processed in a half-open
 * time window and returns one row per EventTime.
 */
using Dapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory {
    public class StateAggRepository : ClickhouseConnection, IStateAggRepository {
        const string _table = "inventory.StateAgg_v2";

        private readonly IClickhouseHelper _helper;
        private readonly IClickhouseRepository _repo;
        public StateAggRepository(ClickhouseSettings settings, IClickhouseRepository repo, IClickhouseHelper helper) : base(settings) {
            _repo = repo;
            _helper = helper;
        }

        public Task<IEnumerable<InventoryStateAgg>> GetAsync(DateTimeOffset from, DateTimeOffset to) {
            // The filter is on ProcessedTime, not EventTime. GROUP BY ALL groups by EventTime,
            // merging serials into a unique array and summing Cnt.
            string sql = $@"-- StateAggRepository, Get
  WITH {_helper.GetDateTimeUTC(from)} AS _from,
       {_helper.GetDateTimeUTC(to)} AS _to
SELECT EventTime, groupUniqArray(Serial) AS Serials, SUM(Cnt) AS Cnt
  FROM {_table}
 WHERE ProcessedTime >= _from
   AND ProcessedTime <  _to
 GROUP BY ALL
 ORDER BY ALL";

            // Runs on the connection inherited from ClickhouseConnection, using Dapper's
            // QueryAsync.
            return connection.QueryAsync<InventoryStateAgg>(sql);
        }
    }
}
