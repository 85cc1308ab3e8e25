/*
 * State row contract joining specific metrics with the versioned collapsing merge-tree contract.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryStateVCMT : IInventorySpecificMetrics, IVersionedCollapsingMergeTree
{
}
