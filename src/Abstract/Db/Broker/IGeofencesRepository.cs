/*
 * Declares only read lookups for Geofence records: list all of them, fetch one by id or name, or
 * fetch those under a company id.
 */
using Server.Helmets.Query.Repository.Entities.Db.Broker;

namespace Server.Helmets.Query.Repository.Abstract.Db.Broker;

public interface IGeofencesRepository
{
    Task<IEnumerable<Geofence>> ListAsync();
    Task<Geofence> GetByIdAsync(int id);
    Task<Geofence> GetByNameAsync(string name);
    Task<IEnumerable<Geofence>> GetByCompanyIdAsync(int id);
}
