/*
 * Declares how MotionState is derived from InventoryMotion records, as one current condition or as
 * a timeline for an EventsRequest. The async forms take only the request, while the others also
 * take records and, for the timeline, a separate previous record.
 */
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.ComplexEvents
{
    public interface IMotionService
    {
        Task<HelmetConditionItemResponse<MotionState>> GetConditionAsync(ConditionRequest request);
        HelmetConditionItemResponse<MotionState> GetCondition(ConditionRequest request, InventoryMotion sensor);
        Task<AnalogTimelinesResponse.Item<MotionState>[]> GetTimelineAsync(EventsRequest eventsRequest);
        AnalogTimelinesResponse.Item<MotionState>[] GetTimeline(EventsRequest eventsRequest, InventoryMotion[] events, InventoryMotion prevEvent);
    }
}
