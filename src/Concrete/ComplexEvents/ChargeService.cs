/*
 * Maps stored battery, condition and charge-event records for a helmet into response models by
 * passing per-type selector callbacks to two injected helpers. The condition helper builds
 * current-state responses, and the timeline helper builds state timelines and the events derived
 * from them. The class keeps no state of its own beyond its settings and helpers. Its own logic is
 * in the selectors: turning a battery reading into voltage, percent and remaining time, choosing
 * which record of a pair supplies a timeline state, and mapping conditions and raw metrics to
 * public event types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Helmets.Query.Repository.Abstract.ComplexEvents;

namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents;

public class ChargeService : IChargeService
{
    private readonly ChargeSettings _settings;
    private readonly ISpecificSensorConditionHelper _conditionHelper;
    private readonly ISpecificSensorTimelineHelper _timelineHelper;

    public ChargeService(ChargeSettings settings,
        ISpecificSensorConditionHelper conditionHelper,
        ISpecificSensorTimelineHelper timelineHelper)
    {
        _settings = settings;
        _conditionHelper = conditionHelper;
        _timelineHelper = timelineHelper;
    }

    #region Battery

    public async Task<HelmetConditionItemResponse<ChargeSensorResponse>> GetChargeConditionAsync(ConditionRequest request)
    {
        // Both battery overloads pass the configured AlarmDelay and the same selector, which
        // yields null for a missing record or a record whose battery state is Unknown.
        return await _conditionHelper.GetAsync<ChargeSensorResponse, InventoryBattery>(request, _settings.AlarmDelay, GetChargeConditionByEvent);
    }

    public HelmetConditionItemResponse<ChargeSensorResponse>
        GetChargeCondition(ConditionRequest request, InventoryBattery sensor)
    {
        return _conditionHelper.Get(request, sensor, _settings.AlarmDelay, GetChargeConditionByEvent);
    }

    #endregion

    #region Condition

    public Task<HelmetConditionItemResponse<HelmetCondition>> GetCommonConditionAsync(ConditionRequest request)
    {
        return _conditionHelper.GetAsync<HelmetCondition, InventoryCondition>(request, _settings.AlarmDelay, GetConditionByEvent);
    }

    public HelmetConditionItemResponse<HelmetCondition> GetCommonCondition(ConditionRequest request,
        InventoryCondition sensor)
    {
        return _conditionHelper.Get(request, sensor, _settings.AlarmDelay, GetConditionByEvent);
    }

    #endregion

    #region Events

    public HelmetAnyTypeEventProperties[] GetEvents(EventsRequest eventsRequests,
        IEnumerable<InventoryChargeEvents> events)
    {
        var list = new List<HelmetAnyTypeEventProperties>();
        // A null sequence yields an empty array, never null.
        if (events == null)
            return list.ToArray();
        foreach (var inventoryEvent in events)
        {
            var helmetEvent = new HelmetAnyTypeEventProperties
            {
                EventTime = inventoryEvent.EventTime,
                ReceivedTime = inventoryEvent.ReceivedTime
            };
            // Only the ChargeOn, ChargeOff and ChargeLow metrics are kept. Any other metric
            // reaches continue, which skips the Add and moves to the next record, so the output
            // can be shorter than the input.
            switch (inventoryEvent.Metrics)
            {
                case Metrics.ChargeOn:
                    helmetEvent.Type = PublicEventType.ChargeOn;
                    helmetEvent.ChargeOn = new ChargeOnResponse { Comment = inventoryEvent.Comment };
                    break;
                case Metrics.ChargeOff:
                    helmetEvent.Type = PublicEventType.ChargeOff;
                    helmetEvent.ChargeOff = new ChargeOffResponse { Comment = inventoryEvent.Comment };
                    break;
                case Metrics.ChargeLow:
                    helmetEvent.Type = PublicEventType.ChargeLow;
                    helmetEvent.ChargeLow = new ChargeLowResponse { Comment = inventoryEvent.Comment };
                    break;
                default:
                    continue;
            }

            list.Add(helmetEvent);
        }

        return list.ToArray();
    }

    #endregion
    
    #region Timelines

    public IEnumerable<HelmetAnyTypeEventProperties> GetEventsFromTimeline(IEnumerable<AnalogTimelinesResponse.Item<HelmetCondition>> timeline)
    {
        // Unknown is given to the helper as the starting condition, and states are compared by
        // plain equality.
        return _timelineHelper.GetEventsFromTimeline(timeline, HelmetCondition.Unknown, CompareConditions, GetPublicEventType);
    }

    private PublicEventType GetPublicEventType(HelmetCondition item)
    {
        // ChargeClose is reported as ChargeOn and ChargeLow as ChargeLow; every other condition,
        // Unknown included, falls to ChargeOff.
        return item switch
        {
            HelmetCondition.ChargeLow => PublicEventType.ChargeLow,
            HelmetCondition.ChargeClose => PublicEventType.ChargeOn,
            _ => PublicEventType.ChargeOff
        };
    }

    private bool CompareConditions(HelmetCondition condition1, HelmetCondition condition2)
    {
        return condition1 == condition2;
    }

    public Task<AnalogTimelinesResponse.Item<HelmetCondition>[]> GetTimelineAsync(EventsRequest eventsRequest)
    {
        return _timelineHelper.GetTimelineAsync<InventoryCondition, HelmetCondition>(eventsRequest, GetConditionByEventPair);
    }

    public AnalogTimelinesResponse.Item<HelmetCondition>[] GetTimeline(EventsRequest eventsRequest,
        InventoryCondition[] events,
        InventoryCondition prevEvent)
    {
        return _timelineHelper.GetTimeline(eventsRequest, events, prevEvent, GetConditionByEventPair);
    }

    #endregion

    #region State Helpers

    private HelmetCondition GetConditionByEvent(InventoryCondition evn)
    {
        // A null record maps to Unknown.
        return evn?.Condition ?? HelmetCondition.Unknown;
    }

    /// <summary>
    /// When the current record has Serial -1, its own condition is used. Otherwise the previous
    /// record supplies the state, and with no previous record the result is Unknown. Example: prev
    /// with ChargeLow and cur with Serial 5 gives ChargeLow; cur with Serial -1 and ChargeClose
    /// gives ChargeClose.
    /// </summary>
    public HelmetCondition GetConditionByEventPair(InventoryCondition prev, InventoryCondition cur)
    {
        if (cur is { Serial: -1 })
            return GetConditionByEvent(cur);
        if (prev == null) return HelmetCondition.Unknown;
        return GetConditionByEvent(prev);
    }

    private ChargeSensorResponse GetChargeConditionByEvent(InventoryBattery evn)
    {
        // A missing record or an Unknown battery state gives a null payload rather than a zeroed
        // one.
        if (evn == null)
            return null;
        if (evn.BatteryState == ChargeState.Unknown)
            return null;
        // TimeToLive is nonzero only when BatteryAvgCurr is negative, and then it scales
        // MaxMinutesToLive times 60 by the state of charge. With MaxMinutesToLive 600 and
        // BatterySoc 50 it is 600 * 60 * 50 / 100 = 18000; with a zero or positive average current
        // it is 0.
        ChargeSensorResponse sensor = new()
        {
            Volts = (float)evn.BatteryVoltageMv,
            Percent = (float)evn.BatterySoc,
            TimeToLive = evn.BatteryAvgCurr < 0 ? _settings.MaxMinutesToLive * 60 * evn.BatterySoc / 100 : 0
        };
        return sensor;
    }

    #endregion

    /// <summary>
    /// The ChargeOn, ChargeOff and ChargeLow overloads pass int.MaxValue instead of the configured
    /// AlarmDelay. Their selectors copy only the record's Comment and return null when the record
    /// is null.
    /// </summary>
    public HelmetConditionItemResponse<ChargeOnResponse> GetCondition(ConditionRequest request, InventoryChargeOn sensor)
    {
        return _conditionHelper.Get(request, sensor, int.MaxValue, GetConditionByEvent);
    }

    private static ChargeOnResponse GetConditionByEvent(InventoryChargeOn sensor)
    {
        if (sensor != null)
        {
            return new ChargeOnResponse
            {
                Comment = sensor.Comment
            };
        }

        return null;
    }

    public HelmetConditionItemResponse<ChargeOffResponse> GetCondition(ConditionRequest request, InventoryChargeOff sensor)
    {
        return _conditionHelper.Get(request, sensor, int.MaxValue, GetConditionByEvent);
    }

    private static ChargeOffResponse GetConditionByEvent(InventoryChargeOff sensor)
    {
        if (sensor != null)
        {
            return new ChargeOffResponse
            {
                Comment = sensor.Comment
            };
        }

        return null;
    }

    public HelmetConditionItemResponse<ChargeLowResponse> GetCondition(ConditionRequest request, InventoryChargeLow sensor)
    {
        return _conditionHelper.Get(request, sensor, int.MaxValue, GetConditionByEvent);
    }

    private static ChargeLowResponse GetConditionByEvent(InventoryChargeLow sensor)
    {
        if (sensor != null)
        {
            return new ChargeLowResponse
            {
                Comment = sensor.Comment
            };
        }

        return null;
    }
}
