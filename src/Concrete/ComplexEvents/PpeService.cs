/*
 * The async methods let the sensor-int helpers load rows themselves. The synchronous overloads
 * take rows already loaded and decide each type through the specific-sensor condition helper or
 * the sensor-int timeline helper. Both condition paths turn a row into a status with
 * GetConditionByEvent, both timeline paths with GetConditionByEventPair, and GetEventsFromTimeline
 * turns finished periods into PpeOn or PpeOff events.
 */
using Server.Helmets.Query.Repository.Abstract.ComplexEvents;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents;

/// <summary>
/// Protective-equipment status per equipment type, from the sensor readings of each type
/// (SensorIntType is the type, SensorIntState the status).
/// </summary>
public class PpeService : IPpeService
{
    private readonly PpeSettings _settings;
    /// <summary>
    /// Serves only GetConditionAsync.
    /// </summary>
    private readonly ISensorIntConditionHelper _sensorIntConditionHelper;
    /// <summary>
    /// Serves both timeline methods.
    /// </summary>
    private readonly ISensorIntTimelineHelper _sensorIntTimelineHelper;
    /// <summary>
    /// Serves only the synchronous GetCondition.
    /// </summary>
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    /// <summary>
    /// Serves only GetEventsFromTimeline.
    /// </summary>
    private readonly ISpecificSensorTimelineHelper _timelineHelper;

    public PpeService(PpeSettings settings,
        ISensorIntConditionHelper sensorIntConditionHelper, ISensorIntTimelineHelper sensorIntTimelineHelper,
        ISpecificSensorConditionHelper conditionHelper, ISpecificSensorTimelineHelper timelineHelper)
    {
        _settings = settings;
        _sensorIntConditionHelper = sensorIntConditionHelper;
        _sensorIntTimelineHelper = sensorIntTimelineHelper;
        _conditionHelper = conditionHelper;
        _timelineHelper = timelineHelper;
    }

    public async Task<Dictionary<int, HelmetConditionItemResponse<PpeStatus>>> GetConditionAsync(IGenericConditionRequest request)
    {
        var res = await _sensorIntConditionHelper.GetAsync<PpeStatus, InventorySensorInt>(request, GetConditionByEvent);
        // After the helper fills the map, every AlarmNoDataDuration is overwritten: Unknown gets
        // the configured AlarmDelay and any known status gets int.MaxValue, so a known status
        // never reaches a no-data limit in practice.
        foreach (var item in res.Values)
            item.AlarmNoDataDuration = item.Condition == PpeStatus.Unknown ? _settings.AlarmDelay : int.MaxValue;
        return res;
    }

    /// <summary>
    /// Distinct drops repeated type codes, which ToDictionary would reject as duplicate keys. A
    /// type with no rows makes MaxBy return null, which GetConditionByEvent maps to Unknown.
    /// Example: TypesRange [2, 2, 5] with rows only of type 2 gives key 2 with its latest row's
    /// status and key 5 with Unknown.
    /// </summary>
    public Dictionary<int, HelmetConditionItemResponse<PpeStatus>> GetCondition(IGenericConditionRequest request, InventorySensorInt[] events)
    {
        // The latest reading of each requested type decides its condition.
        return request.TypesRange.Distinct().ToDictionary(type => type,
            type => _conditionHelper.Get<PpeStatus, InventorySensorInt>(request,
                events.Where(x => x.SensorIntType == type).MaxBy(x => x.EventTime), _settings.AlarmDelay, GetConditionByEvent));
    }

    public Task<Dictionary<int, AnalogTimelinesResponse.Item<PpeStatus>[]>> GetTimelinesAsync(IGenericEventsRequest eventsRequest)
    {
        return _sensorIntTimelineHelper.GetTimelineAsync<InventorySensorInt, PpeStatus>(eventsRequest, GetConditionByEventPair);
    }

    /// <summary>
    /// Same decision rule as the async form, but over events and prevEvents supplied by the caller
    /// instead of loaded by the helper.
    /// </summary>
    public Dictionary<int, AnalogTimelinesResponse.Item<PpeStatus>[]> GetTimelines(IGenericEventsRequest eventsRequest, InventorySensorInt[] events, InventorySensorInt[] prevEvents)
    {
        return _sensorIntTimelineHelper.GetTimeline(eventsRequest, events, prevEvents, GetConditionByEventPair);
    }

    public IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline(IEnumerable<AnalogTimelinesResponse.Item<PpeStatus>> periods, int ppeType)
    {
        // Unknown is passed to the helper as its special status and plain equality as the
        // comparer. The mapper turns On into PpeOn and any other status, Off included, into
        // PpeOff, and ppeType goes along to the helper.
        return _timelineHelper.GetEventsFromTimeline(periods, PpeStatus.Unknown, (c1, c2) => c1 == c2,
            item => item == PpeStatus.On ? PublicEventType.PpeOn : PublicEventType.PpeOff, ppeType);
    }

    /// <summary>
    /// A missing or unknown reading gives Unknown; otherwise the reported state is the status.
    /// </summary>
    private static PpeStatus GetConditionByEvent(InventorySensorInt evn)
    {
        // SensorIntState is cast without a range check, so 1 gives On, 2 gives Off, and a value
        // such as 7 passes through as an unnamed PpeStatus.
        return evn == null || evn.IsUnknown() ? PpeStatus.Unknown : (PpeStatus)evn.SensorIntState;
    }

    private static PpeStatus GetConditionByEventPair(InventorySensorInt prev, InventorySensorInt cur)
    {
        // When the current row exists and has Serial -1, its own state decides. Otherwise, a null
        // current row included, the previous row's state holds. Example: prev On and cur Off with
        // Serial 1001 gives On; the same cur with Serial -1 gives Off.
        if (cur is not null && cur.Serial == -1)
            return GetConditionByEvent(cur);
        return GetConditionByEvent(prev);
    }
}
