/*
 * Reads geofences from the ClickHouse table broker.Geofence. The Floors and Polygons columns hold
 * JSON text, and ClickHouse's JSONExtract turns them into typed arrays in the SQL so they map onto
 * Geofence. The query constant holds this projection for the lookups by id and company, while
 * ListAsync and GetByNameAsync repeat it inline. Every read runs through IClickhouseRepository on
 * the inherited connection.
 */
using Dapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Broker;
using Server.Helmets.Query.Repository.Entities.Db.Broker;

namespace Server.Helmets.Query.Repository.Concrete.Db.Broker
{
    /// <inheritdoc/>
    public class GeofencesRepository : ClickhouseConnection, IGeofencesRepository
    {
        private const string table = "broker.Geofence";
        /// <summary>
        /// The columns are listed rather than selected with *, because Floors becomes an array of
        /// Int16 and Polygons becomes three levels of arrays around (Float64, Float64) pairs.
        /// </summary>
        private const string query = @"
            SELECT Id, Name, CompanyId, Category, NeedDetectEntry, NeedDetectExit,
                   JSONExtract(Floors, 'Array(Int16)') AS Floors,
                   JSONExtract(Polygons, 'Array(Array(Array(Tuple(Float64, Float64))))') AS Polygons
              FROM broker.Geofence";
        private readonly IClickhouseRepository _repo;

        /// <inheritdoc/>
        public GeofencesRepository(ClickhouseSettings settings, IClickhouseRepository repo) : base(settings)
        {
            _repo = repo;
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Geofence>> ListAsync()
        {
            // Same projection as the query constant, with every geofence ordered by Id.
            var sql = @"
            SELECT Id, Name, CompanyId, Category, NeedDetectEntry, NeedDetectExit,
                   JSONExtract(Floors, 'Array(Int16)') AS Floors,
                   JSONExtract(Polygons, 'Array(Array(Array(Tuple(Float64, Float64))))') AS Polygons
              FROM broker.Geofence ORDER BY Id";

            return await _repo.QueryAsync<Geofence>(connection, sql);
        }

        /// <inheritdoc/>
        public async Task<Geofence?> GetByIdAsync(int id)
        {
            var sql = query + $" WHERE Id={id}";
            // Gives the first row with this Id, or null when none exists.
            return (await _repo.QueryAsync<Geofence>(connection, sql)).FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<Geofence?> GetByNameAsync(string name)
        {
            // A null name becomes an empty string, so the typed parameter is always bound.
            var parameters = new Dictionary<string, object>
            {
                { "name", name ?? string.Empty }
            };
            // Same projection again, filtered through the {name:String} parameter taken from the
            // dictionary.
            var sql = @"
            SELECT Id, Name, CompanyId, Category, NeedDetectEntry, NeedDetectExit,
                   JSONExtract(Floors, 'Array(Int16)') AS Floors,
                   JSONExtract(Polygons, 'Array(Array(Array(Tuple(Float64, Float64))))') AS Polygons
              FROM broker.Geofence WHERE Name={name:String}";

            // Gives the first geofence with this name, or null.
            return (await _repo.QueryAsync<Geofence>(connection, sql, parameters)).FirstOrDefault();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<Geofence>> GetByCompanyIdAsync(int id)
        {
            // All geofences of one company, ordered by Name, or an empty sequence when the company
            // has none.
            var sql = query + $" WHERE CompanyId={id} ORDER BY Name";
            return await _repo.QueryAsync<Geofence>(connection, sql);
        }
    }
}
