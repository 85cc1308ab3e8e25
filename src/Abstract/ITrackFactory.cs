using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract;

/// <summary>
/// Declares building a HelmetTracksGeoJSONResponse from InventoryPoint arrays. One overload takes
/// the points and a serial. The other takes an EventsRequest, a single previous point and the
/// points array.
/// </summary>
public interface ITrackFactory
{
    HelmetTracksGeoJSONResponse Create(InventoryPoint[] points, long serial);
    HelmetTracksGeoJSONResponse Create(EventsRequest eventsRequests, InventoryPoint previous, InventoryPoint[] points);
}
