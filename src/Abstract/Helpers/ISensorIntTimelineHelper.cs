/*
 * Declares how analog timelines are built for sensor-int events, keyed by int. The caller supplies
 * a delegate that maps a previous and current event pair to a TCondition enum value.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Abstract.Helpers;

public interface ISensorIntTimelineHelper
{
	Task<Dictionary<int, AnalogTimelinesResponse.Item<TCondition>[]>> GetTimelineAsync<TEvent, TCondition>(
		IGenericEventsRequest eventsRequest,
		GetConditionByEventPair<TEvent, TCondition> getConditionByEvent
	)
		where TEvent : class, IInventorySpecific, IInventorySensorInt, new()
		where TCondition : Enum;

	/// <summary>
	/// Synchronous form for events the caller already holds. prevEvents has nullable elements, so
	/// the helper must accept null entries.
	/// </summary>
	Dictionary<int, AnalogTimelinesResponse.Item<TCondition>[]> GetTimeline<TEvent, TCondition>(
		IGenericEventsRequest eventsRequest,
		TEvent[] events,
		TEvent?[] prevEvents,
		GetConditionByEventPair<TEvent, TCondition> getConditionByEvent
	) where TEvent : class, IInventorySpecific, IInventorySensorInt, new()
		where TCondition : Enum;
}
