/*
 * Declares a read of aggregated InventoryStateAgg rows between two timestamps.
 */
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IStateAggRepository
{
	Task<IEnumerable<InventoryStateAgg>> GetAsync(DateTimeOffset from, DateTimeOffset to);
}
