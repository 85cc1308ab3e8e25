/*
 * Declares only read lookups for Company records: list all of them, fetch one by id or name, or
 * fetch those tied to a role id.
 */
using Server.Helmets.Query.Repository.Entities.Db.Broker;

namespace Server.Helmets.Query.Repository.Abstract.Db.Broker;

public interface ICompaniesRepository
{
    Task<IEnumerable<Company>> ListAsync();
    Task<Company> GetByIdAsync(int id);
    Task<Company> GetByNameAsync(string name);
    Task<IEnumerable<Company>> GetByRoleIdAsync(int id);
}
