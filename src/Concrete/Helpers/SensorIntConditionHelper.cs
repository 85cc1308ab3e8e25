/*
 * Builds one condition entry per requested sensor type from a single repository lookup of the
 * latest events. Every listed type gets an entry even without data, but timing fields are filled
 * only when an event with a real time exists.
 */
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.Helpers;

public class SensorIntConditionHelper : ISensorIntConditionHelper
{
    private readonly ISensorIntRepository _repo;

    public SensorIntConditionHelper(
        ISensorIntRepository repo)
    {
        _repo = repo;
    }

    public async Task<Dictionary<int, HelmetConditionItemResponse<TCondition>>> GetAsync<TCondition, TEvent>(
        IGenericConditionRequest request,
        ISensorIntConditionHelper.GetConditionByEvent<TEvent, TCondition> getConditionByEvent)
        where TEvent : class, IInventorySensorInt, new()
    {
        var res = new Dictionary<int, HelmetConditionItemResponse<TCondition>>();
        // A null request or type list yields an empty dictionary rather than an error.
        if (request == null || request.TypesRange == null)
            return res;

        var sensorsEvents = await _repo.GetConditionAsync<TEvent>(request);

        foreach (var type in request.TypesRange)
        {
            var condition = sensorsEvents?.GetValueOrDefault(type);
            var item = new HelmetConditionItemResponse<TCondition>
            {
                Condition = getConditionByEvent(condition)
            };
            // A type listed twice simply overwrites its own key.
            res[type] = item;

            if (condition == null || condition.EventTime == DateTimeOffset.MinValue)
                continue;

            item.EventTime = condition.EventTime;
            item.ReceivedTime = condition.ReceivedTime;
            // Whole seconds from the event to the window end, truncated; an event at 10:00:00 and
            // To at 10:05:30 give 330.
            item.NoDataDuration = (int)request.To.Subtract(item.EventTime).TotalSeconds;
            item.Condition = getConditionByEvent(condition);
        }

        return res;
    }
}
