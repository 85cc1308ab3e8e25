/*
 * Declares online-state queries: the current OnlineCondition, per-event went-online and
 * went-offline conditions, and an OnlineCondition timeline. Event lists come either from stored
 * InventoryWentOnOff records or from timeline items. GetEventsFromTimeline accepts the item type
 * that GetTimeline returns, so the two can be chained.
 */
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;


namespace Server.Helmets.Query.Repository.Abstract.ComplexEvents
{
    public interface IOnlineService
    {
        Task<HelmetConditionItemResponse<OnlineCondition>> GetConditionAsync(ConditionRequest request);
        HelmetConditionItemResponse<OnlineCondition> GetCondition(ConditionRequest request, InventoryOnline sensor);
        HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests, IEnumerable<InventoryWentOnOff> events);
        IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline(IEnumerable<AnalogTimelinesResponse.Item<OnlineCondition>> onPeriods);
        Task<AnalogTimelinesResponse.Item<OnlineCondition>[]> GetTimelineAsync(EventsRequest eventsRequest);
        /// <summary>
        /// Besides the events array, this takes a single prevEvent record of the same
        /// InventoryOnline type.
        /// </summary>
        AnalogTimelinesResponse.Item<OnlineCondition>[] GetTimeline(EventsRequest eventsRequest, InventoryOnline[] events, InventoryOnline prevEvent);
        /// <summary>
        /// These two overloads differ only in the sensor record type, which selects the
        /// OnlineResponse or OfflineResponse result at compile time.
        /// </summary>
        HelmetConditionItemResponse<OnlineResponse> GetCondition(ConditionRequest request, InventoryWentOnline sensor);
        HelmetConditionItemResponse<OfflineResponse> GetCondition(ConditionRequest request, InventoryWentOffline sensor);
    }
}
