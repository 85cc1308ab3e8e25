/*
 * Runs each sensor and complex service against a ClickHouse database shared through the collection
 * fixture. Every test takes a fresh serial, so rows written by other tests never mix in. Rows are
 * stamped by At with a serial, an event time in minutes from T0 and a receive time one second
 * later, then queried through request builders that also take minutes. Condition results are
 * checked for value, times and no-data durations in seconds; timelines are flattened to condition,
 * from and to, and events to type and time. The last tests call the services' in-memory methods
 * directly to pin the rules the helpers keep.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Server.Helmets.Broker.SDK.Models.Responses.Customer;
using Server.Helmets.Query.Repository.Concrete;
using Server.Helmets.Query.Repository.Concrete.ComplexEvents;
using Server.Helmets.Query.Repository.Concrete.Db.Inventory;
using Server.Helmets.Query.Repository.Concrete.Helpers;
using Server.Helmets.Query.Repository.Concrete.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Lib.Geo.Concrete;
using Mem = Server.Helmets.Query.Repository.Concrete.Mem;
using Version = Server.Helmets.Query.Repository.Entities.Db.Inventory.Version;

namespace Server.Helmets.Query.Repository.Tests;

/// <summary>
/// Being in the ClickHouse collection, these tests share one fixture with the other tests in it,
/// and xUnit doesn't run them in parallel with each other.
/// </summary>
[Collection("ClickHouse")]
public class ServiceTests(ClickHouseFixture ch)
{
    /// <summary>
    /// Fixed base time so every expected time can be written as M(minute) and each duration worked
    /// out from minute differences.
    /// </summary>
    private static readonly DateTimeOffset T0 = new(2026, 1, 12, 8, 0, 0, TimeSpan.Zero);
    private readonly StateRepository _states = ch.States;
    /// <summary>
    /// Db, Cond and Line are properties, so each use builds a new instance; every Cond gets its own
    /// empty memory repository, so nothing cached by one service reaches another.
    /// </summary>
    private SpecificSensorsRepository Db => new(ch.Settings, _states);
    private SpecificSensorConditionHelper Cond => new(NullLogger<SpecificSensorConditionHelper>.Instance, Db, new Mem.SpecificSensorsRepository());
    private SpecificSensorTimelineHelper Line => new(Db);

    private static DateTimeOffset M(int minute) => T0.AddMinutes(minute);

    /// <summary>
    /// Sets serial and times on the given row and returns that same row, so it can wrap an object
    /// initializer; ReceivedTime is one second after EventTime, which is why expected received
    /// times read M(x).AddSeconds(1).
    /// </summary>
    private static T At<T>(T row, long serial, int minute) where T : InventorySpecific
    {
        (row.Serial, row.EventTime, row.ReceivedTime) = (serial, M(minute), M(minute).AddSeconds(1));
        return row;
    }

    private Task Put<T>(params T[] rows) where T : InventorySpecific, new() => _states.BulkInsertAsync(rows);
    /// <summary>
    /// Asks for the state at To; only the PPE test passes types here, to get one result per sensor
    /// type.
    /// </summary>
    private static ConditionRequest Cr(long serial, int minute, params int[] types) => new() { HelmetSerial = serial, To = M(minute), TypesRange = types };
    private static EventsRequest Er(long serial, int from, int to, params int[] types) => new() { Serial = serial, From = M(from), To = M(to), TypesRange = types };
    /// <summary>
    /// Metrics request for a single serial, used to load event rows before handing them to a
    /// service's GetEvents.
    /// </summary>
    private static MetricsRequest Mr(long serial, int from, int to) => new() { Serials = [serial], From = M(from), To = M(to) };

    /// <summary>
    /// Flattens timeline items to (condition, from, to) so a whole timeline can be compared in one
    /// assert.
    /// </summary>
    private static (T, DateTimeOffset, DateTimeOffset)[] Spans<T>(IEnumerable<AnalogTimelinesResponse.Item<T>> items) =>
        items.Select(x => (x.Condition, x.From, x.To)).ToArray();

    /// <summary>
    /// Reduces events to type and event time so whole event lists compare in one assert.
    /// </summary>
    private static (PublicEventType, DateTimeOffset)[] Kinds(IEnumerable<HelmetAnyTypeEventProperties> events) =>
        events.Select(x => (x.Type, x.EventTime)).ToArray();

    // ---- Sensor services (jobs 29-42) ----

    [Fact]
    public async Task Angle_LatestTilt_AndNoneOnceTheSensorIsDisabled()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventoryAngle { AngleTilt = 20, MetricsState = MetricsState.Valid }, s, 0),
            At(new InventoryAngle { AngleTilt = 40, MetricsState = MetricsState.Disabled }, s, 10));
        var service = new AngleService(new PutOnOffSettings(), Cond);

        var early = await service.GetConditionAsync(Cr(s, 5));
        // At minute 5 the latest row is the valid one from minute 0, five minutes old, so
        // NoDataDuration is 300 seconds; a valid reading gives int.MaxValue as the alarm delay.
        Assert.Equal((20, M(0), 300, int.MaxValue), (early.Condition, early.EventTime, early.NoDataDuration, early.AlarmNoDataDuration));
        // At minute 15 the disabled row from minute 10 is latest: it yields no tilt but still
        // reports its own event time.
        var late = await service.GetConditionAsync(Cr(s, 15));
        Assert.Equal((null, M(10)), (late.Condition, late.EventTime));
    }

    [Fact]
    public async Task Ble_LatestBeacon_AndNothingBeforeTheFirstRow()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventoryBluetooth { BluetoothName = "b1", LocationRadar = 5, MetricsState = MetricsState.Valid }, s, 0),
            At(new InventoryBluetooth { BluetoothName = "b2", LocationRadar = 7, LocationRssi = -60, LocationZ = 2, MetricsState = MetricsState.Valid }, s, 10));
        var service = new BleService(new BleSettings(), Cond);

        // The row at minute 10 wins over the one at 0; its LocationRadar 7 becomes the beacon
        // address, with name, RSSI and Z from the same row.
        var beacon = Assert.Single((await service.GetConditionAsync(Cr(s, 15))).Condition);
        Assert.Equal((7UL, "b2", -60, 2), (beacon.Address, beacon.Name, beacon.Rssi, beacon.Z));
        // At minute -5 no row exists yet, so there is neither a beacon nor a no-data duration.
        var none = await service.GetConditionAsync(Cr(s, -5));
        Assert.Equal((null, null), (none.Condition, none.NoDataDuration));
    }

    [Fact]
    public async Task DangerZone_EventsWithTheirComments_AndTheLastZoneNeverGoesStale()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventoryDangerZone { DangerZoneGeofenceId = 3, DangerZoneGeofenceName = "pit", LocationRadar = 9 }, s, 0),
            At(new InventoryDangerZone { DangerZoneGeofenceId = 4, DangerZoneGeofenceName = "crane" }, s, 10));
        // The comment has the second row's time and the Zone metrics, and only the second event
        // ends up carrying it.
        await ch.Comments.BulkInsertAsync([At(new Comment { Metrics = Metrics.Zone, Text = "seen" }, s, 10)]);
        var service = new DangerZoneService(Cond, _states);

        var events = await service.GetEventsAsync(Er(s, 0, 30));
        Assert.Equal([(PublicEventType.DangerZone, M(0)), (PublicEventType.DangerZone, M(10))], Kinds(events));
        Assert.Equal(((string)null, "seen"), (events[0].DangerZone.Comment, events[1].DangerZone.Comment));
        // The first row's LocationRadar comes out as the event's RadarId.
        Assert.Equal(("pit", 9L), (events[0].DangerZone.GeofenceName, events[0].DangerZone.RadarId));
        var condition = await service.GetConditionAsync(Cr(s, 120));
        // At minute 120 the last row from minute 10 is 110 minutes old, so NoDataDuration is 6600
        // seconds, yet the alarm delay stays int.MaxValue.
        Assert.Equal(("crane", 6600, int.MaxValue), (condition.Condition.GeofenceName, condition.NoDataDuration, condition.AlarmNoDataDuration));
        Assert.Null((await service.GetConditionAsync(Cr(s, -1))).Condition);
    }

    [Fact]
    public async Task Distance_MinimumValue_AndAnUnknownReadingKeepsItsTime()
    {
        var s = ClickHouseFixture.NewSerial();
        // DistanceMinValue 150 is also the smallest of the listed values 150 and 300.
        await Put(At(new InventoryDistance { DistanceMinValue = 150, DistanceValues = [150, 300], MetricsState = MetricsState.Valid }, s, 0),
            At(new InventoryDistance { MetricsState = MetricsState.Unknown }, s, 10));
        var service = new DistanceService(new PutOnOffSettings(), Cond);

        var known = await service.GetConditionAsync(Cr(s, 5));
        // The condition is the minimum distance, and a valid row gives no alarm delay.
        Assert.Equal((150, int.MaxValue), (known.Condition, known.AlarmNoDataDuration));
        var unknown = await service.GetConditionAsync(Cr(s, 20));
        // At minute 20 the unknown row still reports its time M(10) and is ten minutes old, so
        // NoDataDuration is 600 seconds.
        Assert.Equal((M(10), 600), (unknown.EventTime, unknown.NoDataDuration));
    }

    [Fact]
    public async Task Fall_EventsInTheRange_AndTheLastFallAsCondition()
    {
        var s = ClickHouseFixture.NewSerial();
        // The fall at minute 40 is outside both the 0 to 30 event range and the condition time 30,
        // so it shows up in neither result.
        await Put(At(new InventoryFall { FallDuration = 100 }, s, 0), At(new InventoryFall { FallDuration = 250 }, s, 10),
            At(new InventoryFall { FallDuration = 9 }, s, 40));
        var service = new FallService(Cond, _states);

        var events = await service.GetEventsAsync(Er(s, 0, 30));
        Assert.Equal([(PublicEventType.Fall, M(0)), (PublicEventType.Fall, M(10))], Kinds(events));
        Assert.Equal([100, 250], events.Select(x => x.Fall.Duration));
        // The condition at minute 30 takes the latest fall before it, from minute 10, with
        // duration 250.
        Assert.Equal(250, (await service.GetConditionAsync(Cr(s, 30))).Condition.Duration);
        Assert.Null((await service.GetConditionAsync(Cr(s, -1))).Condition);
    }

    [Fact]
    public async Task Gnss_PositionWithSatellitesAndKnownGeofences_AndTracksOnlyWherePointsAre()
    {
        var s = ClickHouseFixture.NewSerial();
        // Three GPS points at minutes 0, 5 and 10, with latitude rising by 0.001 each step; every
        // point lists geofence 5 and geofence 99.
        await Put([.. Enumerable.Range(0, 3).Select(i => At(new InventoryPoint
        {
            LocationSource = LocationSource.Gps, MetricsState = MetricsState.Valid, PointStatus = PointStatus.Move,
            LocationLat = 55.75 + i * 0.001, LocationLon = 37.61, LocationSpeed = 5000, LocationCourse = 90, LocationGeofences = [5, 99],
        }, s, i * 5))]);
        // Satellite info arrives separately at minute 9 and is merged into the position condition.
        await Put(At(new InventorySatInfo { SatInfoSatsUsed = 7, SatInfoSignal = 30, MetricsState = MetricsState.Valid }, s, 9));
        var geofences = new Mem.GeofencesRepository(NullLogger<Mem.GeofencesRepository>.Instance);
        // Only geofence 5 is known to the cache, so unknown id 99 drops out and unlisted geofence
        // 6 never appears.
        geofences.Set(new GeofenceListResponse { Data = [new() { Id = 5, CompanyId = 1, Name = "yard" }, new() { Id = 6, CompanyId = 1, Name = "gate" }] });
        var tracks = new TrackComplexFactory2(new TrackComplexSettings(), new WebMercatorProjectionService(),
            new Mem.CompaniesRepository(NullLogger<Mem.CompaniesRepository>.Instance),
            new Mem.CompanyHelmetsRepository(NullLogger<Mem.CompanyHelmetsRepository>.Instance),
            new Mem.HelmetsRepository(NullLogger<Mem.HelmetsRepository>.Instance));
        var service = new GnssService(new GnssSettings(), Db, geofences, Cond, tracks);

        var gps = (await service.GetConditionAsync(Cr(s, 12))).Condition;
        // At minute 12 the latest point is from minute 10, latitude 55.75 + 2 * 0.001 = 55.752;
        // the stored speed 5000 comes out as 5, and the satellite figures come from the row at
        // minute 9.
        Assert.Equal((5, 90, 55.752, 7, 30), (gps.Speed, gps.Course, gps.Point[0], gps.Sats, gps.SatsAvgSignal));
        Assert.Equal(["yard"], gps.Geofences.Select(x => x.Name));
        var track = await service.GetTracksAsync(Er(s, 0, 15));
        // All three points fall within minutes 0 to 15 and count as source points for the track.
        Assert.Equal(3, track.Stats.SrcPointsCount);
        Assert.NotEmpty(track.Features);
        // A period with no points gives a null track rather than an empty one.
        Assert.Null(await service.GetTracksAsync(Er(s, 200, 210)));
    }

    [Fact]
    public async Task OutOfRange_EventsWithTheirLimits_AndTheLastAsCondition()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventoryOutOfRange { PermissibleValueId = 1, PermissibleValueName = "CO", OutOfRangeValue = 60, OutOfRangeMaxValue = 50 }, s, 0),
            At(new InventoryOutOfRange { PermissibleValueId = 2, PermissibleValueName = "H2S", OutOfRangeValue = 2, OutOfRangeMinValue = 5, OutOfRangeMaxValue = 9 }, s, 10));
        var service = new OutOfRangeService(Cond, _states);

        var events = await service.GetEventsAsync(Er(s, 0, 30));
        Assert.Equal([(PublicEventType.OutOfRange, M(0)), (PublicEventType.OutOfRange, M(10))], Kinds(events));
        // Value and MaxValue come from OutOfRangeValue and OutOfRangeMaxValue, doubled from the
        // row's fields.
        Assert.Equal(("CO", 60d, 50d), (events[0].OutOfRange.PermissibleValueName, events[0].OutOfRange.Value, events[0].OutOfRange.MaxValue));
        var last = (await service.GetConditionAsync(Cr(s, 30))).Condition;
        // The condition at minute 30 is the last row, whose value 2 lies below its minimum 5.
        Assert.Equal((2, 2d, 5d, 9d), (last.PermissibleValueId, last.Value, last.MinValue, last.MaxValue));
        Assert.Null((await service.GetConditionAsync(Cr(s, -1))).Condition);
    }

    [Fact]
    public async Task Pressure_LatestValue_AndNoneForAnOpenOtherReading()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventoryPressure { PressureValue = 1013.25, MetricsState = MetricsState.Valid }, s, 0),
            At(new InventoryPressure { PressureValue = 990, MetricsState = MetricsState.OpenOther }, s, 10));
        var service = new PressureService(new PressureSettings(), Cond);

        // A valid reading comes back as the float 1013.25.
        Assert.Equal(1013.25f, (await service.GetConditionAsync(Cr(s, 5))).Condition);
        var open = await service.GetConditionAsync(Cr(s, 15));
        // An OpenOther reading gives no value but keeps its own time, and it doesn't raise the
        // no-data alarm.
        Assert.Equal((null, M(10), int.MaxValue), (open.Condition, open.EventTime, open.AlarmNoDataDuration));
    }

    [Fact]
    public async Task Restart_SystemRowsBecomeRestartEvents_AndTheLastIsTheCondition()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventorySystem { SystemSoftwareVersion = 1, MetricsState = MetricsState.Valid }, s, 0),
            At(new InventorySystem { SystemSoftwareVersion = 2, MetricsState = MetricsState.Valid }, s, 10));
        var service = new RestartService(Cond, _states);

        var events = await service.GetEventsAsync(Er(s, 0, 30));
        Assert.Equal([(PublicEventType.HelmetRestarted, M(0)), (PublicEventType.HelmetRestarted, M(10))], Kinds(events));
        // The system rows carry no reset cause, so every restart event reports Unknown.
        Assert.All(events, x => Assert.Equal(ResetCause.Unknown, x.Restart.Cause));
        var condition = await service.GetConditionAsync(Cr(s, 20));
        // At minute 20 the last restart from minute 10 is 600 seconds old.
        Assert.Equal((M(10), 600), (condition.EventTime, condition.NoDataDuration));
        Assert.Null((await service.GetConditionAsync(Cr(s, -1))).Condition);
    }

    [Fact]
    public async Task Shock_EventsWithThresholds_AndTheLastAsCondition()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventoryShock { ShockDuration = 120, ShockMaxAxel = 16, ShockThresholdNum = 2, ShockThresholdLevel = 300, ShockThresholdDuration = 50 }, s, 0),
            At(new InventoryShock { ShockDuration = 80, ShockThresholdNum = 1 }, s, 10));
        var service = new ShockService(Cond, _states);

        var events = await service.GetEventsAsync(Er(s, 0, 30));
        Assert.Equal([(PublicEventType.HelmetShock, M(0)), (PublicEventType.HelmetShock, M(10))], Kinds(events));
        var first = events[0].Shock;
        // The shock's threshold fields become the first entry of Thresholds, and ShockThresholdNum
        // 2 appears both as the shock's N and as that entry's N.
        Assert.Equal((120, 16, 2, 2, 300, 50), (first.Duration, first.MaxAxel, first.N, first.Thresholds[0].N, first.Thresholds[0].Axel, first.Thresholds[0].Duration));
        // The condition at minute 30 is the second shock, with duration 80.
        Assert.Equal(80, (await service.GetConditionAsync(Cr(s, 30))).Condition.Duration);
        Assert.Null((await service.GetConditionAsync(Cr(s, -1))).Condition);
    }

    [Fact]
    public async Task Sos_EventsWithComments_AndTheLastAsCondition()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventorySos(), s, 0), At(new InventorySos(), s, 10));
        await ch.Comments.BulkInsertAsync([At(new Comment { Metrics = Metrics.Sos, Text = "called" }, s, 0)]);
        var service = new SosService(Cond, _states);

        var events = await service.GetEventsAsync(Er(s, 0, 30));
        Assert.Equal([(PublicEventType.HelmetSos, M(0)), (PublicEventType.HelmetSos, M(10))], Kinds(events));
        // The comment is at minute 0, so only the first SOS event carries it.
        Assert.Equal(["called", null], events.Select(x => x.Sos.Comment));
        var condition = await service.GetConditionAsync(Cr(s, 5));
        // At minute 5 the condition is the SOS from minute 0, with its comment attached.
        Assert.Equal(("called", int.MaxValue), (condition.Condition.Comment, condition.AlarmNoDataDuration));
        Assert.Null((await service.GetConditionAsync(Cr(s, -1))).Condition);
    }

    [Fact]
    public async Task Temperature_NoneWhenOutOfRange_AndAnUnknownReadingGoesStalePastTheDelay()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventoryTemperature { TemperatureValue = 25, MetricsState = MetricsState.OutOfRange }, s, 0),
            At(new InventoryTemperature { TemperatureValue = 20, MetricsState = MetricsState.Unknown }, s, 10));
        var service = new TemperatureService(new TemperatureSettings(), Cond);

        var outOfRange = await service.GetConditionAsync(Cr(s, 5));
        // An OutOfRange state gives no temperature value, and no alarm delay either.
        Assert.Equal((null, int.MaxValue), (outOfRange.Condition, outOfRange.AlarmNoDataDuration));
        var unknown = await service.GetConditionAsync(Cr(s, 30));
        // At minute 30 the unknown row from minute 10 is twenty minutes old, 1200 seconds.
        Assert.Equal(1200, unknown.NoDataDuration);
    }

    [Fact]
    public async Task Timezone_StoredZoneForPastPeriods_CachedForRecentOnes_AndUtcWithoutRows()
    {
        // The second serial gets no rows, to check the fallback when nothing is stored.
        long s = ClickHouseFixture.NewSerial(), none = ClickHouseFixture.NewSerial();
        var repo = new ReferenceRepository<Timezone>(ch.Settings, ch.Repo, ch.Helper);
        await repo.BulkInsertAsync([At(new Timezone { OffsetMinutes = 180, OlsonName = "Europe/Moscow" }, s, 0),
            At(new Timezone { OffsetMinutes = 240, OlsonName = "Asia/Dubai" }, s, 30)]);
        var mem = new Mem.SpecificSensorsRepository();
        var service = new TimezoneService(repo, mem);

        // A request at minute 10 takes the stored row from minute 0, 600 seconds old.
        var past = await service.GetConditionAsync(Cr(s, 10));
        Assert.Equal((180, "Europe/Moscow", 600), (past.Condition.OffsetMinutes, past.Condition.OlsonName, past.NoDataDuration));
        // A request at the current time gets the latest row, from minute 30, and leaves it in the
        // memory cache, as the next assert shows.
        var now = await service.GetConditionAsync(new ConditionRequest { HelmetSerial = s, To = DateTimeOffset.UtcNow });
        Assert.Equal(240, now.Condition.OffsetMinutes);
        // The cache returns the minute 30 row even though this request's To is minute 0.
        Assert.Equal(M(30), mem.GetCondition<Timezone>(Cr(s, 0)).EventTime);
        var utc = await service.GetConditionAsync(new ConditionRequest { HelmetSerial = none, To = DateTimeOffset.UtcNow });
        // With no rows at all the zone falls back to UTC with offset 0 and no no-data duration.
        Assert.Equal((0, "UTC", null), (utc.Condition.OffsetMinutes, utc.Condition.OlsonName, utc.NoDataDuration));
        // The fallback is cached too, as an entry whose Serial is left at 0.
        Assert.Equal(0, mem.GetCondition<Timezone>(Cr(none, 0)).Serial);
    }

    [Fact]
    public async Task Version_StoredVersionForPastPeriods_CachedForRecentOnes_AndNoneWithoutRows()
    {
        long s = ClickHouseFixture.NewSerial(), none = ClickHouseFixture.NewSerial();
        var repo = new ReferenceRepository<Version>(ch.Settings, ch.Repo, ch.Helper);
        await repo.BulkInsertAsync([At(new Version { SoftwareVersion = 1, HardwareVersion = 3, SettingsVersion = 5 }, s, 0),
            At(new Version { SoftwareVersion = 2, HardwareVersion = 3, SettingsVersion = 6 }, s, 30)]);
        var mem = new Mem.SpecificSensorsRepository();
        var service = new VersionService(ch.Mapper, repo, mem);

        // Minute 10 lies between the two stored rows, so the first version is used.
        var past = (await service.GetConditionAsync(Cr(s, 10))).Condition;
        Assert.Equal((1u, 3u, 5u), (past.SoftwareVersion, past.HardwareVersion, past.SettingsVersion));
        // A request at the current time gets the later version, 2.
        Assert.Equal(2u, (await service.GetConditionAsync(new ConditionRequest { HelmetSerial = s, To = DateTimeOffset.UtcNow })).Condition.SoftwareVersion);
        // As with the timezone, the latest row is left in the memory cache.
        Assert.Equal(M(30), mem.GetCondition<Version>(Cr(s, 0)).EventTime);
        var empty = await service.GetConditionAsync(new ConditionRequest { HelmetSerial = none, To = DateTimeOffset.UtcNow });
        // With no rows there is no version, no no-data duration and no alarm delay.
        Assert.Equal((null, null, int.MaxValue), (empty.Condition, empty.NoDataDuration, empty.AlarmNoDataDuration));
    }

    // ---- Complex services (jobs 43-49) ----

    [Fact]
    public async Task Active_ConditionAndTimeline_WithAnUnknownState()
    {
        var s = ClickHouseFixture.NewSerial();
        await Put(At(new InventoryActive { ActiveState = BoolCondition.Busy }, s, 0), At(new InventoryActive { ActiveState = BoolCondition.Free }, s, 10),
            At(new InventoryActive { ActiveState = BoolCondition.Unknown }, s, 20));
        var service = new ActiveService(new PutOnOffSettings(), Cond, Line);

        // Before the first row the timeline shows Free from minute -5 to 0, and the last Unknown
        // item runs on to the end of the period at 30.
        Assert.Equal([(BoolCondition.Free, M(-5), M(0)), (BoolCondition.Busy, M(0), M(10)), (BoolCondition.Free, M(10), M(20)), (BoolCondition.Unknown, M(20), M(30))],
            Spans(await service.GetTimelineAsync(Er(s, -5, 30))));
        // At minute 15 the latest row is Free from minute 10, a known state, so there is no alarm
        // delay.
        var free = await service.GetConditionAsync(Cr(s, 15));
        Assert.Equal((BoolCondition.Free, int.MaxValue), (free.Condition, free.AlarmNoDataDuration));
        var unknown = await service.GetConditionAsync(Cr(s, 25));
        // At minute 25 the Unknown row from minute 20 is 300 seconds old.
        Assert.Equal((BoolCondition.Unknown, 300), (unknown.Condition, unknown.NoDataDuration));
    }

    [Fact]
    public async Task Charge_BatteryConditionTimelineAndEvents()
    {
        var s = ClickHouseFixture.NewSerial();
        // The second battery row has an unknown charge state, which makes the battery condition
        // empty later on.
        await Put(At(new InventoryBattery { BatteryState = ChargeState.Discharging, BatterySoc = 50, BatteryVoltageMv = 3800, BatteryAvgCurr = -100 }, s, 0),
            At(new InventoryBattery { BatteryState = ChargeState.Unknown, BatterySoc = 40 }, s, 10));
        // General helmet conditions come from their own rows, separate from the battery rows.
        await Put(At(new InventoryCondition { Condition = HelmetCondition.ChargeClose }, s, 0), At(new InventoryCondition { Condition = HelmetCondition.ChargeLow }, s, 10));
        // Charge event rows are a minute after the condition rows, so events from rows and events
        // from the timeline carry different times.
        await Put(At(new InventoryChargeEvents { Metrics = Metrics.ChargeOn }, s, 1), At(new InventoryChargeEvents { Metrics = Metrics.ChargeLow }, s, 11));
        await ch.Comments.BulkInsertAsync([At(new Comment { Metrics = Metrics.ChargeOn, Text = "dock 3" }, s, 1)]);
        var service = new ChargeService(new ChargeSettings(), Cond, Line);

        var battery = (await service.GetChargeConditionAsync(Cr(s, 5))).Condition;
        // The condition at minute 5 uses the row from minute 0: Volts is the stored 3800
        // unchanged, and Percent is the state of charge.
        Assert.Equal((3800f, 50f, 21600), (battery.Volts, battery.Percent, battery.TimeToLive));
        var unknown = await service.GetChargeConditionAsync(Cr(s, 20));
        // At minute 20 the latest battery row has an unknown state, so no battery condition comes
        // back.
        Assert.Null(unknown.Condition);
        // The common condition is read from the condition rows, where minute 10 gave ChargeLow.
        Assert.Equal(HelmetCondition.ChargeLow, (await service.GetCommonConditionAsync(Cr(s, 20))).Condition);
        var timeline = await service.GetTimelineAsync(Er(s, -5, 30));
        // Before the first condition row the timeline is Unknown, and ChargeLow lasts to the end
        // at 30.
        Assert.Equal([(HelmetCondition.Unknown, M(-5), M(0)), (HelmetCondition.ChargeClose, M(0), M(10)), (HelmetCondition.ChargeLow, M(10), M(30))], Spans(timeline));
        // ChargeClose at minute 0 is the first known item and gives no event, so only the change
        // to ChargeLow does.
        Assert.Equal([(PublicEventType.ChargeLow, M(10))], Kinds(service.GetEventsFromTimeline(timeline)));
        var rows = await _states.GetMetricsAsync<InventoryChargeEvents>(Mr(s, 0, 30));
        // GetEvents builds events from rows already loaded, taking the charge event rows at
        // minutes 1 and 11.
        var events = service.GetEvents(Er(s, 0, 30), rows);
        Assert.Equal([(PublicEventType.ChargeOn, M(1)), (PublicEventType.ChargeLow, M(11))], Kinds(events));
        // The comment at minute 1 on ChargeOn goes to the first event only.
        Assert.Equal(("dock 3", null), (events[0].ChargeOn.Comment, events[1].ChargeLow.Comment));
    }

    [Fact]
    public async Task Motion_TimelineStartsFromTheEarlierRow_AndNoRowGivesUnknown()
    {
        var s = ClickHouseFixture.NewSerial();
        // The Idle row at minute -10 lies before the period and sets the state the timeline opens
        // with at minute -5.
        await Put(At(new InventoryMotion { MotionState = MotionState.Idle }, s, -10), At(new InventoryMotion { MotionState = MotionState.Moving }, s, 0),
            At(new InventoryMotion { MotionState = MotionState.Idle }, s, 10));
        var service = new MotionService(new MotionSettings(), Cond, Line);

        Assert.Equal([(MotionState.Idle, M(-5), M(0)), (MotionState.Moving, M(0), M(10)), (MotionState.Idle, M(10), M(20))],
            Spans(await service.GetTimelineAsync(Er(s, -5, 20))));
        // At minute 5 the latest row is Moving from minute 0.
        Assert.Equal(MotionState.Moving, (await service.GetConditionAsync(Cr(s, 5))).Condition);
        var none = await service.GetConditionAsync(Cr(s, -20));
        // With no row before minute -20 the state is Unknown and there is no no-data duration.
        Assert.Equal((MotionState.Unknown, null), (none.Condition, none.NoDataDuration));
    }

    [Fact]
    public async Task Online_ConditionTimelineAndOnOffEvents()
    {
        var s = ClickHouseFixture.NewSerial();
        // Online, Disconnected and OutOfRange states are stored at minutes 0, 10 and 20.
        await Put(At(new InventoryOnline { OnlineState = OnlineStatus.Online }, s, 0), At(new InventoryOnline { OnlineState = OnlineStatus.Disconnected }, s, 10),
            At(new InventoryOnline { OnlineState = OnlineStatus.OutOfRange }, s, 20));
        await Put(At(new InventoryWentOnOff { Metrics = Metrics.WentOffline, LocationGeofences = [] }, s, 10),
            At(new InventoryWentOnOff { Metrics = Metrics.WentOnline, LocationGeofences = [] }, s, 25));
        await ch.Comments.BulkInsertAsync([At(new Comment { Metrics = Metrics.WentOnline, Text = "back" }, s, 25)]);
        var service = new OnlineService(new OnlineSettings(), Cond, Line);

        // The Online state is reported as Connected.
        Assert.Equal(OnlineCondition.Connected, (await service.GetConditionAsync(Cr(s, 5))).Condition);
        // At minute 25 the latest row is OutOfRange from minute 20, which is also reported as
        // Disconnected.
        Assert.Equal(OnlineCondition.Disconnected, (await service.GetConditionAsync(Cr(s, 25))).Condition);
        // Before the first row the condition is NoChange.
        Assert.Equal(OnlineCondition.NoChange, (await service.GetConditionAsync(Cr(s, -1))).Condition);
        var timeline = await service.GetTimelineAsync(Er(s, -5, 30));
        // Disconnected from minute 10 and the OutOfRange row at 20 merge into one Disconnected
        // item running to 30.
        Assert.Equal([(OnlineCondition.NoChange, M(-5), M(0)), (OnlineCondition.Connected, M(0), M(10)), (OnlineCondition.Disconnected, M(10), M(30))], Spans(timeline));
        // Connected at minute 0 is the first known item and gives no event, so only the drop at
        // minute 10 becomes HelmetOffline.
        Assert.Equal([(PublicEventType.HelmetOffline, M(10))], Kinds(service.GetEventsFromTimeline(timeline)));

        var rows = await _states.GetMetricsAsync<InventoryWentOnOff>(Mr(s, 0, 30));
        var events = service.GetEvents(Er(s, 0, 30), rows);
        // Events from the went-on/off rows give both the offline event at 10 and the online event
        // at 25.
        Assert.Equal([(PublicEventType.HelmetOffline, M(10)), (PublicEventType.HelmetOnline, M(25))], Kinds(events));
        // The comment at minute 25 belongs to WentOnline, so only the online event carries it.
        Assert.Equal((null, "back"), (events[0].Offline.Comment, events[1].Online.Comment));
    }

    [Fact]
    public async Task Orientation_TiltBandsInConditionAndTimeline_UnknownIsNoChange()
    {
        var s = ClickHouseFixture.NewSerial();
        // The last row at minute 25 has no MetricsState set, unlike the three valid ones before
        // it.
        await Put(At(new InventoryAngle { AngleTilt = 10, MetricsState = MetricsState.Valid }, s, 0), At(new InventoryAngle { AngleTilt = 90, MetricsState = MetricsState.Valid }, s, 10),
            At(new InventoryAngle { AngleTilt = 170, MetricsState = MetricsState.Valid }, s, 20), At(new InventoryAngle { AngleTilt = 170 }, s, 25));
        var service = new OrientationService(new OrientationSettings(), Cond, Line);

        // Tilt 10, 90 and 170 fall into Positive, Neutral and Negative under the default settings,
        // and the row at 25 opens a NoChange item.
        Assert.Equal([(OrientationCondition.Positive, M(0), M(10)), (OrientationCondition.Neutral, M(10), M(20)),
                (OrientationCondition.Negative, M(20), M(25)), (OrientationCondition.NoChange, M(25), M(30))],
            Spans(await service.GetTimelineAsync(Er(s, 0, 30))));
        // At minute 22 the latest row is the valid tilt 170 from minute 20.
        Assert.Equal(OrientationCondition.Negative, (await service.GetConditionAsync(Cr(s, 22))).Condition);
        var unknown = await service.GetConditionAsync(Cr(s, 30));
        // At minute 30 the latest row is the one at 25 without a valid state, reported as
        // NoChange.
        Assert.Equal(OrientationCondition.NoChange, unknown.Condition);
    }

    [Fact]
    public async Task Ppe_PerTypeConditionsTimelinesAndEvents()
    {
        var s = ClickHouseFixture.NewSerial();
        // Type 1 goes on at minute 0 and off at 10; type 2 was on from minute -10, and state 0 at
        // minute 5 reads as Unknown below.
        InventorySensorInt[] rows = [At(new InventorySensorInt { SensorIntType = 1, SensorIntState = (int)PpeStatus.On }, s, 0),
            At(new InventorySensorInt { SensorIntType = 1, SensorIntState = (int)PpeStatus.Off }, s, 10),
            At(new InventorySensorInt { SensorIntType = 2, SensorIntState = (int)PpeStatus.On }, s, -10),
            At(new InventorySensorInt { SensorIntType = 2, SensorIntState = 0 }, s, 5)];
        await Put(rows);
        var sensorInts = new SensorIntRepository(ch.Settings, _states);
        var line = Line;
        // The same timeline helper instance is passed to both the sensor timeline helper and the
        // service.
        var service = new PpeService(new PpeSettings(), new SensorIntConditionHelper(sensorInts), new SensorIntTimelineHelper(sensorInts, line), Cond, line);

        // Type 3 has no rows, yet it still gets an entry, so the result holds one key per
        // requested type.
        var conditions = await service.GetConditionAsync(Cr(s, 15, 1, 2, 3));
        // As for every other sensor, only a known state stops the no-data alarm.
        Assert.Equal([(1, PpeStatus.Off, 300, int.MaxValue), (2, PpeStatus.Unknown, 600, 360), (3, PpeStatus.Unknown, null, 360)],
            conditions.OrderBy(x => x.Key).Select(x => (x.Key, x.Value.Condition, x.Value.NoDataDuration, x.Value.AlarmNoDataDuration)));
        // Timelines come back keyed by type, for types 1 and 2.
        var timelines = await service.GetTimelinesAsync(Er(s, -5, 20, 1, 2));
        // Type 1 has no row before minute -5, so its timeline opens Unknown until the row at 0.
        Assert.Equal([(PpeStatus.Unknown, M(-5), M(0)), (PpeStatus.On, M(0), M(10)), (PpeStatus.Off, M(10), M(20))], Spans(timelines[1]));
        // Each type starts from its own earlier row: type 1 has none, type 2 was on.
        Assert.Equal([(PpeStatus.On, M(-5), M(5)), (PpeStatus.Unknown, M(5), M(20))], Spans(timelines[2]));
        // The same from rows already loaded, with no earlier row for type 1.
        var loaded = service.GetTimelines(Er(s, -5, 20, 1, 2), [rows[0], rows[1], rows[3]], [null, rows[2]]);
        // Building from rows already loaded has to match the database path item for item, for both
        // types.
        Assert.Equal([Spans(timelines[1]), Spans(timelines[2])], [Spans(loaded[1]), Spans(loaded[2])]);
        // The type passed as the second argument is stamped onto every event built from the
        // timeline.
        var ppeEvents = service.GetEventsFromTimeline(timelines[1], 1).ToArray();
        Assert.Equal([(PublicEventType.PpeOff, M(10))], Kinds(ppeEvents));
        Assert.Equal(1, ppeEvents[0].PpeType);
    }

    [Fact]
    public async Task PutOnOff_ConditionTimelineAndEvents()
    {
        var s = ClickHouseFixture.NewSerial();
        // The Busy row at minute -10 lies before the period and sets the opening state at minute
        // -5.
        await Put(At(new InventoryOn { OnState = BoolCondition.Busy }, s, -10), At(new InventoryOn { OnState = BoolCondition.Free }, s, 0),
            At(new InventoryOn { OnState = BoolCondition.Busy }, s, 10), At(new InventoryOn { OnState = BoolCondition.Unknown }, s, 20));
        await Put(At(new InventoryPutEvents { Metrics = Metrics.TakeOff, LocationGeofences = [] }, s, 0),
            At(new InventoryPutEvents { Metrics = Metrics.PutOn, LocationGeofences = [] }, s, 10));
        await ch.Comments.BulkInsertAsync([At(new Comment { Metrics = Metrics.TakeOff, Text = "break" }, s, 0)]);
        var service = new PutOnOffService(new PutOnOffSettings(), Cond, Line);

        // At minute 15 the latest row is Busy from minute 10.
        Assert.Equal(BoolCondition.Busy, (await service.GetConditionAsync(Cr(s, 15))).Condition);
        var unknown = await service.GetConditionAsync(Cr(s, 25));
        Assert.Equal(BoolCondition.Unknown, unknown.Condition);
        var timeline = await service.GetTimelineAsync(Er(s, -5, 30));
        Assert.Equal([(BoolCondition.Busy, M(-5), M(0)), (BoolCondition.Free, M(0), M(10)), (BoolCondition.Busy, M(10), M(20)), (BoolCondition.Unknown, M(20), M(30))],
            Spans(timeline));
        // Busy from minute -5 is the first known item and gives no event; the change to Free at 0
        // gives TakeOff and the return to Busy at 10 gives PutOn.
        Assert.Equal([(PublicEventType.TakeOff, M(0)), (PublicEventType.PutOn, M(10))], Kinds(service.GetEventsFromTimeline(timeline)));
        var rows = await _states.GetMetricsAsync<InventoryPutEvents>(Mr(s, 0, 30));
        // The put event rows give the same two events, and they also carry comments.
        var events = service.GetEvents(Er(s, 0, 30), rows);
        Assert.Equal([(PublicEventType.TakeOff, M(0)), (PublicEventType.PutOn, M(10))], Kinds(events));
        // The comment at minute 0 on TakeOff goes to the first event only.
        Assert.Equal(("break", null), (events[0].TakeOff.Comment, events[1].PutOn.Comment));
    }

    // ---- Rules the services rest on ----

    [Fact]
    public void ConditionHelper_NoData_RecentUnknownInterval_UnknownState_AndKnownState()
    {
        // These checks call the service's in-memory methods with rows built by hand, so nothing is
        // read from the database.
        var service = new MotionService(new MotionSettings(), Cond, Line);
        // Builds the condition at minute 10 from the given row.
        HelmetConditionItemResponse<MotionState> Get(InventoryMotion m) => service.GetCondition(Cr(1, 10), m);
        static (MotionState, DateTimeOffset, DateTimeOffset, int?, int) Of(HelmetConditionItemResponse<MotionState> r) =>
            (r.Condition, r.EventTime, r.ReceivedTime, r.NoDataDuration, r.AlarmNoDataDuration);

        // No row, or a row without a time: only the alarm delay is filled in.
        Assert.Equal((MotionState.Unknown, default(DateTimeOffset), default(DateTimeOffset), (int?)null, 360), Of(Get(null)));
        // A row built without At has no event time, so it gives the same result as no row, even
        // with a known state.
        Assert.Equal((MotionState.Unknown, default(DateTimeOffset), default(DateTimeOffset), (int?)null, 360), Of(Get(new InventoryMotion { MotionState = MotionState.Moving })));
        // Unknown reported within a short interval: the previous report's times, the interval as the delay.
        var recent = At(new InventoryMotion { MotionState = MotionState.Moving, UnknownInterval = 90, PrevEventTime = M(5), PrevReceivedTime = M(6) }, 1, 9);
        // The row at minute 9 carries an unknown interval of 90 seconds; the result takes the
        // previous report's times, so NoDataDuration is measured from minute 5 to 10, 300 seconds,
        // and the alarm delay is the interval 90.
        Assert.Equal((MotionState.Moving, M(5), M(6), (int?)300, 90), Of(Get(recent)));
        // An unknown state keeps its own times and the alarm delay; a known one never alarms.
        Assert.Equal((MotionState.Unknown, M(8), M(8).AddSeconds(1), (int?)120, 360), Of(Get(At(new InventoryMotion(), 1, 8))));
        // Both this row and the unknown one before it are from minute 8, two minutes before the
        // request, so NoDataDuration is 120 seconds.
        Assert.Equal((MotionState.Idle, M(8), M(8).AddSeconds(1), (int?)120, int.MaxValue), Of(Get(At(new InventoryMotion { MotionState = MotionState.Idle }, 1, 8))));
    }

    [Fact]
    public void TimelineHelper_SplitsOnConditionChanges_AndSeedsFromTheEarlierRowOrTheFirstRow()
    {
        var service = new MotionService(new MotionSettings(), Cond, Line);
        InventoryMotion Row(MotionState state, int minute) => At(new InventoryMotion { MotionState = state }, 1, minute);
        // Every timeline here covers minutes 0 to 30 for serial 1.
        var request = Er(1, 0, 30);

        // No rows: one item over the period, from the earlier row or, without one, from nothing.
        Assert.Equal([(MotionState.Moving, M(0), M(30))], Spans(service.GetTimeline(request, [], Row(MotionState.Moving, -10))));
        // Null rows and a null earlier row are accepted and give a single Unknown item.
        Assert.Equal([(MotionState.Unknown, M(0), M(30))], Spans(service.GetTimeline(request, null, null)));
        // Equal neighbours merge; a row at From leaves no gap before it.
        Assert.Equal([(MotionState.Moving, M(0), M(10)), (MotionState.Idle, M(10), M(30))],
            Spans(service.GetTimeline(request, [Row(MotionState.Moving, 0), Row(MotionState.Moving, 5), Row(MotionState.Idle, 10)], null)));
        // A known first row after From opens with an item of no condition; an unknown first row opens the timeline itself.
        Assert.Equal([(MotionState.Unknown, M(0), M(2)), (MotionState.Idle, M(2), M(30))], Spans(service.GetTimeline(request, [Row(MotionState.Idle, 2)], null)));
        // The Unknown row at minute 2 starts the timeline at 2 rather than at From, leaving
        // minutes 0 to 2 uncovered.
        Assert.Equal([(MotionState.Unknown, M(2), M(5)), (MotionState.Idle, M(5), M(30))],
            Spans(service.GetTimeline(request, [Row(MotionState.Unknown, 2), Row(MotionState.Idle, 5)], null)));
    }

    [Fact]
    public void TimelineHelper_GeofenceFilter_SplitsOnGeofenceChanges_AndKeepsTheItemsInTheGeofence()
    {
        var service = new MotionService(new MotionSettings(), Cond, Line);
        // Geofence lists per minute: 0 has [1], 5 has [1, 2], 8 has [2, 1], 10 has [3], 15 has
        // [1]; every row is Moving.
        InventoryMotion[] rows = [.. new[] { (0, new[] { 1 }), (5, [1, 2]), (8, [2, 1]), (10, [3]), (15, [1]) }
            .Select(x => At(new InventoryMotion { MotionState = MotionState.Moving, LocationGeofences = x.Item2 }, 1, x.Item1))];

        var inside = service.GetTimeline(new EventsRequest { Serial = 1, From = M(0), To = M(30), GeofenceId = 1 }, rows, null);
        // With geofence 1 the rows at 5 and 8 hold the same set in a different order and form one
        // item from 5 to 10; the row at 10 has left geofence 1, so nothing covers minutes 10 to
        // 15.
        Assert.Equal([(MotionState.Moving, M(0), M(5)), (MotionState.Moving, M(5), M(10)), (MotionState.Moving, M(15), M(30))], Spans(inside));
        // The merged item keeps the geofences in the order of its first row, [1, 2].
        Assert.Equal([[1], [1, 2], [1]], inside.Select(x => x.Geofences));
        // Without a geofence the same rows make one item with no geofences.
        var all = Assert.Single(service.GetTimeline(Er(1, 0, 30), rows, null));
        // Without a geofence every row is Moving, so all five merge into one item over the whole
        // period.
        Assert.Equal((M(0), M(30), 0), (all.From, all.To, all.Geofences.Length));
    }

    [Fact]
    public void EventsFromTimeline_SkipTheUnknownConditionAndTheFirstKnownItem()
    {
        var online = new OnlineService(new OnlineSettings(), Cond, Line);
        var ppe = new PpeService(new PpeSettings(), null, null, Cond, Line);
        // Each item starts at minute i, with its received time one second later; To is left unset
        // because events use only the start.
        static AnalogTimelinesResponse.Item<T>[] Items<T>(params T[] conditions) =>
            [.. conditions.Select((c, i) => new AnalogTimelinesResponse.Item<T> { Condition = c, From = M(i), FromReceived = M(i).AddSeconds(1) })];

        var events = online.GetEventsFromTimeline(Items(OnlineCondition.NoChange, OnlineCondition.Connected, OnlineCondition.NoChange,
            OnlineCondition.Disconnected, OnlineCondition.NoChange, OnlineCondition.Disconnected, OnlineCondition.Connected)).ToArray();
        // Connected at minute 1 is the first known item and gives no event; NoChange items are
        // skipped, so the Disconnected at 5 repeats the one at 3 and gives nothing, leaving
        // offline at 3 and online at 6.
        Assert.Equal([(PublicEventType.HelmetOffline, M(3)), (PublicEventType.HelmetOnline, M(6))], Kinds(events));
        // The event's received time comes from the item's FromReceived.
        Assert.Equal(M(3).AddSeconds(1), events[0].ReceivedTime);
        // Connected, then NoChange, then Connected again is never a change of known state, so no
        // events come out.
        Assert.Empty(online.GetEventsFromTimeline(Items(OnlineCondition.Connected, OnlineCondition.NoChange, OnlineCondition.Connected)));
        // A null timeline gives an empty result rather than an exception.
        Assert.Empty(online.GetEventsFromTimeline(null));
        // Off is the first known item and Unknown is skipped, so only On at minute 2 gives an
        // event, stamped with PPE type 7.
        Assert.Equal([(PublicEventType.PpeOn, M(2), 7)], ppe.GetEventsFromTimeline(Items(PpeStatus.Off, PpeStatus.Unknown, PpeStatus.On), 7)
            .Select(x => (x.Type, x.EventTime, x.PpeType)));
    }
}
