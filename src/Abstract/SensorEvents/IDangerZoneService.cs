/*
 * Declares danger-zone data in two shapes: HelmetAnyTypeEventProperties arrays for an
 * EventsRequest, and a single DangerZoneResponse condition for a ConditionRequest.
 */
using System.Collections.Generic;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface IDangerZoneService
{
    Task<HelmetAnyTypeEventProperties[]> GetEventsAsync(EventsRequest eventsRequests);
    /// <summary>
    /// Maps a sequence of InventoryDangerZone records, supplied by the caller, into event
    /// properties.
    /// </summary>
    HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryDangerZone> dangerZoneEvents);
    Task<HelmetConditionItemResponse<DangerZoneResponse>> GetConditionAsync(ConditionRequest conditionRequest);
    HelmetConditionItemResponse<DangerZoneResponse> GetCondition(ConditionRequest request, InventoryDangerZone sensor);
}
