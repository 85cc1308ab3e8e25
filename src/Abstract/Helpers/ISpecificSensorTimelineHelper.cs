/*
 * Declares timeline building for single-sensor events. The async form takes only the request; the
 * sync form takes the events plus one nullable previous event. Each event pair is mapped to a
 * TCondition enum through GetConditionByEventPair. GetEventsFromTimeline turns a timeline back
 * into HelmetAnyTypeEventProperties using caller-supplied rules.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using IGeofences = Server.Helmets.Query.Repository.Abstract.Entities.IInventoryGeofences;

namespace Server.Helmets.Query.Repository.Abstract.Helpers;

public interface ISpecificSensorTimelineHelper
{
	Task<AnalogTimelinesResponse.Item<TCondition>[]>
		GetTimelineAsync<TEvent, TCondition>(IEventsRequest eventsRequest, GetConditionByEventPair<TEvent, TCondition> getConditionByEvent)
		where TEvent : class, IInventorySpecificMetrics, IGeofences, IInventoryUnknownState, new()
		where TCondition : Enum;

	AnalogTimelinesResponse.Item<TCondition>[]
		GetTimeline<TEvent, TCondition>(
			IEventsRequest eventsRequest,
			TEvent[] events,
			TEvent? prevEvent,
			GetConditionByEventPair<TEvent, TCondition> getConditionByEventPair
		)
		where TEvent : class, IInventorySpecificMetrics, IGeofences, IInventoryUnknownState, new()
		where TCondition : Enum;

	/// <summary>
	/// The caller passes its unknown value, an equality rule and an event-type mapping, so the
	/// method needs no knowledge of the specific enum. ppeType defaults to null.
	/// </summary>
	IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline<TCondition>(
		IEnumerable<AnalogTimelinesResponse.Item<TCondition>> timeline,
		TCondition unknownCondition,
		CompareConditions<TCondition> compareEnums,
		GetPublicEventType<TCondition> getPublicEventType,
		int? ppeType = null
	)
		where TCondition : Enum;
}

/// <summary>
/// prev may be null, which matches the nullable previous-event parameters of both timeline helpers.
/// </summary>
public delegate TCondition GetConditionByEventPair<in TEvent, out TCondition>(TEvent? prev, TEvent cur);

/// <summary>
/// Equality rule for two conditions, supplied by the caller.
/// </summary>
public delegate bool CompareConditions<TCondition>(TCondition condition1, TCondition condition2);

/// <summary>
/// Maps a condition to the PublicEventType reported for it.
/// </summary>
public delegate PublicEventType GetPublicEventType<TCondition>(TCondition condition);
