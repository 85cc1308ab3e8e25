/*
 * Keeps an in-memory snapshot of companies keyed by id and serves each company's ping-pong
 * settings parsed from its loosely typed Config. Set replaces the whole company map at once and
 * starts a fresh config cache. GetConfig parses a company's Config the first time it is asked for
 * and caches the result per id, including null when there is no config or it cannot be parsed.
 * Later calls for that company then skip the parsing until the next Set.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Server.Helmets.Broker.SDK.Models.Responses.Customer;
using Server.Helmets.Query.Repository.Abstract.Mem;
using System.Collections.Concurrent;

namespace Server.Helmets.Query.Repository.Concrete.Mem
{
    public class CompaniesRepository : ICompaniesRepository
    {
        private readonly ILogger<CompaniesRepository> _logger;
        /// <summary>
        /// Set swaps this reference instead of mutating the map, so readers see either the old list
        /// or the new one.
        /// </summary>
        private ConcurrentDictionary<int, CompanyResponse> _index = new ConcurrentDictionary<int, CompanyResponse>();
        /// <summary>
        /// A present key with a null value means the company was already looked up and has no
        /// usable config, which is different from an absent key.
        /// </summary>
        private ConcurrentDictionary<int, CompanyConfig?> _configs = new ConcurrentDictionary<int, CompanyConfig?>();
        public CompaniesRepository(ILogger<CompaniesRepository> logger)
        {
            _logger = logger;
        }
        public CompanyResponse? GetCompany(int companyId)
        {
            _index.TryGetValue(companyId, out CompanyResponse? value);
            return value;
        }
        public int Count()
        {
            return _index.Count;
        }
        public int Set(CompaniesResponse data)
        {
            try
            {
                // ToDictionary throws on a duplicate company Id, so such a list falls through to
                // the catch block.
                _index = new ConcurrentDictionary<int, CompanyResponse>(data.Data.ToDictionary(x => x.Id, x => x));
                // Cached configs belong to the previous company list, so they are dropped to be
                // reparsed from the new data; a GetConfig still reading the old list writes into the
                // dropped map.
                _configs = new ConcurrentDictionary<int, CompanyConfig?>();
            }
            catch (Exception err)
            {
                _logger.LogError(err, string.Empty);
                // On failure the old data is cleared too, so Set returns 0 and every lookup misses
                // until a good list arrives.
                _index.Clear();
                _configs.Clear();
            }
            return _index.Count;
        }

        private CompanyConfig? GetConfig(int companyId)
        {
            // Reads the field once so that every read and write in this call uses the same map,
            // even if Set swaps it midway.
            var configs = _configs;
            try
            {
                // Non-positive ids return null without being cached.
                if (companyId <= 0)
                {
                    return null;
                }
                if (configs.TryGetValue(companyId, out CompanyConfig? config))
                {
                    return config;
                }
                var company = GetCompany(companyId);
                if (company?.Config == null)
                {
                    configs[companyId] = null;
                    return null;
                }
                // Round-trips Config through JSON text so that, whatever object type it holds, its
                // fields are read into CompanyConfig.
                var str = JsonConvert.SerializeObject(company.Config);
                config = JsonConvert.DeserializeObject<CompanyConfig>(str, jsonSettingsNewton);
                configs[companyId] = config;
                return config;
            }
            catch (JsonSerializationException jsonEx)
            {
                // A config with the wrong JSON shape is cached as null, so it is not parsed again
                // until the next Set.
                _logger.LogWarning($"CompanyId: {companyId}, {jsonEx.Message}");
                configs[companyId] = null;
                return null;
            }
            catch (Exception err)
            {
                // Other failures are not cached, so the next call tries again.
                _logger.LogError(err, nameof(GetConfig));
                return null;
            }
        }
        public PingPongSettings? GetPingPongSettings(int companyId)
        {
            var config = GetConfig(companyId);
            return config?.PingPong;
        }
        private record CompanyConfig
        {
            public PingPongSettings? PingPong { get; set; }
        }
        /// <summary>
        /// Extra members in a company's config are ignored, so only the PingPong section has to
        /// match.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettingsNewton = new()
        {
            MissingMemberHandling = MissingMemberHandling.Ignore
        };
    }
}
