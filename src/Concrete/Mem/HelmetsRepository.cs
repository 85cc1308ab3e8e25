/*
 * Holds helmets in three maps that look up the same objects by serial, by MAC address and by
 * numeric id. Set rebuilds all three from one sequence, and List, Count and the id-set queries
 * read the serial map. A failed rebuild clears all three maps. An empty or null input leaves the
 * current data unchanged.
 */
using Microsoft.Extensions.Logging;
using Server.Helmets.Broker.SDK.Models.Responses.Customer;
using Server.Helmets.Query.Repository.Abstract.Mem;
using System.Collections.Concurrent;

namespace Server.Helmets.Query.Repository.Concrete.Mem
{
    public class HelmetsRepository : IHelmetsRepository
    {
        private readonly ILogger<HelmetsRepository> _logger;
        private ConcurrentDictionary<long, HelmetResponse> _index = new ConcurrentDictionary<long, HelmetResponse>();
        /// <summary>
        /// Helmets are added to this map only when their MacAddress is positive.
        /// </summary>
        private ConcurrentDictionary<long, HelmetResponse> _mac = new ConcurrentDictionary<long, HelmetResponse>();
        private ConcurrentDictionary<int, HelmetResponse> _ids = new ConcurrentDictionary<int, HelmetResponse>();
        public HelmetsRepository(ILogger<HelmetsRepository> logger)
        {
            _logger = logger;
        }

        public IEnumerable<HelmetResponse> List()
        {
            return _index.Select(x => x.Value).ToArray();
        }
        public HelmetResponse? GetBySerial(long serial)
        {
            _index.TryGetValue(serial, out HelmetResponse? value);
            return value;
        }
        public HelmetResponse? GetByMac(long mac)
        {
            _mac.TryGetValue(mac, out HelmetResponse? value);
            return value;
        }
        public HelmetResponse? GetById(int id)
        {
            _ids.TryGetValue(id, out HelmetResponse? value);
            return value;
        }
        /// <summary>
        /// Null or empty ids give null. Otherwise the filter is deferred and runs when the caller
        /// enumerates it, with a linear Contains per helmet.
        /// </summary>
        public IEnumerable<HelmetResponse>? GetByIds(int[]? ids)
        {
            if (ids == null || ids.Length == 0)
            {
                return null;
            }
            return _index.Values.Where(x => ids.Contains(x.Id));
        }

        /// <summary>
        /// Gives an empty array instead of null. The serials are deduplicated and sorted ascending,
        /// so ids whose helmets have serials 900 and 100 give [100, 900].
        /// </summary>
        public long[] GetSerialsByIds(int[]? ids)
        {
            if (ids == null || ids.Length == 0)
            {
                return [];
            }
            return _index.Values.Where(x => ids.Contains(x.Id)).Select(x => x.Serial).Distinct().OrderBy(x=>x).ToArray();
        }

        public int Count()
        {
            return _index.Count;
        }

        public int Set(IEnumerable<HelmetResponse>? items)
        {
            // Returns 0 here without touching the maps, so the previous helmets stay in place.
            if (items == null || !items.Any())
            {
                return 0;
            }
            try
            {
                // A duplicate Serial, Id or positive MAC makes ToDictionary throw. The maps are
                // assigned one after another, so a failure partway leaves some of them new, but
                // the catch clears all three.
                _index = new ConcurrentDictionary<long, HelmetResponse>(items.ToDictionary(x => x.Serial, x => x));
                _ids = new ConcurrentDictionary<int, HelmetResponse>(items.ToDictionary(x => x.Id, x => x));
                // The filter keeps helmets whose MAC is zero or negative from colliding under the
                // same key.
                _mac = new ConcurrentDictionary<long, HelmetResponse>(items.Where(x => x.MacAddress > 0).ToDictionary(x => x.MacAddress, x => x));
            }
            catch (Exception err)
            {
                _logger.LogError(err, string.Empty);
                _mac.Clear();
                _ids.Clear();
                _index.Clear();
            }
            return _index.Count;
        }    
    }
}
