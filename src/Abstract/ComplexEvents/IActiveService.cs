/*
 * Declares how a helmet's BoolCondition state is derived from InventoryActive records, either as
 * one current condition or as a timeline for an EventsRequest. The async members take only the
 * request, while the others also take the records to evaluate from the caller.
 */
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.ComplexEvents
{
    public interface IActiveService
    {
        Task<HelmetConditionItemResponse<BoolCondition>> GetConditionAsync(ConditionRequest request);
        HelmetConditionItemResponse<BoolCondition> GetCondition(ConditionRequest request, InventoryActive sensor);
        Task<AnalogTimelinesResponse.Item<BoolCondition>[]> GetTimelineAsync(EventsRequest eventsRequest);
        /// <summary>
        /// Besides the metrics array, this takes a single prevMetrics record of the same type.
        /// </summary>
        AnalogTimelinesResponse.Item<BoolCondition>[] GetTimeline(EventsRequest eventsRequest, InventoryActive[] metrics, InventoryActive prevMetrics);
    }
}
