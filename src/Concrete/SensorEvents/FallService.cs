	/*
	 * Reports a helmet's fall records in two forms: as typed events over a time range and as a
	 * current condition. GetEventsAsync loads the records from the state repository for one serial
	 * and passes them to GetEvents, which turns each one into an event of type Fall. The condition
	 * methods go through the shared helper with int.MaxValue as the alarm delay. Both paths use
	 * Map for the payload.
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
	
	public class FallService(
	    ISpecificSensorConditionHelper conditionHelper,
	    IStateRepository stateRepo)
	    : IFallService
	{
	    /// <inheritdoc />
	    public async Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests)
	    {
	        // The metrics request holds only the request's serial and its From and To bounds. The
	        // second argument, true, is passed to the repository unchanged.
	        var fallEvents = await stateRepo
	            .GetMetricsAsync<InventoryFall>(new MetricsRequest
	            {
	                Serials = [eventsRequests.Serial],
	                From = eventsRequests.From,
	                To = eventsRequests.To
	            }, true);
	
	        // The request is passed on, but GetEvents builds its result from the records alone, so
	        // no records means an empty array.
	        return GetEvents(eventsRequests, fallEvents);
	    }
	    
	    /// <inheritdoc />
	    public HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryFall> events) => events
	        .Select(fall => new HelmetAnyTypeEventProperties
	        {
	            Type = PublicEventType.Fall,
	            EventTime = fall.EventTime,
	            ReceivedTime = fall.ReceivedTime,
	            Fall = Map(fall)
	        })
	        .ToArray();
	
	    /// <inheritdoc />
	    public Task<HelmetConditionItemResponse<FallResponse>> GetConditionAsync(ConditionRequest request) =>
	        conditionHelper.GetAsync<FallResponse, InventoryFall>(
	            request, 
	            int.MaxValue,
	            GetConditionByEvent);
	    
	    /// <inheritdoc />
	    public HelmetConditionItemResponse<FallResponse> GetCondition(ConditionRequest request, InventoryFall sensor) =>
	        conditionHelper.Get<FallResponse, InventoryFall>(
	            request, 
	            sensor, 
	            int.MaxValue,
	            GetConditionByEvent);
	
	    /// <summary>
	    /// The condition projection is the event mapping itself, so a condition carries the same
	    /// duration and comment as the matching event.
	    /// </summary>
	    private static FallResponse GetConditionByEvent(InventoryFall sensor) => 
	        Map(sensor);
	
	    /// <summary>
	    /// A null record maps to null. Otherwise FallDuration is cast to int for Duration, and the
	    /// comment is copied across.
	    /// </summary>
	    private static FallResponse Map(InventoryFall sensor) => sensor switch
	    {
	        null => null,
	        _ => new FallResponse
	        {
	            Duration = (int)sensor.FallDuration,
	            Comment = sensor.Comment
	        }
	    };
	}
