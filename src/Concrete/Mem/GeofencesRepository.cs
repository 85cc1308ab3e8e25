/*
 * Keeps geofences in two views: one map by geofence id and one map from company id to that
 * company's geofences. Set rebuilds both views from one list, and Count reports the size of the id
 * map. Lookups read whichever maps Set last assigned.
 */
using Microsoft.Extensions.Logging;
using Server.Helmets.Broker.SDK.Models.Responses.Customer;
using Server.Helmets.Query.Repository.Abstract.Mem;
using System.Collections.Concurrent;

namespace Server.Helmets.Query.Repository.Concrete.Mem
{
    public class GeofencesRepository : IGeofencesRepository
    {
        private readonly ILogger<GeofencesRepository> _logger;
        private ConcurrentDictionary<int, GeofenceDetailsResponse> _index = new ConcurrentDictionary<int, GeofenceDetailsResponse>();
        private ConcurrentDictionary<int, List<GeofenceDetailsResponse>> _companies = new ConcurrentDictionary<int, List<GeofenceDetailsResponse>>();
        public GeofencesRepository(ILogger<GeofencesRepository> logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns the stored list instance itself, not a copy, or null for a company with no
        /// geofences.
        /// </summary>
        public List<GeofenceDetailsResponse>? GetByCompanyId(int companyId)
        {
            _companies.TryGetValue(companyId, out List<GeofenceDetailsResponse>? value);
            return value;
        }
        
        public GeofenceDetailsResponse? GetById(int companyId, int geofenceId)
        {
            if (_companies.TryGetValue(companyId, out List<GeofenceDetailsResponse>? geofences))
            {
                // This is a linear search within one company's list, and it returns the first
                // match or null.
                return geofences?.Find(x => x.Id == geofenceId);
            }
            return null;
        }
        public GeofenceDetailsResponse? GetById(int geofenceId)
        {
            _index.TryGetValue(geofenceId, out GeofenceDetailsResponse? value);
            return value;
        }

        public int Set(GeofenceListResponse data)
        {
            try
            {
                // The grouping is built in a plain dictionary and only then wrapped, so readers
                // never see a half-filled company map.
                var companies = new Dictionary<int, List<GeofenceDetailsResponse>>();
                foreach (var geofence in data.Data)
                {
                    companies.TryGetValue(geofence.CompanyId, out var geofences);
                    if (geofences == null)
                    {
                        // The chained assignment stores the new list in the map and keeps it in
                        // the local variable for the Add below.
                        geofences = companies[geofence.CompanyId] = new List<GeofenceDetailsResponse>();
                    }
                    geofences.Add(geofence);
                }
                // The company map is replaced before the id map is built. If a duplicate Id then
                // throws, the catch clears both maps, including this new one.
                _companies = new ConcurrentDictionary<int, List<GeofenceDetailsResponse>>(companies);

                _index = new ConcurrentDictionary<int, GeofenceDetailsResponse>(data.Data.ToDictionary(x => x.Id, x => x));
            }
            catch (Exception err)
            {
                _logger.LogError(err, string.Empty);
                _companies.Clear();
                _index.Clear();
            }
            // Returns the number of distinct geofence ids, not the number of companies.
            return Count();
        }

        public int Count()
        {
            return _index.Count;
        }
    }
}
