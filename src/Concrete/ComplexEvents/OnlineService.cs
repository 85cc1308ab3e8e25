/*
 * Turns helmet online/offline data into public events, condition snapshots and timelines.
 * GetEvents maps stored went-online and went-offline records directly. Timeline and condition
 * requests go to the shared condition and timeline helpers, and each call is given one of this
 * class's classifier callbacks. InventoryOnline records are classified as Connected, Disconnected
 * or NoChange, and the pair classifier decides which record of a consecutive pair is judged.
 */
using Server.Helmets.Query.Repository.Abstract.ComplexEvents;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents;
public class OnlineService : IOnlineService
{
    /// <summary>
    /// AlarmDelay from these settings is passed to the condition helper only for InventoryOnline
    /// lookups.
    /// </summary>
    private readonly OnlineSettings _settings;
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    private readonly ISpecificSensorTimelineHelper _timelineHelper;
    public OnlineService(OnlineSettings settings, ISpecificSensorConditionHelper conditionHelper, ISpecificSensorTimelineHelper timelineHelper)
    {
        _settings = settings;
        _conditionHelper = conditionHelper;
        _timelineHelper = timelineHelper;
    }
    /// <summary>
    /// Returns an empty array, not null, when events is null. Each output keeps the record's
    /// EventTime and ReceivedTime, and carries its Comment in Offline or Online depending on the
    /// metric.
    /// </summary>
    public HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryWentOnOff> events)
    {
        var result = new List<HelmetAnyTypeEventProperties>();
        if (events == null)
        {
            return result.ToArray();
        }
        foreach (var item in events)
        {
            var response = new HelmetAnyTypeEventProperties()
            {
                EventTime = item.EventTime,
                ReceivedTime = item.ReceivedTime
            };

            switch (item.Metrics)
            {
                case Metrics.WentOffline:
                    response.Type = PublicEventType.HelmetOffline;
                    response.Offline = new OfflineResponse
                    {
                        Comment = item.Comment,
                    };
                    break;
                case Metrics.WentOnline:
                    response.Type = PublicEventType.HelmetOnline;
                    response.Online = new OnlineResponse
                    {
                        Comment = item.Comment,
                    };
                    break;
                default:
                    // Any other Metrics value skips the record, so the output can be shorter than
                    // the input.
                    continue;
            }

            result.Add(response);


        }
        return result.ToArray();
    }


    /// <summary>
    /// The helper receives NoChange, plain equality as the comparison, and the mapping from
    /// condition to public event type.
    /// </summary>
    public IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline(IEnumerable<AnalogTimelinesResponse.Item<OnlineCondition>> timeline)
    {
        return _timelineHelper.GetEventsFromTimeline(timeline, OnlineCondition.NoChange, CompareConditions, GetPublicEventType);
    }

    /// <summary>
    /// Only Connected maps to HelmetOnline; every other value, NoChange included, maps to
    /// HelmetOffline.
    /// </summary>
    private PublicEventType GetPublicEventType(OnlineCondition item)
    {
        return item switch
        {
            OnlineCondition.Connected => PublicEventType.HelmetOnline,
            _ => PublicEventType.HelmetOffline,
        };
    }

    private bool CompareConditions(OnlineCondition condition1, OnlineCondition condition2)
    {
        return condition1 == condition2;
    }
    /// <summary>
    /// Both timeline variants classify each step with GetConditionByEventPair; the synchronous one
    /// works on the events and previous event the caller supplies.
    /// </summary>
    public Task<AnalogTimelinesResponse.Item<OnlineCondition>[]> GetTimelineAsync(EventsRequest eventsRequest)
    {


        return _timelineHelper.GetTimelineAsync<InventoryOnline, OnlineCondition>(eventsRequest, GetConditionByEventPair);
    }
    public AnalogTimelinesResponse.Item<OnlineCondition>[] GetTimeline(EventsRequest eventsRequest, InventoryOnline[] events, InventoryOnline prevEvent)
    {
        return _timelineHelper.GetTimeline(eventsRequest, events, prevEvent, GetConditionByEventPair);
    }
    /// <summary>
    /// Disconnected and NoChange pass through unchanged. A Connected result becomes NoChange when
    /// the helper reports no NoDataDuration: Connected with NoDataDuration null becomes NoChange,
    /// while Connected with a value stays Connected.
    /// </summary>
    public async Task<HelmetConditionItemResponse<OnlineCondition>> GetConditionAsync(ConditionRequest request)
    {
        var result = await _conditionHelper.GetAsync<OnlineCondition, InventoryOnline>(request, _settings.AlarmDelay, GetConditionByEvent);

        if (result.Condition == OnlineCondition.NoChange || result.Condition == OnlineCondition.Disconnected)
        {
            return result;
        }

        if (!result.NoDataDuration.HasValue)
        {
            result.Condition = OnlineCondition.NoChange;
            return result;
        }

        return result;



    }
    /// <summary>
    /// Applies the same post-processing as GetConditionAsync to a sensor record the caller already
    /// holds.
    /// </summary>
    public HelmetConditionItemResponse<OnlineCondition> GetCondition(ConditionRequest request, InventoryOnline sensor)
    {
        var result = _conditionHelper.Get<OnlineCondition, InventoryOnline>(request, sensor, _settings.AlarmDelay, GetConditionByEvent);

        if (result.Condition == OnlineCondition.NoChange || result.Condition == OnlineCondition.Disconnected)
        {
            return result;
        }

        if (!result.NoDataDuration.HasValue)
        {
            result.Condition = OnlineCondition.NoChange;
            return result;
        }

        return result;



    }

    /// <summary>
    /// Null gives NoChange; Disconnected and OutOfRange both count as Disconnected, and any other
    /// state counts as Connected.
    /// </summary>
    private OnlineCondition GetConditionByEvent(InventoryOnline sens)
    {
        if (sens == null)
        {
            return OnlineCondition.NoChange;
        }

        if (sens.OnlineState == OnlineStatus.Disconnected || sens.OnlineState == OnlineStatus.OutOfRange)
        {
            return OnlineCondition.Disconnected;
        }

        return OnlineCondition.Connected;


    }
    /// <summary>
    /// A current record with Serial -1 is classified by itself; otherwise the previous record
    /// decides, and a missing previous record gives NoChange. For example, prev Connected and cur
    /// with Serial 5 give Connected from prev.
    /// </summary>
    private OnlineCondition GetConditionByEventPair(InventoryOnline prev, InventoryOnline cur)
    {
        if (cur != null && cur.Serial == -1)
        {
            return GetConditionByEvent(cur);
        }
        if (prev == null)
        {
            return OnlineCondition.NoChange;
        }
        return GetConditionByEvent(prev);

    }
    /// <summary>
    /// int.MaxValue is passed as the delay here instead of the configured AlarmDelay; the condition
    /// carries the record's comment.
    /// </summary>
    public HelmetConditionItemResponse<OnlineResponse> GetCondition(ConditionRequest request, InventoryWentOnline sensor)
    {
        return _conditionHelper.Get<OnlineResponse, InventoryWentOnline>(request, sensor, int.MaxValue, GetConditionByEvent);
    }
    /// <summary>
    /// A null record yields a null response rather than an empty one.
    /// </summary>
    private static OnlineResponse GetConditionByEvent(InventoryWentOnline sensor)
    {
        if (sensor != null)
        {
            return new OnlineResponse
            {
                Comment = sensor.Comment
            };
        }
        return null;
    }
    /// <summary>
    /// Mirrors the went-online overload for went-offline records.
    /// </summary>
    public HelmetConditionItemResponse<OfflineResponse> GetCondition(ConditionRequest request, InventoryWentOffline sensor)
    {
        return _conditionHelper.Get<OfflineResponse, InventoryWentOffline>(request, sensor, int.MaxValue, GetConditionByEvent);
    }
    private static OfflineResponse GetConditionByEvent(InventoryWentOffline sensor)
    {
        if (sensor != null)
        {
            return new OfflineResponse
            {
                Comment = sensor.Comment
            };
        }
        return null;
    }
}
