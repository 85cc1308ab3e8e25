/*
 * Analog-timeline row contract; adds nothing to IInventorySpecificMetrics.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryAnalogTimeline : IInventorySpecificMetrics
{
}
