/*
 * Produces per-type timelines of integer sensor events, handing the per-type building to the
 * injected timeline helper. The async path queries the repository for the window's events and, for
 * each type, the last event before the window start. The synchronous path takes both sets already
 * loaded and splits them by type.
 */
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.Helpers;

public class SensorIntTimelineHelper: ISensorIntTimelineHelper
{
    private readonly ISensorIntRepository _repo;
    private readonly ISpecificSensorTimelineHelper _timeline;

    public SensorIntTimelineHelper(
        ISensorIntRepository repo, 
        ISpecificSensorTimelineHelper timeline)
    {
        _repo = repo;
        _timeline = timeline;
    }
    
    
    public async Task<Dictionary<int, AnalogTimelinesResponse.Item<TCondition>[]>> GetTimelineAsync<TEvent, TCondition>(
        IGenericEventsRequest request, 
        GetConditionByEventPair<TEvent, TCondition> getConditionByEvent)
        where TEvent : class, IInventorySpecific, IInventorySensorInt, new()
        where TCondition : Enum
    {
        var timelines = new Dictionary<int, AnalogTimelinesResponse.Item<TCondition>[]>();
        // Unlike the synchronous overload, an empty type list also returns early here.
        if (request == null || request.TypesRange == null || request.TypesRange.Length==0)
            return timelines;

        var eventsDict = await _repo.GetEventsAsync<TEvent>(request);
        foreach (var type in request.TypesRange)
        {
            // This entity serves only as a query key: serial, type and window start locate the
            // event preceding the window.
            var prevRequest = new TEvent
            {
                Serial = request.Serial,
                EventTime = request.From, 
                SensorIntType = type
            };
            // One awaited query per type, run in sequence.
            var prevPair = await _repo.GetPrevEventAsync(prevRequest);
            // The events dictionary must hold an entry for each requested type; a missing key
            // makes the indexer throw.
            timelines[type] = _timeline.GetTimeline(request, eventsDict[type].ToArray(), prevPair, getConditionByEvent);
        }

        return timelines;
    }

    public Dictionary<int, AnalogTimelinesResponse.Item<TCondition>[]> GetTimeline<TEvent, TCondition>(
        IGenericEventsRequest request, TEvent[] events, TEvent[] prevEvents, 
        GetConditionByEventPair<TEvent, TCondition> getConditionByEvent)
        where TEvent : class, IInventorySpecific, IInventorySensorInt, new()
        where TCondition : Enum
    {
        var timelines = new Dictionary<int, AnalogTimelinesResponse.Item<TCondition>[]>();

        if (events == null || request == null || request.TypesRange == null)
            return timelines;
        
        foreach (var type in request.TypesRange)
        {
            // Events are filtered and sorted by time per type before the timeline helper gets
            // them.
            var typeEvents = events.Where(x=>x.SensorIntType==type).OrderBy(x=>x.EventTime).ToArray();
            // The first matching earlier event is used; null entries in prevEvents are skipped by
            // the null-conditional check.
            var prev = prevEvents.Where(x=>x?.SensorIntType==type).FirstOrDefault();
            
            timelines[type] = _timeline.GetTimeline(request, typeEvents, prev, getConditionByEvent);
        }

        return timelines;
    }
}
