/*
 * Turns stored SOS readings for a helmet into API responses, either as a list of events or as a
 * current condition, following the same flow as ShockService. GetEventsAsync fetches SOS metrics
 * for one serial over the request's From..To window and passes them to GetEvents, which wraps each
 * reading as a HelmetSos event. Condition lookups go through the shared condition helper, with
 * GetConditionByEvent mapping the selected reading through Map.
 */
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Abstract.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;

/// <inheritdoc cref="ISosService" />
public class SosService : ISosService{
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    private readonly IStateRepository _stateRepo;

    /// <inheritdoc />
    public SosService(
        ISpecificSensorConditionHelper conditionHelper,
        IStateRepository stateRepo){
        _conditionHelper = conditionHelper;

        _stateRepo = stateRepo;
    }

    /// <inheritdoc />
    public async Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests){
        // Only the request's serial is queried, and the true flag is forwarded to the repository
        // just as in the shock service.
        var events = await _stateRepo.GetMetricsAsync<InventorySos>(new MetricsRequest{
            Serials = new[]{ eventsRequests.Serial },
            From = eventsRequests.From,
            To = eventsRequests.To
        }, true);

        return GetEvents(eventsRequests, events);
    }

    /// <inheritdoc />
    public HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventorySos> events){
        // Yields one event per reading in the order given, and an empty array for no readings; the
        // only SOS-specific data carried is the Comment set by Map.
        return events
            .Select(sos => {
                var sosResponse = new HelmetAnyTypeEventProperties{
                    Type = PublicEventType.HelmetSos,
                    EventTime = sos.EventTime,
                    ReceivedTime = sos.ReceivedTime,
                    Sos = Map(sos)
                };
                return sosResponse;
            })
            .ToArray();
    }

    /// <inheritdoc />
    public Task<HelmetConditionItemResponse<SosResponse>> GetConditionAsync(ConditionRequest request){
        // int.MaxValue fills the helper's alarm delay argument, in contrast to the configured
        // delay used by the temperature service.
        return _conditionHelper.GetAsync<SosResponse, InventorySos>(request, int.MaxValue, GetConditionByEvent);
    }

    /// <inheritdoc />
    public HelmetConditionItemResponse<SosResponse> GetCondition(ConditionRequest request, InventorySos sensor){
        return _conditionHelper.Get(request, sensor, int.MaxValue, GetConditionByEvent);
    }

    private static SosResponse? GetConditionByEvent(InventorySos sensor){
        return Map(sensor);
    }

    /// <summary>
    /// A null reading gives a null Sos payload; otherwise Comment is the only field copied.
    /// </summary>
    private static SosResponse? Map(InventorySos? sensor){
        return sensor != null
            ? new SosResponse{
                Comment = sensor.Comment
            }
            : null;
    }
}
