/*
 * Looks up helmets in the ClickHouse table broker.Helmet by appending filters to a shared SELECT
 * *. The list and the lookups by MAC address, serial and SIM keep only rows whose TrDeleted lies
 * after ClickHouse's now(), judged by the database server's clock. The lookup by Id has no such
 * filter. Single-row lookups return the first match or null.
 */
using Dapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Broker;
using Server.Helmets.Query.Repository.Entities.Db.Broker;

namespace Server.Helmets.Query.Repository.Concrete.Db.Broker
{
    /// <inheritdoc/>
    public class HelmetsRepository : ClickhouseConnection, IHelmetsRepository
    {
        private const string table = "broker.Helmet";
        private const string query = "SELECT * FROM broker.Helmet";
        private readonly IClickhouseRepository _repo;

        /// <inheritdoc/>
        public HelmetsRepository(ClickhouseSettings settings, IClickhouseRepository repo) : base(settings)
        {
            _repo = repo;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Helmet>> ListAsync()
        {
            // Only helmets whose TrDeleted is still in the future, ordered by Serial.
            var sql = query + " WHERE TrDeleted>now() ORDER BY Serial";
            return await _repo.QueryAsync<Helmet>(connection, sql);
        }

        /// <inheritdoc/>
        public async Task<Helmet?> GetByIdAsync(int id)
        {
            var sql = query + $" WHERE Id={id}";
            // No TrDeleted filter here, so a helmet whose TrDeleted has passed is still found by
            // Id.
            return (await _repo.QueryAsync<Helmet>(connection, sql)).FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<Helmet?> GetByMacAsync(long mac)
        {
            // The MAC address is compared as a number, and the first live match or null is
            // returned.
            var sql = query + $" WHERE MacAddress={mac} AND TrDeleted>now()";
            return (await _repo.QueryAsync<Helmet>(connection, sql)).FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<Helmet?> GetBySerialAsync(long serial)
        {
            // Serial lookup with the same TrDeleted cut-off as the list.
            var sql = query + $" WHERE Serial={serial} AND TrDeleted>now()";
            return (await _repo.QueryAsync<Helmet>(connection, sql)).FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<Helmet?> GetBySimAsync(long sim)
        {
            // SIM lookup with the same TrDeleted cut-off as the list.
            var sql = query + $" WHERE Sim={sim} AND TrDeleted>now()";
            return (await _repo.QueryAsync<Helmet>(connection, sql)).FirstOrDefault();
        }
    }
}
