/*
 * Raw row contract: specific metrics plus comment, nothing added.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryRaw : IInventorySpecificMetrics, IInventoryComment
{
}
