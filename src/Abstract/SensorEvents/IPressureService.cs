/*
 * Declares how a helmet's pressure condition is read as a nullable float, either from the request
 * alone or from a given InventoryPressure record.
 */
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface IPressureService
{
    Task<HelmetConditionItemResponse<float?>> GetConditionAsync(ConditionRequest request);
    HelmetConditionItemResponse<float?> GetCondition(ConditionRequest request, InventoryPressure sensor);
}
