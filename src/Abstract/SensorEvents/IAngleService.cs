/*
 * Declares how a helmet's angle condition is read, as a nullable int wrapped in
 * HelmetConditionItemResponse.
 */
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface IAngleService
{
    Task<HelmetConditionItemResponse<int?>> GetConditionAsync(ConditionRequest request);
    /// <summary>
    /// The synchronous overload works from an InventoryAngle record the caller supplies.
    /// </summary>
    HelmetConditionItemResponse<int?> GetCondition(ConditionRequest request, InventoryAngle sensor);
}
