/*
 * Turns a helmet's out-of-range records into public events and into a current-condition response.
 * Event queries read the records for one serial and time window from the state repository and map
 * each one. Condition queries go through the shared condition helper with Map as the converter.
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

public class OutOfRangeService : IOutOfRangeService
{
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    private readonly IStateRepository _stateRepo;

    public OutOfRangeService(ISpecificSensorConditionHelper conditionHelper, IStateRepository stateRepo)
    {
        _conditionHelper = conditionHelper;
        _stateRepo = stateRepo;
    }

    public async Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests)
    {
        // A single-serial metrics request built from the event window.
        var outOfRanges = await _stateRepo.GetMetricsAsync<InventoryOutOfRange>(new MetricsRequest
        {
            Serials = new[] { eventsRequests.Serial },
            From = eventsRequests.From,
            To = eventsRequests.To
        }, true);

        return GetEvents(eventsRequests, outOfRanges);
    }
    
    public HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryOutOfRange> events)
    {
        // Produces one event per record, in source order, each tagged OutOfRange and carrying both
        // its event and received times.
        return events.Select(outOfRange => new HelmetAnyTypeEventProperties
        {
            Type = PublicEventType.OutOfRange,
            EventTime = outOfRange.EventTime,
            ReceivedTime = outOfRange.ReceivedTime,
            OutOfRange = Map(outOfRange)
        }).ToArray();
    }

    public Task<HelmetConditionItemResponse<OutOfRangeResponse>> GetConditionAsync(ConditionRequest request)
    {
        // The largest int is passed where GnssService passes its configured AlarmDelay.
        return _conditionHelper.GetAsync<OutOfRangeResponse, InventoryOutOfRange>(request, int.MaxValue, GetConditionByEvent);
    }
        
    public HelmetConditionItemResponse<OutOfRangeResponse> GetCondition(ConditionRequest request, InventoryOutOfRange sensor)
    {
        // Same conversion, applied to a record the caller has already loaded.
        return _conditionHelper.Get<OutOfRangeResponse, InventoryOutOfRange>(request, sensor, int.MaxValue, GetConditionByEvent);
    }
    
    private static OutOfRangeResponse GetConditionByEvent(InventoryOutOfRange? sensor)
    {
        return Map(sensor);
    }

    /// <summary>
    /// A null record maps to null. Otherwise PermissibleValueSource becomes Source, and
    /// OutOfRangeValue, OutOfRangeMinValue and OutOfRangeMaxValue become Value, MinValue and
    /// MaxValue.
    /// </summary>
    private static OutOfRangeResponse? Map(InventoryOutOfRange? sensor)
    {
        if (sensor == null)
            return null;
            
        return new OutOfRangeResponse
        {
            PermissibleValueId = sensor.PermissibleValueId,
            PermissibleValueName = sensor.PermissibleValueName,
            Source = sensor.PermissibleValueSource,
            Value = sensor.OutOfRangeValue,
            MinValue = sensor.OutOfRangeMinValue,
            MaxValue = sensor.OutOfRangeMaxValue,
            Comment = sensor.Comment
        };
    }
}
