/*
 * Reads PPE types from the ClickHouse table broker.PpeType. The list, name and company queries
 * bind the application's current UTC time as a DateTime64(3, 'UTC') parameter and keep rows whose
 * TrDeleted is later than it. The lookup by Id uses the shared SELECT * with no time filter.
 */
using Dapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Broker;
using Server.Helmets.Query.Repository.Entities.Db.Broker;

namespace Server.Helmets.Query.Repository.Concrete.Db.Broker
{
    /// <inheritdoc/>
    public class PpeTypesRepository : ClickhouseConnection, IPpeTypesRepository
    {
        private const string table = "broker.PpeType";
        private const string query = "SELECT * FROM broker.PpeType";
        private readonly IClickhouseRepository _repo;

        /// <inheritdoc/>
        public PpeTypesRepository(ClickhouseSettings settings, IClickhouseRepository repo) : base(settings)
        {
            _repo = repo;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<PpeType>> ListAsync()
        {
            // The cut-off time comes from the application clock, not the server's now(), and is
            // compared at millisecond precision.
            var parameters = new Dictionary<string, object>
            {
                { "now", DateTimeOffset.UtcNow }
            };
            // Every PPE type whose TrDeleted is after the bound time, ordered by Id.
            var sql = @"SELECT * FROM broker.PpeType WHERE TrDeleted>{now:DateTime64(3, 'UTC')} ORDER BY Id";
            return await _repo.QueryAsync<PpeType>(connection, sql, parameters);
        }

        /// <inheritdoc/>
        public async Task<PpeType?> GetByIdAsync(int id)
        {
            var sql = query + $" WHERE Id={id}";
            // No TrDeleted filter, so the Id lookup also finds types past their TrDeleted.
            return (await _repo.QueryAsync<PpeType>(connection, sql)).FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<PpeType?> GetByNameAsync(string name)
        {
            // Both the name and the cut-off time go in as typed parameters.
            var parameters = new Dictionary<string, object>
            {
                { "name", name },
                { "now", DateTimeOffset.UtcNow }
            };
            // Gives the first type with this name whose TrDeleted is still ahead, or null.
            var sql = @"SELECT * FROM broker.PpeType WHERE Name={name:String} AND TrDeleted>{now:DateTime64(3, 'UTC')}";
            return (await _repo.QueryAsync<PpeType>(connection, sql, parameters)).FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<PpeType>> GetByCompanyIdAsync(int id)
        {
            // The company id is bound as an Int32 parameter together with the cut-off time.
            var parameters = new Dictionary<string, object>
            {
                { "id", id },
                { "now", DateTimeOffset.UtcNow }
            };
            // Ordered by Name, or an empty sequence when the company has no current types.
            var sql = @"SELECT * FROM broker.PpeType WHERE CompanyId={id:Int32} AND TrDeleted>{now: DateTime64(3, 'UTC')} ORDER BY Name";
            return await _repo.QueryAsync<PpeType>(connection, sql, parameters);
        }
    }
}
