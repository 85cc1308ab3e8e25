/*
 * Declares OrientationCondition queries over InventoryAngle records. The current condition has
 * only an async form. The timeline has both an async form and one that takes the events plus a
 * single previous record.
 */
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Entities.Db;

namespace Server.Helmets.Query.Repository.Abstract.ComplexEvents
{
    public interface IOrientationService
    {
        Task<HelmetConditionItemResponse<OrientationCondition>> GetConditionAsync(ConditionRequest request);
        Task<AnalogTimelinesResponse.Item<OrientationCondition>[]> GetTimelineAsync(EventsRequest eventsRequest);
        AnalogTimelinesResponse.Item<OrientationCondition>[] GetTimeline(EventsRequest eventsRequest, InventoryAngle[] events, InventoryAngle prevEvent);
    }
}
