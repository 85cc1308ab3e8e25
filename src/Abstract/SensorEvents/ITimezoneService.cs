/*
 * Declares how a helmet's timezone condition is read as a TimezoneResponse, either from the
 * request alone or from a given Timezone entity.
 */
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface ITimezoneService
{
    Task<HelmetConditionItemResponse<TimezoneResponse>> GetConditionAsync(ConditionRequest request);
    HelmetConditionItemResponse<TimezoneResponse> GetCondition(ConditionRequest request, Timezone sensor);
}
