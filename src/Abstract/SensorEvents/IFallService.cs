/*
 * Declares fall data: an event list for an EventsRequest and a FallResponse condition for a
 * ConditionRequest. Each async member takes only the request.
 */
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface IFallService
{
    Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests);
    /// <summary>
    /// Builds event properties from InventoryFall records the caller has already gathered.
    /// </summary>
    HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryFall> events);
    HelmetConditionItemResponse<FallResponse> GetCondition(ConditionRequest request, InventoryFall sensor);
    Task<HelmetConditionItemResponse<FallResponse>> GetConditionAsync(ConditionRequest conditionRequest);
}
