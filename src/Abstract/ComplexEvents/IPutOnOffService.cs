/*
 * Declares put-on and take-off queries: the current BoolCondition from InventoryOn records,
 * per-event PutOn and TakeOff conditions, and a BoolCondition timeline. Events can be built from
 * stored InventoryPutEvents or from timeline items. GetEventsFromTimeline accepts the item type
 * that GetTimeline returns.
 */
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.ComplexEvents
{
    public interface IPutOnOffService
    {
        Task<HelmetConditionItemResponse<BoolCondition>> GetConditionAsync(ConditionRequest request);
        HelmetConditionItemResponse<BoolCondition> GetCondition(ConditionRequest request, InventoryOn sensor);
        IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline(IEnumerable<AnalogTimelinesResponse.Item<BoolCondition>> onPeriods);
        Task<AnalogTimelinesResponse.Item<BoolCondition>[]> GetTimelineAsync(EventsRequest eventsRequest);
        /// <summary>
        /// Besides the events array, this takes a single prevEvent record of the same InventoryOn
        /// type.
        /// </summary>
        AnalogTimelinesResponse.Item<BoolCondition>[] GetTimeline(EventsRequest eventsRequest, InventoryOn[] events, InventoryOn prevEvent);
        HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryPutEvents> events);
        /// <summary>
        /// This and the next overload are selected by sensor type, InventoryPutOn or
        /// InventoryTakeOff, and each has its own response type.
        /// </summary>
        HelmetConditionItemResponse<PutOnResponse> GetCondition(ConditionRequest request, InventoryPutOn sensor);
        HelmetConditionItemResponse<TakeOffResponse> GetCondition(ConditionRequest request, InventoryTakeOff sensor);
    }
}
