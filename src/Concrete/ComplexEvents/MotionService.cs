/*
 * Reports a helmet's motion state, both as a current condition and as a timeline, by passing
 * selectors over stored motion records to the injected condition and timeline helpers. The async
 * overloads take only the request, while the synchronous ones take records the caller already
 * holds. The configured AlarmDelay goes only to the condition calls.
 */
using System;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Abstract.ComplexEvents;

namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents;

public record MotionSettings
{
    /// <summary>
    /// Defaults to 6 * 60 = 360 and is the delay both GetCondition overloads hand to the condition
    /// helper.
    /// </summary>
    public int AlarmDelay { get; set; } = 6 * 60;
}

public class MotionService : IMotionService
{
    private readonly MotionSettings _settings;
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    private readonly ISpecificSensorTimelineHelper _timelineHelper;

    public MotionService(MotionSettings settings,
        ISpecificSensorConditionHelper conditionHelper,
        ISpecificSensorTimelineHelper timelineHelper)
    {
        _settings = settings;
        _conditionHelper = conditionHelper;
        _timelineHelper = timelineHelper;
    }

    public async Task<HelmetConditionItemResponse<MotionState>> GetConditionAsync(ConditionRequest request)
    {
        return await _conditionHelper.GetAsync<MotionState, InventoryMotion>(request, _settings.AlarmDelay, GetConditionByEvent);
    }

    public HelmetConditionItemResponse<MotionState> GetCondition(ConditionRequest request, InventoryMotion sensor)
    {
        return _conditionHelper.Get(request, sensor, _settings.AlarmDelay, GetConditionByEvent);
    }

    public async Task<AnalogTimelinesResponse.Item<MotionState>[]> GetTimelineAsync(EventsRequest eventsRequest)
    {
        return await _timelineHelper.GetTimelineAsync<InventoryMotion, MotionState>(eventsRequest, GetConditionByEventPair);
    }

    public AnalogTimelinesResponse.Item<MotionState>[] GetTimeline(EventsRequest eventsRequest,
        InventoryMotion[] events,
        InventoryMotion prevEvent)
    {
       return _timelineHelper.GetTimeline(eventsRequest, events, prevEvent, GetConditionByEventPair);
    }

    #region State Helpers

    private MotionState GetConditionByEvent(InventoryMotion sens)
    {
        // A missing record maps to Unknown.
        return sens?.MotionState ?? MotionState.Unknown;
    }

    /// <summary>
    /// A current record with Serial -1 supplies its own state. Otherwise the previous record does,
    /// and Unknown is returned when there is no previous record.
    /// </summary>
    private MotionState GetConditionByEventPair(InventoryMotion prev, InventoryMotion cur)
    {
        if (cur is { Serial: -1 })
            return GetConditionByEvent(cur);
        if (prev == null) return MotionState.Unknown;
        return GetConditionByEvent(prev);
    }
    #endregion
}
