/*
 * Incident row contract: specific metrics plus comment, no members of its own.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryIncident : IInventorySpecificMetrics, IInventoryComment
{
}
