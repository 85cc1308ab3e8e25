/*
 * Declares restart data drawn from InventorySystem records: event lists for an EventsRequest and a
 * RestartResponse condition for a ConditionRequest.
 */
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface IRestartService
{
    Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests);
    /// <summary>
    /// Builds event properties from InventorySystem records the caller already has.
    /// </summary>
    HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventorySystem> events);
    Task<HelmetConditionItemResponse<RestartResponse>> GetConditionAsync(ConditionRequest conditionRequest);
    HelmetConditionItemResponse<RestartResponse> GetCondition(ConditionRequest request, InventorySystem sensor);
}
