/*
 * Holds helmet-to-company assignments as one map from helmet id to company id, which Set replaces
 * wholesale from a broker response.
 */
using Microsoft.Extensions.Logging;
using Server.Helmets.Broker.SDK.Models.Responses.Customer;
using Server.Helmets.Query.Repository.Abstract.Mem;
using System.Collections.Concurrent;

namespace Server.Helmets.Query.Repository.Concrete.Mem
{
    public class CompanyHelmetsRepository : ICompanyHelmetsRepository 
    {
        private readonly ILogger<CompanyHelmetsRepository> _logger;
        private ConcurrentDictionary<int, int> _index = new ConcurrentDictionary<int, int>(); // Ключ - helmeddId, значение - companyId
        public CompanyHelmetsRepository(ILogger<CompanyHelmetsRepository> logger)
        {
            _logger = logger;
        }
        /// <summary>
        /// Unknown helmets return 0 rather than failing, so 0 serves as "no company".
        /// </summary>
        public int GetCompanyId(int helmetId)
        {
            if (_index.TryGetValue(helmetId, out int companyId))
            {
                return companyId;
            }
            return 0;
        }
        public List<int> GetHelmets(int companyId)
        {
            // Scans every assignment, so the cost grows with the total number of helmets, and the
            // order of the result is not defined.
            return _index.Where(x => x.Value == companyId).Select(x => x.Key).ToList();
        }
        public int Count()
        {
            return _index.Count;
        }
        public int Set(CompanyHelmetRangeResponse data)
        {
            try
            {
                // A duplicate HelmetId makes ToDictionary throw; the catch then clears the old
                // map, so Count reports 0.
                _index = new ConcurrentDictionary<int, int>(data.Data.ToDictionary(k => k.HelmetId, v => v.CompanyId));
            }
            catch (Exception err)
            {
                _logger.LogError(err, string.Empty);
                _index.Clear();
            }
            return _index.Count;
        }
    }
}
