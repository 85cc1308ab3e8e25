/*
 * Integration tests that run the query repositories against a live ClickHouse database held by a
 * shared fixture. Each test writes rows through a repository's bulk insert, or through the Insert
 * helper for tables the library only reads, then reads them back with the method under test. Every
 * test takes new serials from the fixture and filters by them, and tests whose queries have no
 * serial filter use their own base date. Times are minute offsets from a fixed instant, so each
 * expected result can be traced back to the offsets in the inserts. The assertions pin down which
 * range ends are inclusive, row order, grouping, and which requests are rejected.
 */
using Server.Helmets.Query.Repository.Concrete.Db;
using Server.Helmets.Query.Repository.Concrete.Db.Inventory;
using Server.Helmets.Query.Repository.Concrete.Db.Report;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Entities.Db.Report;
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using InvVersion = Server.Helmets.Query.Repository.Entities.Db.Inventory.Version;

namespace Server.Helmets.Query.Repository.Tests;

/// <summary>
/// Tests in this xUnit collection share one ClickHouseFixture, passed in through the primary
/// constructor, and xUnit does not run them in parallel with each other.
/// </summary>
[Collection("ClickHouse")]
public class StorageTests(ClickHouseFixture ch)
{
    /// <summary>
    /// Base instant in UTC; M(n) and the builders place every row a whole number of minutes after
    /// it.
    /// </summary>
    private static readonly DateTimeOffset T0 = new(2026, 1, 10, 8, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// Each call returns a serial from the fixture, and tests call it once for every serial they
    /// need.
    /// </summary>
    private static long New() => ClickHouseFixture.NewSerial();
    private static DateTimeOffset M(int minute) => T0.AddMinutes(minute);

    /// <summary>
    /// ReceivedTime is one second after EventTime, which the ReceivedTime filters and the
    /// round-trip check on ReceivedTime rely on. With no geofences passed, LocationGeofences is an
    /// empty array.
    /// </summary>
    private static InventoryBattery Battery(long serial, int minute, byte soc, params int[] geofences) => new()
    {
        Serial = serial, EventTime = T0.AddMinutes(minute), ReceivedTime = T0.AddMinutes(minute).AddSeconds(1),
        BatteryState = ChargeState.Discharging, BatterySoc = soc, BatteryVoltageMv = 3900, BatteryAvgCurr = -200, LocationGeofences = geofences,
    };

    /// <summary>
    /// Sensor reading whose received time equals its event time; type and state are the only values
    /// that vary between rows.
    /// </summary>
    private static InventorySensorInt Ppe(long serial, int minute, int type, int state) =>
        new() { Serial = serial, EventTime = M(minute), ReceivedTime = M(minute), SensorIntType = type, SensorIntState = state };

    /// <summary>Writes rows into a table the library only reads.</summary>
    internal static async Task Insert<T>(ClickHouseFixture ch, string table, params T[] rows) where T : class, new()
    {
        // Opens a connection from the fixture settings, which is disposed when the method returns,
        // and writes through the shared repository's bulk insert.
        using var conn = ClickhouseConnection.GetConnection(ch.Settings);
        await ch.Repo.BulkInsertAsync(conn, table, rows, []);
    }

    /// <summary>
    /// Tests give each row its own BatterySoc, so the ordered list of values shows which rows came
    /// back and in what order.
    /// </summary>
    private static async Task Socs(Task<IEnumerable<InventoryBattery>> rows, params int[] expected) =>
        Assert.Equal(expected, (await rows).Select(x => (int)x.BatterySoc));

    [Fact]
    public async Task StateRows_AreWrittenInBulk_AndReadBackBySerialAndTimeRange()
    {
        long serial = New(), other = New();
        var states = ch.States;
        // Rows at minutes 0, 10, 20 and 90 for serial, plus one for other at minute 10.
        await states.BulkInsertAsync([Battery(serial, 0, 90), Battery(serial, 10, 80), Battery(serial, 20, 70), Battery(serial, 90, 10), Battery(other, 10, 50)]);

        // Range T0 to minute 30 with only serial: the minute-90 row and other's row must be left
        // out.
        var rows = (await states.GetMetricsAsync<InventoryBattery>(new MetricsRequest
        {
            Serials = [serial], From = T0, To = T0.AddMinutes(30),
        })).ToArray();

        // Values 90, 80, 70 come from minutes 0, 10 and 20, in ascending event time.
        Assert.Equal([90, 80, 70], rows.Select(x => (int)x.BatterySoc));
        // The Metrics value is read back as Battery even though the builder never sets it.
        Assert.All(rows, x => Assert.Equal((serial, ChargeState.Discharging, Metrics.Battery), (x.Serial, x.BatteryState, x.Metrics)));
        // The second row keeps the one-second gap between event and received time.
        Assert.Equal(T0.AddMinutes(10).AddSeconds(1), rows[1].ReceivedTime);
    }

    /// <summary>
    /// Serial is typed object so that a string can be sent to the Int64 column and make the insert
    /// fail.
    /// </summary>
    private class SerialRow { public object Serial { get; set; } }

    [Fact]
    public async Task BulkInsert_ThatFails_Throws_AndWritesNoBatchTwice()
    {
        long s = New();

        // The last row's serial doesn't fit the Int64 column, so its batch fails after the first one is written.
        SerialRow[] rows = [.. Enumerable.Range(0, 100_000).Select(_ => new SerialRow { Serial = s }), new SerialRow { Serial = "x" }];
        // ThrowsAnyAsync accepts any exception type, since the test only needs the failure to
        // surface.
        await Assert.ThrowsAnyAsync<Exception>(() => Insert(ch, "inventory.Comment", rows));
        // Exactly 100,000 rows, not 200,000: the batch that was stored before the failure was not
        // stored a second time.
        Assert.Equal([100_000L], await ch.States.QueryAsync("SELECT count() FROM inventory.Comment WHERE Serial={serial:Int64}", new() { ["serial"] = s }));

        // A lone bad row fails every try, and the insert does not pass as written.
        await Assert.ThrowsAnyAsync<Exception>(() => Insert(ch, "inventory.Comment", new SerialRow { Serial = "x" }));
    }

    [Fact]
    public async Task LastMetrics_GiveTheNewestRowPerSerialInTheRange()
    {
        long a = New(), b = New(), c = New();
        var states = ch.States;
        // Serial a has rows at minutes 0, 20 and 90; b at 5 and 10; c at 15.
        await states.BulkInsertAsync([Battery(a, 0, 90), Battery(a, 20, 70), Battery(a, 90, 5), Battery(b, 5, 65), Battery(b, 10, 60), Battery(c, 15, 40)]);

        // Only a and b are requested, in the window T0 to minute 30.
        var rows = await states.GetLastMetricsAsync<InventoryBattery>(new MetricsRequest { Serials = [a, b], From = T0, To = M(30) });

        // For a, the newest row in range is minute 20 (SoC 70), because minute 90 is outside; for
        // b it is minute 10 (SoC 60). c is absent.
        Assert.Equal([(a, 70, M(20)), (b, 60, M(10))], rows.Select(x => (x.Serial, (int)x.BatterySoc, x.EventTime)));
    }

    [Fact]
    public async Task MetricsExist_NearATime_AndNextAndPreviousRowsAreFound()
    {
        long s = New(), other = New();
        var states = ch.States;
        await states.BulkInsertAsync([Battery(s, 0, 90), Battery(s, 10, 80), Battery(s, 20, 70), Battery(other, 15, 50)]);

        // The check matches on serial and event time; the probe row's SoC of 0 does not matter.
        Assert.True(await states.MetricsExistsAsync(Battery(s, 10, 0)));
        // No row exists at minute 11.
        Assert.False(await states.MetricsExistsAsync(Battery(s, 11, 0)));
        // With -60_000 passed, the minute-11 probe finds the minute-10 row, which is 60,000 ms
        // earlier.
        Assert.True(await states.MetricsExistsAsync(Battery(s, 11, 0), -60_000));
        // A temperature row at the same serial and time is not found, so existence is checked per
        // metric type.
        Assert.False(await states.MetricsExistsAsync(new InventoryTemperature { Serial = s, EventTime = M(10) }));
        // Next after minute 10 is minute 20 (SoC 70), and previous is minute 0 (SoC 90); the row
        // at the given time is not returned.
        await Socs(states.GetNextMetricsAsync<InventoryBattery>(s, M(10)), 70);
        await Socs(states.GetPrevMetricsAsync<InventoryBattery>(s, M(10)), 90);
        // After the last row there is no next row, and the result is empty rather than null.
        Assert.Empty(await states.GetNextMetricsAsync<InventoryBattery>(s, M(20)));
    }

    [Fact]
    public async Task StateRows_AreDeletedByRange_AndCancelledPageByPage()
    {
        long s = New(), other = New();
        var states = ch.States;
        await states.BulkInsertAsync([Battery(s, 0, 90), Battery(s, 10, 80), Battery(s, 20, 70), Battery(other, 10, 50)]);
        // A temperature row at minute 10 for the same serial shows which deletes cross metric
        // types.
        await states.BulkInsertAsync([new InventoryTemperature { Serial = s, EventTime = M(10), TemperatureValue = 21 }]);
        var all = new MetricsRequest { Serials = [s], From = T0, To = M(60) };

        // The typed delete over minutes 5 to 15 removes only the battery row at minute 10.
        await states.DeleteAsync<InventoryBattery>(new MetricsRequest { Serials = [s], From = M(5), To = M(15) });
        await Socs(states.GetMetricsAsync<InventoryBattery>(all), 90, 70);
        // The temperature row at the same time survives the typed delete.
        Assert.Single(await states.GetMetricsAsync<InventoryTemperature>(all));

        // Without a type argument, the delete removes the temperature row in the range as well.
        await states.DeleteAsync(new MetricsRequest { Serials = [s], From = M(5), To = M(15) });
        Assert.Empty(await states.GetMetricsAsync<InventoryTemperature>(all));

        // Five rows in range, cancelled two at a time: every one goes, once; the row outside stays.
        long v = New();
        // Six rows at minutes 0 to 50, with SoC equal to the row index 0 to 5.
        await states.BulkInsertAsync(Enumerable.Range(0, 6).Select(i => Battery(v, i * 10, (byte)i)).ToArray());
        // Minutes 0 to 40 fall in the range, so five rows are cancelled in pages of 2, 2 and 1.
        await states.DeleteVCMTAsync(new MetricsRequest { Serials = [v], From = T0, To = M(45) }, limit: 2);

        // Only the minute-50 row, SoC 5, remains.
        await Socs(states.GetMetricsAsync<InventoryBattery>(new MetricsRequest { Serials = [v], From = T0, To = M(60) }), 5);
        // Five rows with Sign -1 means each cancelled row got exactly one cancel row, even across
        // page boundaries.
        Assert.Equal([5L], await states.QueryAsync("SELECT count() FROM inventory.State_v2 WHERE Serial={serial:Int64} AND Sign=-1", new() { ["serial"] = v }));
        // Another serial's row inside the same time range is untouched.
        Assert.Single(await states.GetMetricsAsync<InventoryBattery>(new MetricsRequest { Serials = [other], From = T0, To = M(60) }));
    }

    [Fact]
    public async Task SerialsForProcessing_AreGroupedByGeofence_InTheWindow()
    {
        long a = New(), b = New(), c = New();
        var states = ch.States;
        // Window T0 to minute 60 for a and b: a at minute 1 in geofence 7; b at minute 2 in 7 and
        // 8; b at minute 3 in none. a's minute-70 row in geofence 9 and c's row are outside the
        // request.
        await states.BulkInsertAsync([Battery(a, 1, 1, 7), Battery(b, 2, 1, 7, 8), Battery(b, 3, 1), Battery(a, 70, 1, 9), Battery(c, 2, 1, 7)]);

        var rows = await states.GetForProcessingAsync(T0, M(60), [a, b]);

        // Geofence 0 lists every serial with a row in the window, including a, whose only row
        // there is in geofence 7. Geofence 7 has a and b, geofence 8 only b, and geofence 9 does
        // not appear.
        Assert.Equal([(0, new[] { a, b }), (7, new[] { a, b }), (8, new[] { b })], rows.Select(x => (x.GeofenceId, x.Serials)));
    }

    [Fact]
    public async Task RawRows_AreReadBySerial_WithSerialsDependentSerialsAndMaxEventTime()
    {
        // Own base date, because GetUniqSerialsAsync below runs with no serial filter.
        var t = new DateTimeOffset(2030, 3, 1, 0, 0, 0, TimeSpan.Zero);
        long a = New(), b = New(), c = New(), r = New(), q = New(), late = New();
        InventoryRaw Raw(long serial, int minute, Metrics metrics, long radar = 0) => new()
            { Serial = serial, EventTime = t.AddMinutes(minute), ReceivedTime = t.AddMinutes(minute), Metrics = metrics, LocationRadar = radar, BatterySoc = (byte)minute };
        using var raw = new RawRepository(ch.Settings, ch.Helper, ch.Repo);
        // LocationRadar links rows to other serials: a's minute-1 row points to r, b's rows point
        // to a and q, and the late row points to a at minute 90.
        await raw.BulkInsertAsync([Raw(a, 1, Metrics.Battery, r), Raw(a, 3, Metrics.Battery), Raw(a, 12, Metrics.Location), Raw(a, 25, Metrics.Offline),
            Raw(b, 5, Metrics.Battery, a), Raw(b, 6, Metrics.Location, q), Raw(c, 7, Metrics.Battery), Raw(late, 90, Metrics.Battery, a)]);
        var range = new MetricsRequest { From = t, To = t.AddMinutes(30) };

        // Only a's Battery rows (minutes 1 and 3) come back; its Location and Offline rows are
        // skipped.
        Assert.Equal([1, 3], (await raw.GetMetricsAsync<InventoryBattery>(a, t, t.AddMinutes(30))).Select(x => (int)x.BatterySoc));
        // All serials with rows in the 30-minute range are a, b and c; late, at minute 90, is
        // outside it.
        Assert.Equal([a, b, c], await raw.GetUniqSerialsAsync(range));
        // Dependents of a are a itself, b (whose row points to a), r (named by a's row) and q
        // (named by b's row), returned in sorted order. late points to a, but its row is outside
        // the range.
        Assert.Equal(new[] { a, b, r, q }.Order(), await raw.GetDependetSerialsAsync(new MetricsRequest { Serials = [a], From = t, To = t.AddMinutes(30) }));
        // a's Offline row at minute 25 does not count, so the maximum is the Location row at
        // minute 12.
        Assert.Equal(t.AddMinutes(12), await raw.GetMaxEventTimeAsync([a, b], t, t.AddMinutes(30)));
    }

    [Fact]
    public async Task ReferenceRows_AreListedReadLastAndDeletedPerSerial()
    {
        long a = New(), b = New();
        InvVersion V(long serial, int minute, uint software) => new() { Serial = serial, EventTime = M(minute), ReceivedTime = M(minute), SoftwareVersion = software };
        using var versions = new ReferenceRepository<InvVersion>(ch.Settings, ch.Repo, ch.Helper);
        // Software versions: a has 100 at minute 0 and 101 at minute 10; b has 200 at minute 5.
        await versions.BulkInsertAsync([V(a, 0, 100), V(a, 10, 101), V(b, 5, 200)]);

        Assert.Equal([100u, 101u], (await versions.GetBySerialAsync(a)).Select(x => x.SoftwareVersion));
        Assert.Equal(101u, (await versions.GetLastBySerialAsync(a)).SoftwareVersion);
        // With a time bound of minute 5, the latest row at or before it is the minute-0 version
        // 100.
        Assert.Equal(100u, (await versions.GetLastBySerialAsync(a, M(5))).SoftwareVersion);
        Assert.Equal([(a, 101u), (b, 200u)], (await versions.GetLastMetricsAsync(new MetricsRequest { Serials = [a, b], From = T0, To = M(60) }))
            .Select(x => (x.Serial, x.SoftwareVersion)));
        // ListAsync returns the whole table, so it is narrowed to this test's serials before
        // comparing.
        Assert.Equal([a, a, b], (await versions.ListAsync()).Select(x => x.Serial).Where(x => x == a || x == b));
        // Deleting by serial leaves b's row in place.
        await versions.DeleteAsync(a);
        Assert.Empty(await versions.GetBySerialAsync(a));
        Assert.Single(await versions.GetBySerialAsync(b));

        using var zones = new ReferenceRepository<Timezone>(ch.Settings, ch.Repo, ch.Helper);
        // The second time zone row, at minute 61, has no OffsetMinutes set and lies outside the
        // read range below.
        await zones.BulkInsertAsync([new() { Serial = a, EventTime = M(1), OlsonName = "Europe/Moscow", OffsetMinutes = 180 }, new() { Serial = a, EventTime = M(61), OlsonName = "Asia/Omsk" }]);
        // Only the minute-1 row falls in T0 to minute 60.
        Assert.Equal([("Europe/Moscow", 180)], (await zones.GetMetricsAsync(new MetricsRequest { Serials = [a], From = T0, To = M(60) })).Select(x => (x.OlsonName, x.OffsetMinutes)));
    }

    [Fact]
    public async Task SensorIntReadings_AreReadLatestPerType_EventsPerType_AndPrevious()
    {
        long s = New(), other = New();
        // For s: type 1 has states 5, 6, 8 at minutes 0, 10, 20; type 2 has state 7 at minute 15;
        // type 3 has state 1 at minute 40. other has type 2 at minute 12.
        await ch.States.BulkInsertAsync([Ppe(s, 0, 1, 5), Ppe(s, 10, 1, 6), Ppe(s, 15, 2, 7), Ppe(s, 20, 1, 8), Ppe(s, 40, 3, 1), Ppe(other, 12, 2, 9)]);
        using var repo = new SensorIntRepository(ch.Settings, ch.States);

        // Latest per requested type up to minute 30; type 4 has no rows.
        var last = await repo.GetConditionAsync<InventorySensorInt>(new ConditionRequest { HelmetSerial = s, To = M(30), TypesRange = [1, 2, 4] });
        // Type 1 gives state 8 (minute 20) and type 2 gives 7; other's type 2 reading is ignored.
        Assert.Equal([(1, 8), (2, 7)], last.Where(x => x.Value != null).Select(x => (x.Key, x.Value.SensorIntState)));
        // A requested type with no reading is still a key, with a null value.
        Assert.Null(last[4]);

        // Events per type from T0 to minute 20.
        var events = await repo.GetEventsAsync<InventorySensorInt>(new EventsRequest { Serial = s, From = T0, To = M(20), TypesRange = [1, 2, 3] });
        // Type 1 yields 5 and 6 but not the minute-20 reading, so the upper bound is exclusive.
        // Type 3 has only a minute-40 reading and so gets an empty list.
        Assert.Equal([[5, 6], [7], []], events.OrderBy(x => x.Key).Select(x => x.Value.Select(e => e.SensorIntState).ToArray()));

        // Previous type 1 reading before minute 20 is minute 10, state 6.
        Assert.Equal(6, (await repo.GetPrevEventAsync(Ppe(s, 20, 1, 0))).SensorIntState);
    }

    [Fact]
    public async Task SpecificSensors_AreReadAtATime_InARange_AndBefore()
    {
        long s = New(), other = New();
        await ch.States.BulkInsertAsync([Battery(s, 0, 90), Battery(s, 10, 80), Battery(s, 20, 70), Battery(s, 30, 60), Battery(other, 25, 10)]);
        using var repo = new SpecificSensorsRepository(ch.Settings, ch.States);

        // Latest reading up to minute 25 is minute 20, SoC 70.
        await Socs(repo.GetConditionAsync<InventoryBattery>(new ConditionRequest { HelmetSerial = s, To = M(25) }), 70);
        // From minute 10 to 30 gives minutes 10 and 20: the lower bound is included and the upper
        // bound is not.
        await Socs(repo.GetEventsAsync<InventoryBattery>(new EventsRequest { Serial = s, From = M(10), To = M(30) }), 80, 70);
        // Previous reading before minute 20 is minute 10, SoC 80.
        await Socs(repo.GetPrevEventAsync(Battery(s, 20, 0)), 80);
    }

    [Fact]
    public async Task BleItems_AreReadBySerialAndRange()
    {
        long s = New(), other = New();
        // Address equals the minute, and the last data byte repeats it, so both identify the row.
        InventoryBleItem I(long serial, int minute) => new() { Serial = serial, EventTime = M(minute), Address = minute, Rssi = -60, Data = [1, 2, (byte)minute] };
        using var repo = new BleItemsRepository(ch.Settings, ch.Repo, ch.Helper);
        await repo.BulkInsertAsync([I(s, 0), I(s, 10), I(s, 20), I(s, 90), I(other, 10)]);

        // Take 2 over T0 to minute 30 returns minutes 20 then 10, newest first; minute 90 and
        // other are excluded.
        Assert.Equal([20L, 10L], (await repo.GetBleItemsAsync(new BleItemRequest { Serial = s, From = T0, To = M(30), Take = 2 })).Select(x => x.Address));
        var rows = (await repo.GetBySerialAsync(s, M(5), M(20))).ToArray();
        // This read is ascending and includes the row at its upper bound, minute 20.
        Assert.Equal([10L, 20L], rows.Select(x => x.Address));
        Assert.Equal(new byte[] { 1, 2, 10 }, rows[0].Data);
    }

    [Fact]
    public async Task BluetoothScanData_IsReadBySerialAndRange()
    {
        long s = New(), other = New();
        // Address is the minute and Rssi its negative, so the pair identifies the row.
        InventoryBluetoothScanData D(long serial, int minute) => new() { Serial = serial, EventTime = M(minute), Address = minute, Rssi = (short)-minute };
        using var repo = new BluetoothScanDataRepository(ch.Settings, ch.Repo, ch.Helper);
        await repo.BulkInsertAsync([D(s, 0), D(s, 10), D(s, 20), D(other, 10)]);

        // With only From given, every row of s from T0 on comes back, in ascending order.
        Assert.Equal([0L, 10L, 20L], (await repo.GetAsync(new BluetoothScanDataRequest { Serial = s, From = T0 })).Select(x => x.Address));
        // Minutes 5 to 15 hold just the minute-10 row.
        Assert.Equal([(10L, (short)-10)], (await repo.GetBySerialAsync(s, M(5), M(15))).Select(x => (x.Address, x.Rssi)));
    }

    [Fact]
    public async Task DlrpItems_AreReadBySerialAndRange()
    {
        long s = New(), other = New();
        InventoryDlrpItem D(long serial, int minute) => new()
            { Serial = serial, EventTime = M(minute), Marker = minute, Data = [9], Modu = "LORA", Datr = "SF7BW125", Codr = "4/5", Freq = 868.1f };
        using var repo = new DlrpItemsRepository(ch.Settings, ch.Repo, ch.Helper);
        await repo.BulkInsertAsync([D(s, 0), D(s, 10), D(s, 20), D(other, 10)]);

        // Rows of s from minute 5 on: minutes 10 and 20.
        var rows = (await repo.GetDlrpItemsAsync(s, M(5))).ToArray();
        Assert.Equal([10L, 20L], rows.Select(x => x.Marker));
        // The LoRa string fields, the float frequency and the data bytes round-trip unchanged.
        Assert.Equal(("SF7BW125", 868.1f, "4/5", 9), (rows[0].Datr, rows[0].Freq, rows[0].Codr, rows[0].Data.Single()));
        // Rows before minute 15 are at 0 and 10; Take 1 keeps the newest, minute 10.
        Assert.Equal([10L], (await repo.GetDlrpItemsAsync(new DlrpItemRequest { Serial = s, To = M(15), Take = 1 })).Select(x => x.Marker));
    }

    [Fact]
    public async Task InvalidRows_AreReadBySerialAndRange()
    {
        long s = New(), other = New();
        // RealEventTime is 600 minutes before EventTime; Data embeds the minute so the rows can be
        // told apart.
        InventoryInvalid I(long serial, int minute) => new() { Serial = serial, EventTime = M(minute), RealEventTime = M(minute - 600), Metrics = Metrics.Battery, Data = "{\"soc\":" + minute + "}" };
        using var repo = new InvalidRepository(ch.Settings, ch.Repo, ch.Helper);
        await repo.BulkInsertAsync([I(s, 0), I(s, 10), I(s, 20), I(other, 10)]);

        // T0 to minute 10 returns minutes 0 and 10, so this read includes its upper bound.
        Assert.Equal(["{\"soc\":0}", "{\"soc\":10}"], (await repo.GetInvalidAsync(new InvalidRequest { Serial = s, From = T0, To = M(10) })).Select(x => x.Data));
        // Rows after minute 15: only minute 20.
        var row = Assert.Single(await repo.GetBySerialAsync(s, M(15)));
        // RealEventTime is minute 20 minus 600, that is minute -580.
        Assert.Equal((Metrics.Battery, M(-580)), (row.Metrics, row.RealEventTime));
    }

    [Fact]
    public async Task MassRecalculations_AreQueued_GroupedForProcessing_AndMarkedProcessed()
    {
        var t = new DateTimeOffset(2032, 5, 1, 0, 0, 0, TimeSpan.Zero);
        long a = New(), b = New(), c = New();
        // Each request covers From to To; received is a second offset from t, and a negative value
        // puts the row before the processing start.
        MassRecalc R(long serial, int from, int to, int received) => new() { Serial = serial, From = t.AddMinutes(from), To = t.AddMinutes(to), ReceivedTime = t.AddSeconds(received) };
        using var repo = new MassRecalcRepository(ch.Settings, ch.Repo, ch.Helper);
        // c's request was received at t minus one second.
        await repo.BulkInsertAsync([R(a, 0, 60, 1), R(b, 0, 60, 2), R(a, 60, 120, 3), R(b, 60, 120, 4), R(c, 0, 60, -1)]);
        var done = R(b, 60, 120, 4);
        // Marks b's second request (minutes 60 to 120) as processed three hours later.
        await repo.BulkInsertAsync([new MassRecalcProcessed { Serial = b, From = done.From, To = done.To, ReceivedTime = done.ReceivedTime, ProcessedTime = t.AddHours(3) }]);

        // Requests received from t on, grouped by start time.
        var items = (await repo.GetForProcessingAsync(t)).ToArray();
        // Start t gives a and b; start t+60 gives only a, because b's request there is marked
        // processed. c is left out, having been received before t.
        Assert.Equal([(t, new[] { a, b }), (t.AddMinutes(60), new[] { a })], items.Select(x => (x.MinEventTime, x.UniqSerials)));
        // The first group carries the received times of a and b, 1 and 2 seconds after t, as UTC
        // DateTime values.
        Assert.Equal([t.AddSeconds(1).UtcDateTime, t.AddSeconds(2).UtcDateTime], items[0].ReceivedTimes);
        // Only a's request starting at t comes back, not the one starting at minute 60.
        Assert.Equal([t], (await repo.GetBySerialAsync(a, t, t.AddMinutes(60))).Select(x => x.From));
        // The single processed mark is b's, with its processed time.
        Assert.Equal([(b, t.AddHours(3))], (await repo.GetProcessedAsync(t, t.AddMinutes(120))).Select(x => (x.Serial, x.ProcessedTime)));
    }

    [Fact]
    public async Task LateArrivals_AreGroupedPerPeriod_CombinedOrNot()
    {
        var t = new DateTimeOffset(2033, 2, 1, 0, 0, 0, TimeSpan.Zero);
        long a = New(), b = New();
        // Event time is a minute offset from t; received time is second offsets from t+1h, so a
        // negative offset falls before the cutoff.
        InventoryNotInTime N(long serial, int minute, int received) => new() { Serial = serial, EventTime = t.AddMinutes(minute), ReceivedTime = t.AddHours(1).AddSeconds(received), Metrics = Metrics.Battery };
        using var repo = new NotInTimeRepository(ch.Settings, ch.Repo, ch.Helper);
        // b's minute-8 row was received before the cutoff. a's minute-36 row gets marked processed
        // on the next line.
        await repo.BulkInsertAsync([N(a, 1, 1), N(b, 5, 2), N(a, 12, 3), N(b, 35, 4), N(a, 36, 5), N(b, 8, -5)]);
        await repo.BulkInsertAsync([new InventoryNotInTimeProcessed { Serial = a, EventTime = t.AddMinutes(36), ReceivedTime = t.AddHours(1).AddSeconds(5), ProcessedTime = t.AddHours(2) }]);
        var after = t.AddHours(1);

        // 10-minute periods, not combined.
        var periods = (await repo.GetForProcessingAsync(after, 10, false)).ToArray();
        // Period t has a (minute 1) and b (minute 5); period 10 has a (minute 12); period 30 has b
        // (minute 35). a's minute-36 row is processed and b's minute-8 row is too early, so both
        // are left out.
        Assert.Equal([(t, new[] { a, b }), (t.AddMinutes(10), new[] { a }), (t.AddMinutes(30), new[] { b })], periods.Select(x => (x.Period, x.UniqSerials)));
        Assert.Equal([t.AddMinutes(1).UtcDateTime, t.AddMinutes(5).UtcDateTime], periods[0].EventTimes);

        // Combined: the periods at t and t+10 form one entry, while period 30, after the empty
        // period 20, stays separate.
        var combined = (await repo.GetForProcessingAsync(after, 10, true)).ToArray();
        // The first entry spans minutes 1 to 12, with serials a, b, a in row order and unique
        // serials a and b.
        Assert.Equal([(t, t.AddMinutes(1), t.AddMinutes(12), new[] { a, b }, new[] { a, b, a }), (t.AddMinutes(30), t.AddMinutes(35), t.AddMinutes(35), new[] { b }, new[] { b })],
            combined.Select(x => (x.Period, x.MinEventTime, x.MaxEventTime, x.UniqSerials, x.Serials)));

        // With no upper bound, all of a's rows come back, including the processed minute-36 row.
        Assert.Equal([1, 12, 36], (await repo.GetBySerialAsync(a, t, null)).Select(x => (int)(x.EventTime - t).TotalMinutes));
        // The one processed mark is a's.
        Assert.Equal([a], (await repo.GetProcessedAsync(t, t.AddHours(1))).Select(x => x.Serial));
    }

    [Fact]
    public async Task SerialStatistics_ListSerialsPerBucketAndGeofence_NotYetReported()
    {
        var t = new DateTimeOffset(2031, 1, 1, 0, 0, 0, TimeSpan.Zero);
        long a = New(), b = New();
        InventoryBattery B(long serial, int minute, params int[] geofences) => new() { Serial = serial, EventTime = t.AddMinutes(minute), LocationGeofences = geofences };
        // a has rows at minutes 1, 12 and 70 in geofence 7; b has rows at 3 and 13 with no
        // geofence.
        await ch.States.BulkInsertAsync([B(a, 1, 7), B(b, 3), B(a, 12, 7), B(b, 13), B(a, 70, 7)]);
        using var activity = new ReportActivityRepository(ch.Settings, ch.Repo, ch.Helper, ch.Mapper);
        // b is already reported for the first 10 minutes in geofence 0.
        await activity.BulkInsertAsync([new ReportActivity { Serial = b, From = t, To = t.AddMinutes(10), GeofenceId = 0 }]);
        using var repo = new SerialStatisticsRepository(ch.Settings, ch.Repo, ch.Helper);

        // 10-minute buckets over the first hour.
        var rows = await repo.GetForProcessingAsync(t, t.AddMinutes(60), 10);

        // Bucket t lists only a, because b is already reported there; bucket t+10 lists a and b
        // under geofence 0. Geofence 7 always lists only a, and minute 70 is outside the hour.
        Assert.Equal([(t, 0, new[] { a }), (t, 7, new[] { a }), (t.AddMinutes(10), 0, new[] { a, b }), (t.AddMinutes(10), 7, new[] { a })],
            rows.Select(x => (x.From, x.GeofenceId, x.Serials)));
    }

    /// <summary>
    /// Row shape written straight into inventory.StateAgg_v2 through Insert.
    /// </summary>
    private class StateAggRow
    {
        public DateTimeOffset EventTime { get; set; }
        public long Serial { get; set; }
        public int Cnt { get; set; }
        public DateTimeOffset ProcessedTime { get; set; }
    }

    [Fact]
    public async Task StateAggregates_AreSummedPerEventTime_ByProcessedTime()
    {
        var t = new DateTimeOffset(2034, 1, 1, 0, 0, 0, TimeSpan.Zero);
        long a = New(), b = New();
        StateAggRow R(long serial, int minute, int cnt, int processed) => new() { Serial = serial, EventTime = t.AddMinutes(minute), Cnt = cnt, ProcessedTime = t.AddHours(processed) };
        // Counts 2 and 3 at minute 0 were processed at hour 1; at minute 10, a's 4 was processed
        // at hour 1 and b's 9 at hour 5.
        await Insert(ch, "inventory.StateAgg_v2", R(a, 0, 2, 1), R(b, 0, 3, 1), R(a, 10, 4, 1), R(b, 10, 9, 5));
        using var repo = new StateAggRepository(ch.Settings, ch.Repo, ch.Helper);

        // Processed time from hour 1 up to hour 5.
        var rows = await repo.GetAsync(t.AddHours(1), t.AddHours(5));

        // Minute 0 sums to 2+3=5 for a and b. At minute 10 only a's 4 counts, because b's row at
        // hour 5 falls on the excluded upper bound.
        Assert.Equal([(t, new[] { a, b }, 5), (t.AddMinutes(10), new[] { a }, 4)], rows.Select(x => (x.EventTime, x.Serials, x.Cnt)));
    }

    [Fact]
    public async Task ActivityReport_IsReadSummedDeletedAndCancelledPageByPage()
    {
        long a = New(), b = New(), c = New();
        // Each row covers 10 minutes from its start, with OnDuration as the tag and a FallCount of
        // 1.
        ReportActivity A(long serial, int minute, int geofence, int on) => new() { Serial = serial, From = M(minute), To = M(minute + 10), GeofenceId = geofence, OnDuration = on, FallCount = 1 };
        using var repo = new ReportActivityRepository(ch.Settings, ch.Repo, ch.Helper, ch.Mapper);
        // a has geofence 0 at minutes 0 and 10, geofence 3 at minute 10, and geofence 0 at minute
        // 60; b has geofence 0 at minute 0.
        await repo.BulkInsertAsync([A(a, 0, 0, 5), A(a, 10, 0, 6), A(a, 10, 3, 7), A(b, 0, 0, 8), A(a, 60, 0, 9)]);
        ReportActivityRequest Req(params long[] serials) => new() { Serials = serials, From = T0, To = M(60) };

        // Geofence 0 in T0 to minute 60, ordered by serial then start: 5 and 6 for a, 8 for b. a's
        // minute-60 row is outside the range.
        Assert.Equal([5, 6, 8], (await repo.GetAsync(new ReportActivityRequest { Serials = [a, b], From = T0, To = M(60), GeofenceId = 0, OrderBy = "Serial, `From`" })).Select(x => x.OnDuration));
        // Skipping the first of a's two rows leaves 6.
        Assert.Equal([6], (await repo.GetAsync(new ReportActivityRequest { Serials = [a], From = T0, To = M(60), GeofenceId = 0, OrderBy = "`From`", Skip = 1, Take = 5 })).Select(x => x.OnDuration));
        // Sums per serial and geofence: a in geofence 0 gives 5+6=11 on, 2 falls, and spans T0 to
        // minute 20. Single rows keep their own values.
        Assert.Equal([(a, 0, T0, M(20), 11, 2), (a, 3, M(10), M(20), 7, 1), (b, 0, T0, M(10), 8, 1)],
            (await repo.GetSumAsync(Req(a, b))).Select(x => (x.Serial, x.GeofenceId, x.From, x.To, x.OnDuration, x.FallCount)));

        // Removes only a's geofence-3 row.
        await repo.DeleteAsync(new ReportActivityRequest { Serials = [a], From = T0, To = M(60), GeofenceId = 3 });
        // Removes all of b's rows in range.
        await repo.BulkDeleteAsync([Req(b)]);
        // a's two geofence-0 rows remain; the minute-60 row lies outside the read range.
        Assert.Equal([5, 6], (await repo.GetAsync(Req(a, b))).Select(x => x.OnDuration).Order());

        // Seven rows in range, cancelled three at a time: every one goes, once; the row outside stays.
        await repo.BulkInsertAsync(Enumerable.Range(0, 8).Select(i => A(c, i * 10, i % 2, i)).ToArray());
        // Minutes 0 to 60 fall in range, so seven rows are cancelled in pages of 3, 3 and 1.
        await repo.BulkDeleteVCMTAsync([new ReportActivityRequest { Serials = [c], From = T0, To = M(70) }], limit: 3);
        // Over a wider range, the only row left is the one starting at minute 70, with Sign 1.
        Assert.Equal([(M(70), (sbyte)1)], (await repo.GetVCMTAsync(new ReportActivityRequest { Serials = [c], From = T0, To = M(100) })).Select(x => (x.From, x.Sign)));
        // Seven rows with Sign -1: each cancelled row got exactly one cancel row.
        Assert.Equal([7L], await ch.States.QueryAsync("SELECT count() FROM report.Activity_v2 WHERE Serial={serial:Int64} AND Sign=-1", new() { ["serial"] = c }));
    }

    [Fact]
    public async Task ActivityProcessedMarks_AreReadByProcessedTime_MaxAndDeleted()
    {
        var t = new DateTimeOffset(2035, 1, 1, 0, 0, 0, TimeSpan.Zero);
        ReportActivityProcessed P(int hour, int geofence) => new() { ProcessedTime = t.AddHours(hour), From = t, To = t.AddMinutes(10), GeofenceId = geofence, Serials = 3 };
        using var repo = new ReportActivityProcessedRepository(ch.Settings, ch.Repo, ch.Helper);
        // With no mark written yet, the maximum is null.
        Assert.Null(await repo.GetMaxAsync());
        await repo.BulkInsertAsync([P(1, 7), P(2, 8), P(5, 9)]);
        var range = new ReportActivityProcessedRequest { From = t, To = t.AddHours(5) };

        // Processed time t to t+5h returns hours 1 and 2; the hour-5 mark sits on the excluded
        // upper bound.
        Assert.Equal([7, 8], (await repo.GetAsync(range)).Select(x => x.GeofenceId));
        // The maximum is the hour-5 mark, beyond the read range.
        Assert.Equal(t.AddHours(5), await repo.GetMaxAsync());
        // Removes the hour-2 mark, geofence 8.
        await repo.DeleteAsync(new ReportActivityProcessedRequest { From = t.AddHours(2), To = t.AddHours(5) });
        Assert.Equal([7], (await repo.GetAsync(range)).Select(x => x.GeofenceId));
    }

    [Fact]
    public async Task StateRead_FiltersByReceivedTimeAndGeofences_AndPages()
    {
        long s = New();
        // SoC equals the minute. Geofences are 7, 8, then 9 and 7, then 7, 7; the minute-40 row is
        // out of range.
        await ch.States.BulkInsertAsync([Battery(s, 0, 0, 7), Battery(s, 1, 1, 8), Battery(s, 2, 2, 9, 7), Battery(s, 3, 3, 7), Battery(s, 4, 4, 7), Battery(s, 40, 40, 7)]);

        // All five early rows are in geofence 7 or 8; skipping one and taking three leaves SoC 1,
        // 2, 3.
        await Socs(ch.States.GetMetricsAsync<InventoryBattery>(new MetricsRequest { Serials = [s], From = T0, To = M(30), Geofences = [7, 8], Skip = 1, Take = 3 }), 1, 2, 3);
        // Received times are event time plus one second, so minutes 2 and 3 fall between M(2) and
        // M(4) and minute 4 (M(4)+1s) does not. A request with only received-time bounds and no
        // From or To is accepted.
        await Socs(ch.States.GetMetricsAsync<InventoryBattery>(new MetricsRequest { Serials = [s], ReceivedTimeFrom = M(2), ReceivedTimeTo = M(4), GeofenceId = 7 }), 2, 3);
    }

    [Fact]
    public async Task Requests_WithoutBounds_AreRejected()
    {
        var states = ch.States;
        // Serials are set but From and To are not.
        var bare = new MetricsRequest { Serials = [1] };
        await Assert.ThrowsAsync<ArgumentNullException>(() => states.GetMetricsAsync<InventoryBattery>(bare));
        await Assert.ThrowsAsync<ArgumentNullException>(() => states.GetLastMetricsAsync<InventoryBattery>(new MetricsRequest()));
        await Assert.ThrowsAsync<ArgumentNullException>(() => states.DeleteAsync<InventoryBattery>(bare));
        await Assert.ThrowsAsync<ArgumentNullException>(() => states.DeleteAsync(bare));
        await Assert.ThrowsAsync<ArgumentNullException>(() => states.DeleteVCMTAsync(bare));
        // Fails even for a single serial and time.
        await Assert.ThrowsAsync<ArgumentNullException>(() => states.GetNextMetricsAsync<InventoryBattery>(0, T0));
        using var raw = new RawRepository(ch.Settings, ch.Helper, ch.Repo);
        await Assert.ThrowsAsync<ArgumentNullException>(() => raw.GetMetricsAsync<InventoryBattery>(bare));
        // From alone, without To, is rejected.
        await Assert.ThrowsAsync<ArgumentNullException>(() => raw.GetUniqSerialsAsync(new MetricsRequest { From = T0 }));
        // A time range without serials is rejected for dependent-serial lookup.
        await Assert.ThrowsAsync<ArgumentNullException>(() => raw.GetDependetSerialsAsync(new MetricsRequest { From = T0, To = M(1) }));
        using var activity = new ReportActivityRepository(ch.Settings, ch.Repo, ch.Helper, ch.Mapper);
        // Activity reads report missing bounds as ArgumentException, not ArgumentNullException.
        await Assert.ThrowsAsync<ArgumentException>(() => activity.GetAsync(new ReportActivityRequest { To = M(1) }));
        // DateTimeOffset.MaxValue as To is rejected.
        await Assert.ThrowsAsync<ArgumentException>(() => activity.GetVCMTAsync(new ReportActivityRequest { From = T0, To = DateTimeOffset.MaxValue }));
        // OrderBy text that goes beyond a column list is rejected.
        await Assert.ThrowsAsync<ArgumentException>(() => activity.GetAsync(new ReportActivityRequest { From = T0, To = M(1), OrderBy = "Serial; DROP TABLE x" }));
        using var processed = new ReportActivityProcessedRepository(ch.Settings, ch.Repo, ch.Helper);
        // Deleting processed marks without To is rejected.
        await Assert.ThrowsAsync<ArgumentException>(() => processed.DeleteAsync(new ReportActivityProcessedRequest { From = T0 }));
    }

    [Fact]
    public async Task Comments_AreMergedIntoStateRows_TheNewestPerRowAndMetrics()
    {
        long s = New(), other = New();
        // Fall rows for s at minutes 0, 10 and 20, and for other at minute 10.
        InventoryFall F(long serial, int minute) => new() { Serial = serial, EventTime = M(minute), FallDuration = 3 };
        Comment C(long serial, int minute, Metrics metrics, string text, int received) => new() { Serial = serial, EventTime = M(minute), ReceivedTime = M(received), Metrics = metrics, Text = text };
        var states = ch.States;
        await states.BulkInsertAsync([F(s, 0), F(s, 10), F(s, 20), F(other, 10)]);
        // s at minute 0 has two Fall comments received at minutes 1 and 2; minute 10 has only a
        // Sos comment; minute 20 has one Fall comment.
        await ch.Comments.BulkInsertAsync([C(s, 0, Metrics.Fall, "old", 1), C(s, 0, Metrics.Fall, "new", 2), C(s, 10, Metrics.Sos, "sos", 11), C(s, 20, Metrics.Fall, "last", 21), C(other, 10, Metrics.Fall, "other", 11)]);
        var req = new MetricsRequest { Serials = [s], From = T0, To = M(30) };

        // Minute 0 takes the later comment, new; minute 10 gets none, since its comment is for
        // another metric; minute 20 gets last.
        Assert.Equal(["new", null, "last"], (await states.GetMetricsAsync<InventoryFall>(req)).Select(x => x.Comment));
        // With false as the second argument, no comments are merged.
        Assert.All(await states.GetMetricsAsync<InventoryFall>(req, false), x => Assert.Null(x.Comment));
        // The latest row, minute 20, carries its comment.
        Assert.Equal(["last"], (await states.GetLastMetricsAsync<InventoryFall>(req)).Select(x => x.Comment));
    }
}
