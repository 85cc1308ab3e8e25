/*
 * Declares PpeStatus queries that return dictionaries keyed by an int, holding one condition or
 * one timeline per key. These use the generic request interfaces rather than the concrete request
 * types.
 */
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.ComplexEvents
{
    public interface IPpeService
    {
        Task<Dictionary<int, HelmetConditionItemResponse<PpeStatus>>> GetConditionAsync(IGenericConditionRequest request);
        Dictionary<int, HelmetConditionItemResponse<PpeStatus>> GetCondition(IGenericConditionRequest request, InventorySensorInt[] events);
        Task<Dictionary<int, AnalogTimelinesResponse.Item<PpeStatus>[]>> GetTimelinesAsync(IGenericEventsRequest eventsRequest);
        /// <summary>
        /// Unlike the other timeline builders, this takes an array of previous records, not a
        /// single one.
        /// </summary>
        Dictionary<int, AnalogTimelinesResponse.Item<PpeStatus>[]> GetTimelines(IGenericEventsRequest eventsRequest, InventorySensorInt[] events, InventorySensorInt[] prevEvents);
        /// <summary>
        /// Works on one timeline's items at a time, with the int passed separately as ppeType.
        /// </summary>
        IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline(IEnumerable<AnalogTimelinesResponse.Item<PpeStatus>> periods, int ppeType);
    }
}
