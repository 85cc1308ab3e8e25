/*
 * Declares how a VersionResponse condition is read: asynchronously from the request, or
 * synchronously from one of two entity types.
 */
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Version = Server.Helmets.Query.Repository.Entities.Db.Inventory.Version;

namespace Server.Helmets.Query.Repository.Abstract.SensorEvents;

public interface IVersionService
{
    Task<HelmetConditionItemResponse<VersionResponse>> GetConditionAsync(ConditionRequest request);
    HelmetConditionItemResponse<VersionResponse> GetCondition(ConditionRequest request, Version sensor);
    /// <summary>
    /// The second overload builds the same response type from an InventorySystem record instead.
    /// </summary>
    HelmetConditionItemResponse<VersionResponse> GetCondition(ConditionRequest request, InventorySystem sensor);
}
