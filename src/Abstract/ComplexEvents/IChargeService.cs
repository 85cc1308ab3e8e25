/*
 * Declares charge and general helmet-condition queries: the current charge state, a common
 * HelmetCondition, and per-event ChargeOn, ChargeOff and ChargeLow conditions. Events can be built
 * from stored InventoryChargeEvents or from a HelmetCondition timeline. GetEventsFromTimeline
 * accepts the same item type that GetTimeline and GetTimelineAsync return, so a timeline can be
 * fed straight into event extraction. The async members take only the request, and their
 * counterparts also take the records from the caller.
 */
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.ComplexEvents
{
    public interface IChargeService
    {
        Task<HelmetConditionItemResponse<ChargeSensorResponse>> GetChargeConditionAsync(ConditionRequest request);
        HelmetConditionItemResponse<ChargeSensorResponse> GetChargeCondition(ConditionRequest request, InventoryBattery sensor);
        Task<HelmetConditionItemResponse<HelmetCondition>> GetCommonConditionAsync(ConditionRequest request);
        HelmetConditionItemResponse<HelmetCondition> GetCommonCondition(ConditionRequest request, InventoryCondition sensor);
        HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryChargeEvents> events);
        IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline(IEnumerable<AnalogTimelinesResponse.Item<HelmetCondition>> condition);
        Task<AnalogTimelinesResponse.Item<HelmetCondition>[]> GetTimelineAsync(EventsRequest eventsRequest);
        /// <summary>
        /// Besides the events array, this takes a single prevEvent record of the same
        /// InventoryCondition type.
        /// </summary>
        AnalogTimelinesResponse.Item<HelmetCondition>[] GetTimeline(EventsRequest eventsRequest, InventoryCondition[] events, InventoryCondition prevEvent);
        /// <summary>
        /// Yields one HelmetCondition from two InventoryCondition records, with the previous one
        /// passed first and the current one second.
        /// </summary>
        HelmetCondition GetConditionByEventPair(InventoryCondition eventPrev, InventoryCondition eventCur);
        /// <summary>
        /// These three GetCondition overloads are resolved at compile time by the sensor's record
        /// type, and each returns its own response type.
        /// </summary>
        HelmetConditionItemResponse<ChargeOnResponse> GetCondition(ConditionRequest request, InventoryChargeOn sensor);
        HelmetConditionItemResponse<ChargeOffResponse> GetCondition(ConditionRequest request, InventoryChargeOff sensor);
        HelmetConditionItemResponse<ChargeLowResponse> GetCondition(ConditionRequest request, InventoryChargeLow sensor);
    }
}
