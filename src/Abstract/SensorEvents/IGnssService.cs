/*
 * Declares satellite positioning data: a current GpsSensorResponse condition, and GeoJSON tracks
 * for an EventsRequest.
 */
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface IGnssService
{
    Task<HelmetConditionItemResponse<GpsSensorResponse>> GetConditionAsync(ConditionRequest request);
    /// <summary>
    /// The condition combines a location point with satellite info that is passed in separately.
    /// </summary>
    HelmetConditionItemResponse<GpsSensorResponse> GetCondition(ConditionRequest request,
        InventoryPoint point, InventorySatInfo sats);
    Task<HelmetTracksGeoJSONResponse> GetTracksAsync(EventsRequest eventsRequests);
    HelmetTracksGeoJSONResponse GetTracks(EventsRequest eventsRequests, IEnumerable<InventoryPoint> points);
    /// <summary>
    /// This overload also receives a previous point, ahead of the points sequence.
    /// </summary>
    HelmetTracksGeoJSONResponse GetTracks(EventsRequest eventsRequests, InventoryPoint previous, IEnumerable<InventoryPoint> points);
}
