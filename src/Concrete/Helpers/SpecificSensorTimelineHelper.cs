/*
 * Turns a sensor's raw events into a timeline of condition spans. The async entry point fetches
 * the events inside the requested range and the last event before it concurrently. It then folds
 * them in order into contiguous spans, opening a new span whenever the caller's delegate yields a
 * different condition, or when the geofence set changes while a geofence filter is active.
 * GetEventsFromTimeline then reduces such a timeline to one event at each change between known
 * conditions.
 */
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Concrete.Db;
using Server.Helmets.Query.Repository.Concrete.Helpers;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

// ReSharper disable SuggestBaseTypeForParameter

namespace Server.Helmets.Query.Repository.Concrete.Helpers;

public class SpecificSensorTimelineHelper : ISpecificSensorTimelineHelper
{
    private readonly ISpecificSensorsRepository _repository;

    public SpecificSensorTimelineHelper(
        ISpecificSensorsRepository repository
    )
    {
        _repository = repository;
    }

    public async Task<AnalogTimelinesResponse.Item<TCondition>[]> GetTimelineAsync<TEvent, TCondition>(
        IEventsRequest eventsRequest,
        GetConditionByEventPair<TEvent, TCondition> getConditionByEventPair)
        where TEvent : class, IInventorySpecificMetrics, IInventoryGeofences, IInventoryUnknownState, new()
        where TCondition : Enum
    {

        // Both queries are started before awaiting, so they run concurrently. The previous-event
        // lookup gets a probe TEvent carrying only the serial and the range start.
        var task1 = _repository.GetEventsAsync<TEvent>(eventsRequest);
        var task2 = _repository.GetPrevEventAsync<TEvent>(new TEvent
        {
            Serial = eventsRequest.Serial,
            EventTime = eventsRequest.From
        });

        await Task.WhenAll(task1, task2);


        // A null event list passes through as null, and FirstOrDefault leaves the previous event
        // null when nothing precedes the range.
        return GetTimeline(eventsRequest, task1.Result?.ToArray(), task2.Result?.FirstOrDefault(), getConditionByEventPair);
    }

    public AnalogTimelinesResponse.Item<TCondition>[] GetTimeline<TEvent, TCondition>(
        IEventsRequest eventsRequest,
        TEvent[]? events,
        TEvent? prevEvent,
        GetConditionByEventPair<TEvent, TCondition> getConditionByEventPair)
        where TEvent : class, IInventorySpecificMetrics, IInventoryGeofences, IInventoryUnknownState, new()
        where TCondition : Enum
    {
        // With no events in range, the whole range becomes one span whose condition comes from the
        // previous event alone, or from null when there is none. The geofence filter below is not
        // applied to this span.
        if (events == null || events.Length == 0)
        {
            return
            [
                new AnalogTimelinesResponse.Item<TCondition>
                {
                    Condition = getConditionByEventPair(prevEvent, null),
                    FromReceived = eventsRequest.From,
                    ToReceived = eventsRequest.To,
                    From = eventsRequest.From,
                    To = eventsRequest.To,
                }
            ];
        }

        var result = GetTimelineFull(eventsRequest, events, prevEvent, getConditionByEventPair);

        // Only a positive id filters. The leading gap span always carries an empty geofence list,
        // so it is always dropped under this filter.
        if (eventsRequest.GeofenceId > 0)
            result = result
                .Where(x => x.Geofences.Contains(eventsRequest.GeofenceId))
                .ToArray();
        return result;
    }

    private static AnalogTimelinesResponse.Item<TCondition>[] GetTimelineFull<TEvent, TCondition>(
        IEventsRequest eventsRequest,
        TEvent[]? events,
        TEvent? prevEvent,
        GetConditionByEventPair<TEvent, TCondition> getConditionByEventPair)
        where TEvent : class, IInventorySpecificMetrics, IInventoryGeofences, IInventoryUnknownState, new()
        where TCondition : Enum
    {
        var startIndex = 0;

        var result = new List<AnalogTimelinesResponse.Item<TCondition>>();
        // Geofences are copied onto spans only when filtering. Otherwise every span shares one
        // empty array.
        var isGeofenceFilter = eventsRequest.GeofenceId > 0;
        var nullGeofences = Array.Empty<int>();

        // A prior event seeds a zero-length span at From holding its condition. The loop then
        // stretches that span up to the first event.
        if (prevEvent != null)
        {
            result.Add(new AnalogTimelinesResponse.Item<TCondition>
            {
                Condition = getConditionByEventPair(prevEvent, null),
                Geofences = isGeofenceFilter ? prevEvent.LocationGeofences : nullGeofences,
                FromReceived = eventsRequest.From,
                ToReceived = eventsRequest.From,
                From = eventsRequest.From,
                To = eventsRequest.From,
            });
        }
        else if (events is { Length: > 0 })
        {
            var firstEvent = events[0];

            // Without a prior event, the time from From to a first event that is known and starts
            // later gets a gap span whose condition comes from the delegate called with (null,
            // null).
            if (!firstEvent.IsUnknown() && eventsRequest.From != firstEvent.EventTime)
            {
                result.Add(new AnalogTimelinesResponse.Item<TCondition>
                {
                    Condition = getConditionByEventPair(null, null),
                    Geofences = nullGeofences,
                    FromReceived = eventsRequest.From,
                    ToReceived = firstEvent.ReceivedTime,
                    From = eventsRequest.From,
                    To = firstEvent.EventTime,
                });
            }

            result.Add(new AnalogTimelinesResponse.Item<TCondition>
            {
                Condition = getConditionByEventPair(firstEvent, null),
                Geofences = isGeofenceFilter ? firstEvent.LocationGeofences : nullGeofences,
                FromReceived = firstEvent.ReceivedTime,
                ToReceived = firstEvent.ReceivedTime,
                From = firstEvent.EventTime,
                To = firstEvent.EventTime,
            });
            prevEvent = firstEvent;
            // The first event already has its own span and is now the previous event, so the loop
            // skips index 0.
            startIndex = 1;
        }

        if (events != null)
        {
            for (var i = startIndex; i < events.Length; i++)
            {
                var accEvent = events[i];
                var lastResult = result.Last();
                var newCondition = getConditionByEventPair(accEvent, null);

                // Each event first stretches the current last span up to itself, so a new span
                // always starts where the previous one ends. For example, a span with condition A
                // at 10:00 followed by an event at 10:05 with condition B stretches A to 10:05 and
                // opens B at 10:05–10:05.
                lastResult.To = accEvent.EventTime;
                lastResult.ToReceived = accEvent.ReceivedTime;

                // Because && binds tighter than ||, a geofence change only splits a span while
                // filtering, while a condition change always splits one.
                if (isGeofenceFilter && !CompareHelpers.EqualIntArray(accEvent.LocationGeofences, prevEvent.LocationGeofences)
                    || !Equals(lastResult.Condition, newCondition)
                )
                    result.Add(new AnalogTimelinesResponse.Item<TCondition>
                    {
                        Condition = newCondition,
                        Geofences = isGeofenceFilter ? accEvent.LocationGeofences : nullGeofences,
                        FromReceived = lastResult.ToReceived,
                        ToReceived = accEvent.ReceivedTime,
                        From = lastResult.To,
                        To = accEvent.EventTime,
                    });

                prevEvent = accEvent;
            }
        }

        var last = result.LastOrDefault();

        // Only To is stretched to the request end; ToReceived keeps the last event's received
        // time.
        if (last != null && last.To != eventsRequest.To)
        {
            last.To = eventsRequest.To;
        }

        return result.ToArray();
    }

    public IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline<TCondition>(
        IEnumerable<AnalogTimelinesResponse.Item<TCondition>>? timeline,
        TCondition unknownCondition,
        CompareConditions<TCondition> compareConditions,
        GetPublicEventType<TCondition> getPublicEventType,
        int? ppeType = null
    ) where TCondition : Enum
    {
        var result = new List<HelmetAnyTypeEventProperties>();

        // A null or empty timeline yields an empty list.
        if (timeline == null || !timeline.Any())
        {
            return result;
        }

        AnalogTimelinesResponse.Item<TCondition>? prevTimelinesItem = null;

        // Spans whose condition matches unknownCondition are skipped entirely, so a change is
        // judged against the last known span. The first known span only seeds the comparison. For
        // example, A, unknown, B yields one event, B at B.From, and A, A, B also yields just B.
        foreach (var item in timeline.Where(x => !compareConditions(x.Condition, unknownCondition)))
        {
            if (prevTimelinesItem == null || compareConditions(item.Condition, prevTimelinesItem.Condition))
            {
                prevTimelinesItem = item;
                continue;
            }

            result.Add(new HelmetAnyTypeEventProperties
            {
                Type = getPublicEventType(item.Condition),
                EventTime = item.From,
                ReceivedTime = item.FromReceived,
                PpeType = ppeType
            });

            prevTimelinesItem = item;
        }

        return result;
    }
}
