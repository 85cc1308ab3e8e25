/*
 * Reads integer-sensor metrics for one helmet through the state repository, which runs the
 * queries; this class only builds MetricsRequest filters and regroups the rows by SensorIntType.
 * GetConditionAsync returns the latest value per requested type, GetEventsAsync returns all events
 * per type in a window, and GetPrevEventAsync finds the event of the same type just before a given
 * one.
 */
using Dapper;
using Microsoft.Extensions.Logging;
using Server.Helmets.Query.Repository.Abstract.Db;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Models.Requests;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory {
    public class SensorIntRepository : ClickhouseConnection, ISensorIntRepository {
        private readonly IStateRepository _stateRepo;

        public SensorIntRepository(ClickhouseSettings settings, IStateRepository stateRepo) : base(settings) {
            _stateRepo = stateRepo;
        }

        /// <summary>
        /// Returns an empty dictionary when no types are requested. It returns null when types were
        /// requested but none had a value in the 30 days up to request.To. Otherwise every
        /// requested type is a key, holding its value or null.
        /// </summary>
        public async Task<Dictionary<int, T>> GetConditionAsync<T>(IGenericConditionRequest request) where T : class, IInventorySensorInt, new() {
            var res = new Dictionary<int, T>();
            if (request?.TypesRange == null || request.TypesRange.Length == 0) {
                return res;
            }

            bool hasData = false;
            // The look-back starts 30 days before To, so with To on day 31 of a month, From is day
            // 1.
            var values = await _stateRepo.GetLastMetricsAsync<T>(new MetricsRequest() { Serials = [request.HelmetSerial], To = request.To, From = request.To.AddDays(-30) }, new List<string>(1) { nameof(IInventorySensorInt.SensorIntType) }, false);
            foreach (var type in request.TypesRange) {
                res[type] = values.Where(x => x.SensorIntType == type).FirstOrDefault();
                if (!hasData) {
                    hasData = res[type] != null;
                }
            }

            return hasData ? res : null;
        }
        public async Task<Dictionary<int, List<T>>> GetEventsAsync<T>(IGenericEventsRequest request) where T : class, IInventorySensorInt, new() {
            var res = new Dictionary<int, List<T>>();
            if (request?.TypesRange == null || request.TypesRange.Length == 0) {
                return res;
            }

            foreach (var type in request.TypesRange) {
                res[type] = [];
            }

            // Each type is pre-seeded with an empty list, so every requested type appears in the
            // result. The loop below relies on the IN filter returning only these types, since a
            // row of another type would have no key.
            var typesConstraint = string.Join(',', request.TypesRange.Select(x => x.ToString()));
            var metrics = await _stateRepo.GetMetricsAsync<T>(new MetricsRequest() {
                Serials = [request.Serial],
                From = request.From,
                To = request.To.AddMilliseconds(-1),
                Where = " AND SensorIntType IN (" + typesConstraint + ")"
            }, false);
            foreach (var item in metrics) {
                res[item.SensorIntType].Add(item);
            }

            return res;
        }

        public async Task<T> GetPrevEventAsync<T>(T curEvent) where T : class, IInventorySensorInt, new() {
            if (curEvent == null) {
                return null;
            }

            // Descending order with Take 1 returns the newest row of the same serial and type
            // strictly before the current event, or null if there is none.
            var metrics = await _stateRepo.GetMetricsAsync<T>(new MetricsRequest() {
                Serials = [curEvent.Serial],
                To = curEvent.EventTime.AddMilliseconds(-1),
                Where = $" AND {nameof(curEvent.SensorIntType)}={curEvent.SensorIntType}",
                OrderBy = "EventTime DESC",
                Take = 1
            }, true);
            return metrics.FirstOrDefault();
        }
    }
}
