/*
 * Declares only read lookups for PpeType records: list all of them, fetch one by id or name, or
 * fetch those under a company id.
 */
using Server.Helmets.Query.Repository.Entities.Db.Broker;

namespace Server.Helmets.Query.Repository.Abstract.Db.Broker;

public interface IPpeTypesRepository
{
    Task<IEnumerable<PpeType>> ListAsync();
    Task<PpeType> GetByIdAsync(int id);
    Task<PpeType> GetByNameAsync(string name);
    Task<IEnumerable<PpeType>> GetByCompanyIdAsync(int id);
}
