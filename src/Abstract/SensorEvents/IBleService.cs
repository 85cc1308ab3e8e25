/*
 * Declares how a helmet's Bluetooth condition is read, as an array of BleSensorResponse inside
 * HelmetConditionItemResponse.
 */
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface IBleService
{
    Task<HelmetConditionItemResponse<BleSensorResponse[]>> GetConditionAsync(ConditionRequest request);
    /// <summary>
    /// Takes the InventoryBluetooth record directly, rather than only the request.
    /// </summary>
    HelmetConditionItemResponse<BleSensorResponse[]> GetCondition(ConditionRequest request, InventoryBluetooth sensor);
}
