/*
 * Declares three small mixins: a read-only Metrics value, a settable MetricsState, and
 * IInventorySpecificMetrics, which joins identity with Metrics.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryMetrics
{
    Metrics Metrics { get; }
}

public interface IInventoryMetricsState
{
	MetricsState MetricsState { get; set; }
}

public interface IInventorySpecificMetrics : IInventorySpecific, IInventoryMetrics
{
}
