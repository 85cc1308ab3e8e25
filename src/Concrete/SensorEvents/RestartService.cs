/*
 * Turns a helmet's system records into restart events and a current restart condition. Event
 * queries load the records for one serial and time window from the state repository and map each
 * one. Condition queries pass Map through the shared condition helper.
 */
using Server.Helmets.Query.Repository.Abstract;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Abstract.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;

public class RestartService : IRestartService
{
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    private readonly IStateRepository _stateRepo;

    public RestartService(ISpecificSensorConditionHelper conditionHelper, IStateRepository stateRepo)
    {
        _conditionHelper = conditionHelper;
        _stateRepo = stateRepo;
    }

    public async Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests)
    {
        // Every system record in the window is loaded, and each one is reported as a restart.
        var restarts = await _stateRepo.GetMetricsAsync<InventorySystem>(new MetricsRequest
        {
            Serials = new[] { eventsRequests.Serial },
            From = eventsRequests.From,
            To = eventsRequests.To
        }, true);

        return GetEvents(eventsRequests, restarts);
    }

    public HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventorySystem> events)
    {
        // Each record becomes a HelmetRestarted event carrying its event time, received time and
        // mapped cause.
        return events.Select(restart => new HelmetAnyTypeEventProperties
        {
            Type = PublicEventType.HelmetRestarted,
            EventTime = restart.EventTime,
            ReceivedTime = restart.ReceivedTime,
            Restart = Map(restart)
        }).ToArray();
    }

    public Task<HelmetConditionItemResponse<RestartResponse>> GetConditionAsync(ConditionRequest request)
    {
        // As in OutOfRangeService, the largest int is passed as the delay instead of a configured
        // AlarmDelay.
        return _conditionHelper.GetAsync<RestartResponse, InventorySystem>(request, int.MaxValue, GetConditionByEvent);
    }
        
    public HelmetConditionItemResponse<RestartResponse> GetCondition(ConditionRequest request, InventorySystem sensor)
    {
        // Variant for a record the caller already holds.
        return _conditionHelper.Get<RestartResponse, InventorySystem>(request, sensor, int.MaxValue, GetConditionByEvent);
    }

    private static RestartResponse GetConditionByEvent(InventorySystem sensor)
    {
        return Map(sensor);
    }

    /// <summary>
    /// A null record maps to null; otherwise only SystemResetCause is carried over, as Cause.
    /// </summary>
    private static RestartResponse? Map(InventorySystem sensor)
    {
        if (sensor == null)
            return null;
            
        return new RestartResponse
        {
            Cause = sensor.SystemResetCause
        };
    }
}
