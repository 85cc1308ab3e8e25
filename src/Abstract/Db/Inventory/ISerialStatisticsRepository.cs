/*
 * Declares one read that returns SerialStatistics rows for a time window and an int interval
 * value.
 */
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface ISerialStatisticsRepository
{
	Task<IEnumerable<SerialStatistics>> GetForProcessingAsync(DateTimeOffset from, DateTimeOffset to, int interval);
}
