	/*
	 * Reports a helmet's danger-zone records in two forms: a list of typed events over a time
	 * range, and a current condition. GetEventsAsync loads records from the state repository and
	 * passes them to GetEvents, which turns each record into an event of type DangerZone. The
	 * condition methods go through the shared helper with int.MaxValue as the alarm delay. Both
	 * paths build the payload with Map, so an event and a condition made from the same record
	 * carry the same fields.
	 */
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading.Tasks;
	using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
	using Server.Helmets.Query.Repository.Abstract.Helpers;
	using Server.Helmets.Query.Repository.Abstract.SensorEvents;
	using Server.Helmets.Query.Repository.Entities.Db.Inventory;
	using Server.Helmets.Query.Repository.Models;
	using Server.Helmets.Query.SDK.Enums;
	using Server.Helmets.Query.SDK.Models.Requests;
	using Server.Helmets.Query.SDK.Models.Responses;
	
	namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;
	
	public class DangerZoneService(
	    ISpecificSensorConditionHelper conditionHelper,
	    IStateRepository stateRepo)
	    : IDangerZoneService
	{
	    /// <inheritdoc />
	    public async Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests)
	    {
	        // The query covers only the request's single serial, between its From and To. The
	        // second argument, true, is passed to the repository unchanged.
	        var dangerZoneEvents = await stateRepo
	            .GetMetricsAsync<InventoryDangerZone>(new MetricsRequest
	            {
	                Serials = [eventsRequests.Serial],
	                From = eventsRequests.From,
	                To = eventsRequests.To
	            }, true);
	
	        // GetEvents builds its result from the records alone and does not use the request, so
	        // an empty record sequence gives an empty array.
	        return GetEvents(eventsRequests, dangerZoneEvents);
	    }
	    
	    /// <inheritdoc />
	    public HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryDangerZone> dangerZoneEvents) => dangerZoneEvents
	        .Select(dangerZone => new HelmetAnyTypeEventProperties
	        {
	            Type = PublicEventType.DangerZone,
	            EventTime = dangerZone.EventTime,
	            ReceivedTime = dangerZone.ReceivedTime,
	            DangerZone = Map(dangerZone)
	        })
	        .ToArray();
	
	    /// <inheritdoc />
	    public Task<HelmetConditionItemResponse<DangerZoneResponse>> GetConditionAsync(ConditionRequest request) =>
	        conditionHelper.GetAsync<DangerZoneResponse, InventoryDangerZone>(
	            request, 
	            int.MaxValue,
	            GetConditionByEvent);
	    
	    /// <inheritdoc />
	    public HelmetConditionItemResponse<DangerZoneResponse> GetCondition(ConditionRequest request, InventoryDangerZone sensor) =>
	        conditionHelper.Get<DangerZoneResponse, InventoryDangerZone>(
	            request, 
	            sensor, 
	            int.MaxValue,
	            GetConditionByEvent);
	
	    /// <summary>
	    /// The condition projection reuses the event mapping unchanged.
	    /// </summary>
	    private static DangerZoneResponse GetConditionByEvent(InventoryDangerZone sensor) => 
	        Map(sensor);
	
	    /// <summary>
	    /// A null record maps to null. Otherwise the action, geofence id and name, radar id and
	    /// comment are copied across.
	    /// </summary>
	    private static DangerZoneResponse Map(InventoryDangerZone sensor) => sensor switch
	    {
	        null => null,
	        _ => new DangerZoneResponse
	        {
	            Action = sensor.DangerZoneAction,
	            GeofenceId = sensor.DangerZoneGeofenceId,
	            GeofenceName = sensor.DangerZoneGeofenceName,
	            RadarId = sensor.LocationRadar,
	            Comment = sensor.Comment
	        }
	    };
	}
