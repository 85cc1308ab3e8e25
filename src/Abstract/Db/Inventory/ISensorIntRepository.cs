/*
 * Declares database reads for integer sensor events. They are generic over any IInventorySensorInt
 * entity with a parameterless constructor, so results can be created as T.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Models.Requests;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface ISensorIntRepository
{
	Task<Dictionary<int, T>> GetConditionAsync<T>(IGenericConditionRequest request)
		where T : class, IInventorySensorInt, new();

	Task<Dictionary<int, List<T>>> GetEventsAsync<T>(IGenericEventsRequest request)
		where T : class, IInventorySensorInt, new();

	/// <summary>
	/// Takes the current event itself rather than a request. The return type is nullable, so
	/// callers must handle a missing previous event.
	/// </summary>
	Task<T?> GetPrevEventAsync<T>(T curEvent)
		where T : class, IInventorySensorInt, new();
}
