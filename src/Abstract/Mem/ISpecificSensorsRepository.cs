/*
 * Declares an in-memory store of IInventorySpecific entities: a nullable read by request, a
 * listing of one type, two setters and ClearCache. It shares its name with the Db interface but
 * lives in the Mem namespace.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Models.Requests;

namespace Server.Helmets.Query.Repository.Abstract.Mem;

public interface ISpecificSensorsRepository
{
	T? GetCondition<T>(ISpecificConditionRequest request) where T : class, IInventorySpecific, new();

	IEnumerable<T> GetConditions<T>() where T : class, IInventorySpecific, new();

	void SetCondition<T>(T entity) where T : class, IInventorySpecific, new();

	void SetConditionForced<T>(T entity) where T : class, IInventorySpecific, new();

	void ClearCache();
}
