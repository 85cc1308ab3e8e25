/*
 * Selects the in-memory state records for one serial, inside a time window, whose metric belongs
 * to the target type, and maps them to that type with AutoMapper. The allowed metrics come from
 * MetricsByInventoryTypeHelper.Index, keyed by the target type's simple name. GetMetrics returns
 * every match, and GetMetric returns the first match or an empty instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Concrete.Db
{
    public class MapMetricsHelper : IMapMetricsHelper
    {
        private readonly IMapper _mapper;

        public MapMetricsHelper(IMapper mapper)
        {
            _mapper = mapper;
        }

        public IEnumerable<TTo> GetMetrics<TFrom, TTo>(IEnumerable<TFrom> states,
            long serial, DateTimeOffset? from = null, DateTimeOffset? to = null)
            where TFrom : class, IInventorySpecific, IInventoryMetrics, new()
            where TTo : class, IInventorySpecific, IInventoryMetrics, new()
        {
            if (states == null)
                return null;

            // Missing bounds widen to the full range, and a To of MinValue counts as missing. Both
            // bounds are inclusive.
            if (from == null) from = DateTimeOffset.MinValue;
            if (to == null || to == DateTimeOffset.MinValue) to = DateTimeOffset.MaxValue;

            List<Metrics> metrics = GetListMetrics<TTo>();
            if (metrics == null)
                return null;

            // Deferred: filtering and mapping run only when the caller enumerates, and run again
            // on each enumeration.
            return states
                .Where(x => x.Serial == serial && x.EventTime >= from && x.EventTime <= to && metrics.Contains(x.Metrics))
                .Select(x => _mapper.Map<TTo>(x));
        }

        public TTo GetMetric<TFrom, TTo>(IEnumerable<TFrom> states,
            long serial, DateTimeOffset? from = null, DateTimeOffset? to = null)
            where TFrom : class, IInventorySpecific, IInventoryMetrics, new()
            where TTo : class, IInventorySpecific, IInventoryMetrics, new()
        {
            if (states == null)
                return null;

            if (from == null) from = DateTimeOffset.MinValue;
            if (to == null || to == DateTimeOffset.MinValue) to = DateTimeOffset.MaxValue;

            List<Metrics> metrics = GetListMetrics<TTo>();
            if (metrics == null)
                return null;

            // ReSharper disable once PossibleNullReferenceException
            TTo item = _mapper.Map<TTo>(states.Where(x => 
                x.Serial == serial && x.EventTime >= from && x.EventTime <= to && metrics.Contains(x.Metrics)).FirstOrDefault());
            // No match, or a null result from the mapper, becomes a new TTo. Null is returned only
            // for null states or a type without a metrics entry.
            if (item == null)
                item = new TTo();

            return item;
        }

        
        /// <summary>
        /// Returns null when the type's simple name is not in the index or its entry has no metrics
        /// list. Types with the same name in different namespaces share one entry.
        /// </summary>
        private static List<Metrics> GetListMetrics<TTo>()
            where TTo : class, IInventorySpecific, IInventoryMetrics
        {
            if (MetricsByInventoryTypeHelper.Index.TryGetValue(typeof(TTo).Name, out MetricsByInventoryTypeHelper.MetricsProperties prop))
            {
                if (prop?.Metrics == null)
                    return null;

                return prop.Metrics;
            }
            return null;
        }
    }
}
