/*
 * Turns the newest stored event of one specific sensor into a condition response, choosing
 * timestamps and the no-data alarm threshold from the event's unknown-state data. GetAsync reads
 * from the database repository and passes the result to Get, which callers can also use with an
 * event already loaded. Separately, Start runs as a background loop that empties the in-memory
 * repository's cache once a minute until cancelled.
 */
using Microsoft.Extensions.Logging;
using Server.Helmets.Query.Repository.Abstract;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.Helpers;

public class SpecificSensorConditionHelper : ISpecificSensorConditionHelper, IProcess
{
    private readonly ILogger<SpecificSensorConditionHelper> _logger;
    private readonly ISpecificSensorsRepository _dbRepo;
    private readonly Abstract.Mem.ISpecificSensorsRepository _memRepo;

    public SpecificSensorConditionHelper(
        ILogger<SpecificSensorConditionHelper> logger,
        ISpecificSensorsRepository dbRepo, 
        Abstract.Mem.ISpecificSensorsRepository memRepo)
    {
        _logger = logger;
        _dbRepo = dbRepo;
        _memRepo = memRepo;
    }

    public async Task<HelmetConditionItemResponse<TCondition>> GetAsync<TCondition, TEvent>(
        ISpecificConditionRequest request, int alarmDelay,
        ISpecificSensorConditionHelper.GetConditionByEvent<TEvent, TCondition> getConditionByEvent)
        where TEvent : class, IInventorySpecificMetrics, IInventoryUnknownState, new()
    {
        var sensor = await GetCondition<TEvent>(request);

        return Get(request, sensor, alarmDelay, getConditionByEvent);
    }
    
    public HelmetConditionItemResponse<TCondition> Get<TCondition, TEvent>(
        ISpecificConditionRequest request, TEvent sensor, 
        int alarmDelay,
        ISpecificSensorConditionHelper.GetConditionByEvent<TEvent, TCondition> getConditionByEvent)
        where TEvent : class, IInventorySpecificMetrics, IInventoryUnknownState, new()
    {
        // Starts from the caller's alarm delay; only the unknown-interval and known-state branches
        // replace it.
        var res = new HelmetConditionItemResponse<TCondition>
        {
            AlarmNoDataDuration = alarmDelay
        };
        // Without a real event only AlarmNoDataDuration is set; times, durations and Condition
        // stay at their defaults.
        if(sensor == null || sensor.EventTime == DateTimeOffset.MinValue)
            return res;
        
        // An UnknownInterval of -1 means none; any other value takes this branch and uses the
        // previous event's times.
        if (sensor.UnknownInterval != -1)
        {
            // state is reported as unknown inside short interval,
            // we cannot trust state in this case
            res.EventTime = sensor.PrevEventTime;
            res.ReceivedTime = sensor.PrevReceivedTime;
            res.AlarmNoDataDuration = sensor.UnknownInterval;
        }
        else if (sensor.IsUnknown())
        {
            // any report with unknown state degrades to `no data`
            res.EventTime = sensor.EventTime;
            res.ReceivedTime = sensor.ReceivedTime;
        }
        else
        {
            // any report with non-unknown state marks sensor as `alive`
            res.EventTime = sensor.EventTime;
            res.ReceivedTime = sensor.ReceivedTime;
            // A sensor reporting a known state gets int.MaxValue, the largest threshold the field
            // can hold.
            res.AlarmNoDataDuration = int.MaxValue;
        }
        // Measured from whichever EventTime was chosen above, so in the unknown-interval branch it
        // counts from the previous event.
        res.NoDataDuration = (int)request.To.Subtract(res.EventTime).TotalSeconds;
            
        res.Condition = getConditionByEvent(sensor);

        return res;
    }

    private async Task<TEvent> GetCondition<TEvent>(ISpecificConditionRequest request)
        where TEvent : class, IInventorySpecificMetrics, new()
    {
        var events = await _dbRepo.GetConditionAsync<TEvent>(request);

        // Only the first returned event is used; a null or empty result yields null.
        var sensor = events?.FirstOrDefault();
        return sensor;
    }

    public async Task Start(CancellationToken token)
    {
        while (!token.IsCancellationRequested)
        {
            // The delay comes first, so the first clear happens a minute after start; cancellation
            // during the wait throws out of the loop instead of being caught below.
            await Task.Delay(TimeSpan.FromMinutes(1), token);
            try
            {
                _memRepo.ClearCache();
            }
            catch (Exception error)
            {
                // A failed clear is logged and the loop keeps running.
                _logger.LogError(error, "");
            }
        }
    }
}
