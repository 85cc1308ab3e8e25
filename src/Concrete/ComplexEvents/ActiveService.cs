/*
 * Works out a helmet's active-state condition from InventoryActive sensor events, both as a single
 * current condition and as a timeline. Each public method forwards to an injected helper that
 * loads or walks the events. The condition methods also pass the alarm delay from
 * PutOnOffSettings. The class only supplies the two private callbacks that turn one event, or a
 * previous/current pair, into a BoolCondition.
 */
using Server.Helmets.Query.Repository.Abstract.ComplexEvents;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents
{
    /// <inheritdoc/>
    public class ActiveService : IActiveService
    {
        private readonly PutOnOffSettings _settings;
        private readonly ISpecificSensorConditionHelper _conditionHelper;
        private readonly ISpecificSensorTimelineHelper _timelineHelper;

        /// <inheritdoc/>
        public ActiveService(PutOnOffSettings settings, ISpecificSensorConditionHelper conditionHelper, ISpecificSensorTimelineHelper timelineHelper)
        {
            _settings = settings;
            _conditionHelper = conditionHelper;
            _timelineHelper = timelineHelper;
        }

        /// <inheritdoc/>
        public async Task<HelmetConditionItemResponse<BoolCondition>> GetConditionAsync(ConditionRequest request)
        {
            // The helper loads the sensor itself, applies AlarmDelay and maps the event it picks
            // through GetConditionByEvent.
            return await _conditionHelper.GetAsync<BoolCondition, InventoryActive>(request, _settings.AlarmDelay, GetConditionByEvent);
        }

        /// <inheritdoc/>
        public HelmetConditionItemResponse<BoolCondition> GetCondition(ConditionRequest request, InventoryActive sensor)
        {
            // Same delay and mapper as the async variant, so a sensor the caller already holds
            // yields the same condition as one the helper loads.
            return _conditionHelper.Get<BoolCondition, InventoryActive>(request, sensor, _settings.AlarmDelay, GetConditionByEvent);
        }

        /// <inheritdoc/>
        public async Task<AnalogTimelinesResponse.Item<BoolCondition>[]> GetTimelineAsync(EventsRequest eventsRequest)
        {
            // The helper loads the events and asks GetConditionByEventPair for the condition of
            // each step.
            return await _timelineHelper.GetTimelineAsync<InventoryActive, BoolCondition>(eventsRequest, GetConditionByEventPair);
        }

        /// <inheritdoc/>
        public AnalogTimelinesResponse.Item<BoolCondition>[] GetTimeline(EventsRequest eventsRequest, InventoryActive[] events, InventoryActive? prevEvent)
        {
            // prevEvent may be null, and the pair mapper handles that by returning Free.
            return _timelineHelper.GetTimeline<InventoryActive, BoolCondition>(eventsRequest, events, prevEvent, GetConditionByEventPair);
        }
        #region Private methods

        /// <summary> Get sensor condition </summary>
        /// <inheritdoc cref="ISpecificSensorConditionHelper.GetConditionByEvent{T, TCondition}"/>
        private BoolCondition GetConditionByEvent(InventoryActive? sens)
        {
            // A missing event gives Free rather than null, so callers always get a condition.
            return sens?.ActiveState ?? BoolCondition.Free;
        }

        /// <summary> Get sensor condition </summary>
        /// <inheritdoc cref="GetConditionByEventPair{T, TCondition}"/>
        private BoolCondition GetConditionByEventPair(InventoryActive? prev, InventoryActive? cur)
        {
            // A current event with Serial -1 supplies its own ActiveState for this step, e.g. cur
            // Serial -1 with ActiveState X gives X whatever prev holds.
            if (cur is not null && cur.Serial == -1)
            {
                return GetConditionByEvent(cur);
            }
            // Otherwise the previous event decides, and with no previous event the step is Free;
            // GetConditionByEvent(null) would also give Free.
            if (prev == null)
            {
                return BoolCondition.Free;
            }
            // E.g. cur Serial 5 and prev ActiveState X gives X.
            return GetConditionByEvent(prev);
        }
        #endregion
    }
}
