/*
 * Reads company rows from the ClickHouse table broker.Company, building each query by appending a
 * WHERE or ORDER BY clause to a shared SELECT *. Some methods run through IClickhouseRepository
 * with the inherited connection, and others call Dapper directly on that connection.
 */
using Dapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Broker;
using Server.Helmets.Query.Repository.Entities.Db.Broker;

namespace Server.Helmets.Query.Repository.Concrete.Db.Broker
{
    /// <inheritdoc/>
    public class CompaniesRepository : ClickhouseConnection, ICompaniesRepository
    {
        private const string table = "broker.Company";
        private const string query = "SELECT * FROM broker.Company";
        private readonly IClickhouseRepository _repo;

        /// <inheritdoc/>
        public CompaniesRepository(ClickhouseSettings settings, IClickhouseRepository repo) : base(settings)
        {
            _repo = repo;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Company>> ListAsync()
        {
            // Every company, sorted by Name.
            var sql = query + " ORDER BY Name";
            return await _repo.QueryAsync<Company>(connection, sql);
        }

        /// <inheritdoc/>
        public async Task<Company?> GetByIdAsync(int id)
        {
            var sql = query + $" WHERE Id={id}";
            // Dapper returns null when no row has this Id.
            return await connection.QueryFirstOrDefaultAsync<Company>(sql);
        }

        /// <inheritdoc/>
        public async Task<Company?> GetByNameAsync(string name)
        {
            // A null name becomes an empty string so the parameter always has a value, and the
            // lookup then matches only a company with an empty Name.
            var parameters = new Dictionary<string, object>
            {
                { "name", name ?? string.Empty }
            };
            // {name:String} is a ClickHouse typed query parameter filled from the dictionary, and
            // FirstOrDefault gives the first match or null.
            var sql = query + " WHERE Name={name:String}";
            return (await _repo.QueryAsync<Company>(connection, sql, parameters)).FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Company>> GetByRoleIdAsync(int roleId)
        {
            // Returns an empty sequence when no company has this role, otherwise matches sorted by
            // Name.
            var sql = query + $" WHERE RoleId={roleId} ORDER BY Name";
            return await connection.QueryAsync<Company>(sql);
        }
    }
}
