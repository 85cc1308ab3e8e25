/*
 * Classifies helmet tilt-angle readings as Positive, Neutral or Negative using configurable
 * inclusive angle ranges. Condition snapshots and timelines are served through the shared
 * condition and timeline helpers, and each call receives a classifier callback from this class.
 * The pair classifier chooses whether the current or the previous reading is classified.
 */
using Server.Helmets.Query.Repository.Abstract.ComplexEvents;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents;

public record OrientationSettings
{
    /// <summary>
    /// The default 360 is handed to the condition helper as its delay.
    /// </summary>
    public int AlarmDelay { get; set; } = 360;
    /// <summary>
    /// Ranges are checked in array order and the first match wins, with both bounds inclusive. With
    /// the defaults, 30 is Positive, 31 is Neutral and 151 is Negative; a tilt in no range, such as
    /// 200, gives NoChange.
    /// </summary>
    public Orientation[] Orientations { get; set; } = new Orientation[]
    {
        new() { State = OrientationCondition.Positive, Min = 0, Max = 30 },
        new() { State = OrientationCondition.Neutral, Min = 31, Max = 150 },
        new() { State = OrientationCondition.Negative, Min = 151, Max = 180 }
    };
}
public record Orientation
{
    public OrientationCondition State { get; set; }
    public int Min { get; set; }
    public int Max { get; set; }

}
public class OrientationService : IOrientationService
{
    private readonly OrientationSettings _settings;
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    private readonly ISpecificSensorTimelineHelper _timelineHelper;
    public OrientationService(OrientationSettings settings, ISpecificSensorConditionHelper conditionHelper, ISpecificSensorTimelineHelper timelineHelper)
    {
        _settings = settings;
        _conditionHelper = conditionHelper;
        _timelineHelper = timelineHelper;
    }

    public async Task<HelmetConditionItemResponse<OrientationCondition>> GetConditionAsync(ConditionRequest request)
    {
        return await _conditionHelper.GetAsync< OrientationCondition, InventoryAngle>(request, _settings.AlarmDelay, GetConditionByEvent);
    }
    public async Task<AnalogTimelinesResponse.Item<OrientationCondition>[]> GetTimelineAsync(EventsRequest eventsRequest)
    {
        return await _timelineHelper.GetTimelineAsync<InventoryAngle, OrientationCondition>(eventsRequest, GetConditionByEventPair);
    }
    public AnalogTimelinesResponse.Item<OrientationCondition>[] GetTimeline(EventsRequest eventsRequest, InventoryAngle[] events, InventoryAngle prevEvent)
    {
        return _timelineHelper.GetTimeline(eventsRequest, events, prevEvent, GetConditionByEventPair);
    }
    /// <summary>
    /// Null or IsUnknown readings give NoChange before any range is tested.
    /// </summary>
    private OrientationCondition GetConditionByEvent(InventoryAngle sensor)
    {
        if (sensor == null || sensor.IsUnknown())
        {
            return OrientationCondition.NoChange;
        }
        return _settings.Orientations.FirstOrDefault(x=>x.Min<= sensor.AngleTilt && x.Max >= sensor.AngleTilt)?.State ?? OrientationCondition.NoChange;

    }
    /// <summary>
    /// A current reading with Serial -1 is classified directly; otherwise the previous reading
    /// decides, and no previous reading means NoChange.
    /// </summary>
    private OrientationCondition GetConditionByEventPair(InventoryAngle prev, InventoryAngle cur)
    {
        if (cur != null && cur.Serial == -1)
        {
            return GetConditionByEvent(cur);
        }
        if (prev == null)
        {
            return OrientationCondition.NoChange;
        }
        return GetConditionByEvent(prev);

    }
}
