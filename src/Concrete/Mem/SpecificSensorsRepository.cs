/*
 * Caches the latest reading of each sensor metric type for each helmet, in a map from serial to a
 * map from the metric's runtime type parameter to the stored reading. SetCondition keeps the
 * reading with the newer EventTime, while SetConditionForced always overwrites. Each stored entry
 * is stamped with the current UTC time. ClearCache uses that stamp to evict entries stored more
 * than a minute earlier. Readers cast the stored metrics back to the type they were stored under.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Abstract.Mem;
using Server.Helmets.Query.SDK.Models.Requests;
using System.Collections.Concurrent;

namespace Server.Helmets.Query.Repository.Concrete.Mem
{
    public class SpecificSensorsRepository : ISpecificSensorsRepository
    {
        /// <summary>
        /// Time is when the entry was stored here, not the reading's EventTime. Only ClearCache
        /// uses it.
        /// </summary>
        private class SpecificSensor
        {
            public DateTimeOffset Time { get; set; }
            public IInventorySpecific? Metrics { get; set; }
        }
        private readonly ConcurrentDictionary<long, ConcurrentDictionary<Type, SpecificSensor>> _index = new ConcurrentDictionary<long, ConcurrentDictionary<Type, SpecificSensor>>();

        public T? GetCondition<T>(ISpecificConditionRequest request) where T : class, IInventorySpecific, new()
        {
            if(_index.TryGetValue(request.HelmetSerial, out ConcurrentDictionary<Type, SpecificSensor>? dict))
            {
                if(dict.TryGetValue(typeof(T), out SpecificSensor? entity))
                {
                    // The cast holds because entries are stored under typeof(T) with a Metrics
                    // value of that same T.
                    return (T)entity.Metrics!;
                }
            }
            return null;
        }

        public IEnumerable<T> GetConditions<T>() where T : class, IInventorySpecific, new()
        {
            var result = new List<T>();
            // Helmets with no entry for T are skipped, so the result can be empty but is never
            // null.
            foreach (var item in _index)
            {
                if (item.Value.TryGetValue(typeof(T), out var entity))
                {
                    result.Add((T)entity.Metrics!);
                }
            }
            return result;
        }

        public void SetCondition<T>(T entity) where T : class, IInventorySpecific, new()
        {
            // Creates the helmet's inner map the first time that serial reports any metric.
            var dict = _index.GetOrAdd(entity.Serial, _ => new ConcurrentDictionary<Type, SpecificSensor>());
            if(dict.TryGetValue(typeof(T), out SpecificSensor? existing))
            {
                var existingEntity = (T)existing.Metrics!;
                // A strictly older reading is dropped, and an equal EventTime replaces. For
                // example, with a stored reading at 10:05, one at 10:03 is ignored and one at
                // 10:05 is written.
                if (existingEntity.EventTime > entity.EventTime)
                {
                    return;
                }
            }

            dict[typeof(T)] = new SpecificSensor()
            {
                Time = DateTimeOffset.UtcNow,
                Metrics = entity
            };
        }

        public void SetConditionForced<T>(T entity) where T : class, IInventorySpecific, new()
        {
            var dict = _index.GetOrAdd(entity.Serial, _ => new ConcurrentDictionary<Type, SpecificSensor>());
            // Writes whatever EventTime the reading has, so an older value can replace a newer
            // one.
            dict[typeof(T)] = new SpecificSensor()
            {
                Time = DateTimeOffset.UtcNow,
                Metrics = entity
            };
        }

        /// <summary>
        /// Only inner entries are removed. A helmet's inner map stays in the index even when it
        /// becomes empty, and GetCondition then returns null for it.
        /// </summary>
        public void ClearCache()
        {
            foreach (var dict in _index.Values)
            {
                var keys = dict.Keys;
                foreach (var key in keys)
                {
                    // The entry may already be gone by this point, so a null value is skipped.
                    dict.TryGetValue(key, out SpecificSensor? value);
                    if (value != null)
                    {
                        // The check is strictly greater than one minute. An entry stored at
                        // 10:00:00 is removed at 10:01:30 but kept at exactly 10:01:00.
                        if (DateTimeOffset.UtcNow.Subtract(value.Time).TotalMinutes > 1)
                        {
                            dict.TryRemove(key, out _);
                        }
                    }
                }
            }
        }
    }
}
