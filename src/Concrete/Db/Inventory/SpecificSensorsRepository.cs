/*
 * Builds MetricsRequest queries over the state repository for the specific-sensor metrics of one
 * helmet serial: the latest row up to a time, all rows in a window, or the row before a given
 * event.
 */
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Models.Requests;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Server.Helmets.Query.Repository.Concrete.Db.Inventory {
    public class SpecificSensorsRepository : ClickhouseConnection, ISpecificSensorsRepository {
        private readonly IStateRepository _stateRepo;

        public SpecificSensorsRepository(ClickhouseSettings settings, IStateRepository stateRepo) : base(settings) {
            _stateRepo = stateRepo;
        }

        /// <summary>
        /// A null request yields a completed task holding null instead of an exception. The other
        /// two methods handle null the same way.
        /// </summary>
        public Task<IEnumerable<T>> GetConditionAsync<T>(ISpecificConditionRequest request) where T : class, IInventorySpecificMetrics, new() {
            if (request == null) {
                return Task.FromResult<IEnumerable<T>>(null);
            }

            // With no lower bound, descending order and Take 1, this returns at most the single
            // newest row up to request.To.
            return _stateRepo.GetMetricsAsync<T>(new MetricsRequest() {
                Serials = [request.HelmetSerial],
                From = null,
                To = request.To,
                Take = 1,
                OrderBy = "EventTime DESC"
            }, true);
        }
        public Task<IEnumerable<T>> GetEventsAsync<T>(IEventsRequest request) where T : class, IInventorySpecificMetrics, new() {
            if (request == null) {
                return Task.FromResult<IEnumerable<T>>(null);
            }

            // The end is moved one millisecond before request.To, and rows come back oldest first.
            return _stateRepo.GetMetricsAsync<T>(new MetricsRequest() {
                Serials = [request.Serial],
                From = request.From,
                To = request.To.AddMilliseconds(-1),
                OrderBy = "EventTime ASC",
            }, true);
        }

        public Task<IEnumerable<T>> GetPrevEventAsync<T>(T curEvent) where T : class, IInventorySpecificMetrics, new() {
            if (curEvent == null) {
                return Task.FromResult<IEnumerable<T>>(null);
            }

            // Ending one millisecond before the event's own time keeps the current event out, so
            // the newest row left is its predecessor.
            return _stateRepo.GetMetricsAsync<T>(new MetricsRequest() {
                Serials = [curEvent.Serial],
                From = null,
                To = curEvent.EventTime.AddMilliseconds(-1),
                Take = 1,
                OrderBy = "EventTime DESC"
            }, true);
        }
    }
}
