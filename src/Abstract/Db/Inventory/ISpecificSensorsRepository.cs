/*
 * Declares database reads for single-sensor metric entities: the current condition, the events in
 * a request, and the events before a given one. Each read returns a sequence of T.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Models.Requests;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface ISpecificSensorsRepository
{
	Task<IEnumerable<T>> GetConditionAsync<T>(ISpecificConditionRequest request)
		where T : class, IInventorySpecificMetrics, new();

	Task<IEnumerable<T>> GetEventsAsync<T>(IEventsRequest request)
		where T : class, IInventorySpecificMetrics, new();

	/// <summary>
	/// Unlike the sensor-int variant, this returns a sequence, not one nullable item.
	/// </summary>
	Task<IEnumerable<T>> GetPrevEventAsync<T>(T curEvent)
		where T : class, IInventorySpecificMetrics, new();
}
