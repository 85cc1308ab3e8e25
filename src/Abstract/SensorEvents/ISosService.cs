/*
 * Declares SOS data: event lists for an EventsRequest and an SosResponse condition for a
 * ConditionRequest.
 */
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface ISosService
{
    Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests);
    /// <summary>
    /// Maps InventorySos records supplied by the caller into event properties.
    /// </summary>
    HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventorySos> events);
    Task<HelmetConditionItemResponse<SosResponse>> GetConditionAsync(ConditionRequest conditionRequest);
    /// <summary>
    /// The condition overload reads a single given InventorySos record.
    /// </summary>
    HelmetConditionItemResponse<SosResponse> GetCondition(ConditionRequest request, InventorySos sensor);
}
