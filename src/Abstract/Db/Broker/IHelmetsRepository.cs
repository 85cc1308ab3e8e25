/*
 * Declares only read lookups for Helmet records: list all of them, or fetch one by id, serial, mac
 * or sim, the last three passed as long.
 */
using Server.Helmets.Query.Repository.Entities.Db.Broker;

namespace Server.Helmets.Query.Repository.Abstract.Db.Broker;

public interface IHelmetsRepository
{
    Task<IEnumerable<Helmet>> ListAsync();
    Task<Helmet> GetByIdAsync(int id);
    Task<Helmet> GetBySerialAsync(long serial);
    Task<Helmet> GetByMacAsync(long mac);
    Task<Helmet> GetBySimAsync(long sim);
}
