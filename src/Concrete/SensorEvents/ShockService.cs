/*
 * Turns stored shock readings for a helmet into API responses, either as a list of events or as a
 * current condition. GetEventsAsync loads shock metrics for one serial between the request's From
 * and To from the state repository and passes them to GetEvents, which wraps each reading as a
 * HelmetShock event. The condition methods hand the request or reading to the shared condition
 * helper, with GetConditionByEvent turning the selected reading into a ShockResponse through Map.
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

/// <inheritdoc cref="IShockService" />
public class ShockService : IShockService{
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    private readonly IStateRepository _stateRepo;

    /// <inheritdoc />
    public ShockService(
        ISpecificSensorConditionHelper conditionHelper,
        IStateRepository stateRepo){
        _conditionHelper = conditionHelper;
        _stateRepo = stateRepo;
    }

    /// <inheritdoc />
    public async Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests){
        // Builds a single-serial request so that only readings from the requested helmet inside
        // From..To come back; the trailing true flag is forwarded to the repository as given.
        var events = await _stateRepo.GetMetricsAsync<InventoryShock>(new MetricsRequest{
            Serials = new[]{ eventsRequests.Serial },
            From = eventsRequests.From,
            To = eventsRequests.To
        }, true);

        return GetEvents(eventsRequests, events);
    }

    /// <inheritdoc />
    public HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryShock> events){
        // Produces exactly one event per reading, in input order, and an empty sequence gives an
        // empty array; the Shock payload comes from Map, so it matches the condition response
        // field for field.
        return events
            .Select(shock => {
                var shockResponse = new HelmetAnyTypeEventProperties{
                    Type = PublicEventType.HelmetShock,
                    EventTime = shock.EventTime,
                    ReceivedTime = shock.ReceivedTime,
                    Shock = Map(shock)
                };
                return shockResponse;
            })
            .ToArray();
    }

    /// <inheritdoc />
    public Task<HelmetConditionItemResponse<ShockResponse>> GetConditionAsync(ConditionRequest request){
        // int.MaxValue goes into the same helper argument where TemperatureService passes its
        // configured alarm delay.
        return _conditionHelper.GetAsync<ShockResponse, InventoryShock>(request, int.MaxValue, GetConditionByEvent);
    }

    /// <inheritdoc />
    public HelmetConditionItemResponse<ShockResponse> GetCondition(ConditionRequest request,
        InventoryShock sensor){
        return _conditionHelper.Get(request, sensor, int.MaxValue, GetConditionByEvent);
    }

    private static ShockResponse? GetConditionByEvent(InventoryShock sensor){
        return Map(sensor);
    }

    /// <summary>
    /// A null reading gives a null payload. Otherwise the entity's single stored threshold becomes
    /// a one-element Thresholds array, so ShockThresholdNum is copied both to the top-level N and
    /// to that element's N, and every numeric field passes through an (int) cast.
    /// </summary>
    private static ShockResponse? Map(InventoryShock? sensor){
        return sensor == null
            ? null
            : new ShockResponse{
                N = (int)sensor.ShockThresholdNum,
                Duration = (int)sensor.ShockDuration,
                MaxAxel = (int)sensor.ShockMaxAxel,
                Thresholds = new[]{
                    new ShockThresholdResponse{
                        N = (int)sensor.ShockThresholdNum,
                        Axel = (int)sensor.ShockThresholdLevel,
                        Duration = (int)sensor.ShockThresholdDuration
                    }
                },
                Comment = sensor.Comment
            };
    }
}
