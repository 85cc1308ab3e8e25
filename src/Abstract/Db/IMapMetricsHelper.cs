/*
 * Declares conversion of TFrom inventory records into TTo records for one serial, with optional
 * from and to bounds. GetMetrics returns a sequence, while GetMetric returns a single TTo. Both
 * type parameters must implement IInventorySpecific and IInventoryMetrics and have a parameterless
 * constructor.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Abstract.Db;

public interface IMapMetricsHelper
{
    IEnumerable<TTo> GetMetrics<TFrom, TTo>(IEnumerable<TFrom> state, long serial, DateTimeOffset? from = null, DateTimeOffset? to = null)
        where TFrom : class, IInventorySpecific, IInventoryMetrics, new()
        where TTo : class, IInventorySpecific, IInventoryMetrics, new();

    public TTo GetMetric<TFrom, TTo>(IEnumerable<TFrom> state, long serial, DateTimeOffset? from = null, DateTimeOffset? to = null)
        where TFrom : class, IInventorySpecific, IInventoryMetrics, new()
        where TTo : class, IInventorySpecific, IInventoryMetrics, new();
}
