/*
 * Declares how condition responses are built for sensor-int events. The caller supplies a delegate
 * that maps one event to a TCondition, and the results come back keyed by int.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Abstract.Helpers;

public interface ISensorIntConditionHelper
{
	Task<Dictionary<int, HelmetConditionItemResponse<TCondition>>>
		GetAsync<TCondition, TEvent>(IGenericConditionRequest request, GetConditionByEvent<TEvent, TCondition> getConditionByEvent)
		where TEvent : class, IInventorySensorInt, new();

	/// <summary>
	/// A nested delegate with contravariant TEvent and covariant TCondition, so more general
	/// mappers also fit.
	/// </summary>
	public delegate TCondition GetConditionByEvent<in TEvent, out TCondition>(TEvent @event);
}
