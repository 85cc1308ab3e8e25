/*
 * Turns stored worn-state readings into a current condition, into timelines of intervals and into
 * put-on and take-off events. The condition methods pass GetConditionByEvent, which looks at one
 * row, to the condition helper. The timeline methods pass GetConditionByEventPair, which looks at
 * neighbouring rows, to the timeline helper, and GetEventsFromTimeline then turns changes between
 * intervals into events. GetEvents uses neither helper and maps stored put-on and take-off rows
 * one for one. The async and sync forms of each pair share one mapping, so changing a private
 * mapper changes both.
 */
using Server.Helmets.Query.Repository.Abstract.ComplexEvents;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents;

/// <summary>
/// Maps stored worn-state readings to put-on/take-off conditions, timelines and public events;
/// shared condition and timeline logic is delegated to the injected helpers.
/// </summary>
public class PutOnOffService : IPutOnOffService
{
    /// <summary>
    /// Only its AlarmDelay is used, and only for the worn-state conditions; the put-on and take-off
    /// conditions pass int.MaxValue instead.
    /// </summary>
    private readonly PutOnOffSettings _settings;
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    private readonly ISpecificSensorTimelineHelper _timelineHelper;

    public PutOnOffService(PutOnOffSettings settings, ISpecificSensorConditionHelper conditionHelper, ISpecificSensorTimelineHelper timelineHelper)
    {
        _settings = settings;
        _conditionHelper = conditionHelper;
        _timelineHelper = timelineHelper;
    }

    public Task<HelmetConditionItemResponse<BoolCondition>> GetConditionAsync(ConditionRequest request)
    {
        return _conditionHelper.GetAsync<BoolCondition, InventoryOn>(request, _settings.AlarmDelay, GetConditionByEvent);
    }

    public HelmetConditionItemResponse<BoolCondition> GetCondition(ConditionRequest request, InventoryOn sensor)
    {
        return _conditionHelper.Get<BoolCondition, InventoryOn>(request, sensor, _settings.AlarmDelay, GetConditionByEvent);
    }

    public IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline(IEnumerable<AnalogTimelinesResponse.Item<BoolCondition>> timeline)
    {
        // Unknown and an equality test go to the helper along with the mapping. The mapping sends
        // every condition other than Free, Unknown included, to PutOn.
        return _timelineHelper.GetEventsFromTimeline(timeline, BoolCondition.Unknown, (c1, c2) => c1 == c2,
            item => item == BoolCondition.Free ? PublicEventType.TakeOff : PublicEventType.PutOn);
    }

    public Task<AnalogTimelinesResponse.Item<BoolCondition>[]> GetTimelineAsync(EventsRequest eventsRequest)
    {
        return _timelineHelper.GetTimelineAsync<InventoryOn, BoolCondition>(eventsRequest, GetConditionByEventPair);
    }

    public AnalogTimelinesResponse.Item<BoolCondition>[] GetTimeline(EventsRequest eventsRequest, InventoryOn[] events, InventoryOn prevEvent)
    {
        return _timelineHelper.GetTimeline<InventoryOn, BoolCondition>(eventsRequest, events, prevEvent, GetConditionByEventPair);
    }

    /// <summary>
    /// Unlike GetEventsFromTimeline, the events come straight from stored rows, keep their comments
    /// and follow the input order.
    /// </summary>
    public HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryPutEvents> events)
    {
        var result = new List<HelmetAnyTypeEventProperties>();
        // A null sequence gives an empty array rather than an exception.
        foreach (var item in events ?? [])
        {
            var response = new HelmetAnyTypeEventProperties
            {
                EventTime = item.EventTime,
                ReceivedTime = item.ReceivedTime
            };

            // Only put-on and take-off metrics become events.
            switch (item.Metrics)
            {
                case Metrics.PutOn:
                    response.Type = PublicEventType.PutOn;
                    response.PutOn = new PutOnResponse { Comment = item.Comment };
                    break;
                case Metrics.TakeOff:
                    response.Type = PublicEventType.TakeOff;
                    response.TakeOff = new TakeOffResponse { Comment = item.Comment };
                    break;
                default:
                    // The response built above is dropped here, so rows with any other metric
                    // leave no entry in the result.
                    continue;
            }

            result.Add(response);
        }
        return result.ToArray();
    }

    /// <summary>
    /// A null row gives a null response, here and in the take-off overload, rather than an object
    /// with an empty Comment.
    /// </summary>
    public HelmetConditionItemResponse<PutOnResponse> GetCondition(ConditionRequest request, InventoryPutOn sensor)
    {
        // int.MaxValue as the delay keeps these one-off events from being treated as outdated.
        return _conditionHelper.Get<PutOnResponse, InventoryPutOn>(request, sensor, int.MaxValue,
            x => x == null ? null : new PutOnResponse { Comment = x.Comment });
    }

    public HelmetConditionItemResponse<TakeOffResponse> GetCondition(ConditionRequest request, InventoryTakeOff sensor)
    {
        return _conditionHelper.Get<TakeOffResponse, InventoryTakeOff>(request, sensor, int.MaxValue,
            x => x == null ? null : new TakeOffResponse { Comment = x.Comment });
    }

    /// <summary>
    /// With no event the helmet counts as free (not worn), as ActiveService does for its state.
    /// </summary>
    private static BoolCondition GetConditionByEvent(InventoryOn sens)
    {
        // A null row gives Free through the null-conditional.
        return sens?.OnState ?? BoolCondition.Free;
    }

    private static BoolCondition GetConditionByEventPair(InventoryOn prev, InventoryOn cur)
    {
        // An event whose Serial is -1 sets the state by itself; otherwise the interval takes the
        // state of the event before it.
        if (cur is not null && cur.Serial == -1)
            return GetConditionByEvent(cur);
        // For example, a prev with OnState Free and a cur with Serial 7 give Free, taken from
        // prev. With no prev the interval is Free, whatever cur holds, unless cur's Serial is -1.
        return prev == null ? BoolCondition.Free : GetConditionByEvent(prev);
    }
}
