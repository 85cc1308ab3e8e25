/*
 * Reads and writes rows of the inventory.BleItem ClickHouse table for one device serial. Both read
 * methods start from the select-all text, add a serial filter and optional EventTime bounds
 * rendered by the helper, and run the text through the shared repository on the inherited
 * connection. The bulk insert accepts any inventory entity array but writes only when it holds
 * InventoryBleItem rows.
 */
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory
{
    public class BleItemsRepository : ClickhouseConnection, IBleItemsRepository, IBulkInsert
    {
        #region Private constants

        private const string _table = "inventory.BleItem";

        #endregion


        #region Private constants

        private const string _query = "SELECT * FROM inventory.BleItem";

        #endregion


        #region Private fields

        private readonly IClickhouseRepository _repo;
        private readonly IClickhouseHelper _helper;

        #endregion


        #region .ctor

        public BleItemsRepository(ClickhouseSettings settings, IClickhouseRepository repo, IClickhouseHelper helper) : base(settings)
        {
            _repo = repo;
            _helper = helper;
        }

        #endregion


        #region Public

        /// <summary>
        /// Returns either the newest Take rows in the range, newest first, or every row in the
        /// range oldest first; both EventTime bounds are optional and inclusive.
        /// </summary>
        public async Task<IEnumerable<InventoryBleItem>> GetBleItemsAsync(BleItemRequest request)
        {
            // Every value is written into the query text itself, so this dictionary is passed on
            // empty.
            var parameters = new Dictionary<string, object>();

            var query = $"{_query} WHERE Serial={request.Serial}";

            if (request.From != null)
            {
                query += $" AND EventTime>={_helper.GetDateTime64UTC(request.From)}";
            }
            if (request.To != null)
            {
                query += $" AND EventTime<={_helper.GetDateTime64UTC(request.To)}";
            }

            // DESC needs to get last modified id for next paging request
            if (request.Take != null && request.Take > 0)
            {
                // Example: Take = 100 with 250 matching rows returns the 100 latest by EventTime,
                // starting from the newest.
                query += $" ORDER BY EventTime DESC LIMIT {request.Take}";
            }
            else
            {
                // Take null, zero or negative means no LIMIT: the whole range comes back oldest
                // first.
                query += " ORDER BY EventTime ASC";
            }

            // Perform request
            var response = await _repo.QueryAsync<InventoryBleItem>(connection, query, parameters);

            return response;
        }
        /// <summary>
        /// dateFrom is always applied. Without dateTo only the lower bound is used; otherwise
        /// BETWEEN keeps both ends inclusive. Results are ascending by EventTime with no limit.
        /// </summary>
        public async Task<IEnumerable<InventoryBleItem>> GetBySerialAsync(long serial, DateTimeOffset dateFrom, DateTimeOffset? dateTo = null)
        {
            var parameters = new Dictionary<string, object>();

            var query = $"{_query} WHERE Serial={serial}";

            if (dateTo == null)
            {
                query += $" AND EventTime>={_helper.GetDateTime64UTC(dateFrom)}";
            }
            else
            {
                query += $" AND EventTime BETWEEN {_helper.GetDateTime64UTC(dateFrom)} AND {_helper.GetDateTime64UTC(dateTo)}";
            }

            query += " ORDER BY EventTime";

            var response = await _repo.QueryAsync<InventoryBleItem>(connection, query, parameters);

            return response;
        }
        public async Task BulkInsertAsync<T>(T[] items) where T : class, IInventorySpecific, new()
        {
            if (items == null || items.Length == 0)
            {
                return;
            }

            // Only the first element's type is tested, and it decides for the whole array. Arrays
            // of other entity types return without writing or throwing.
            if (items[0] is InventoryBleItem)
            {
                await _repo.BulkInsertAsync(connection, _table, items, []);
            }
        }

        #endregion
    }
}
