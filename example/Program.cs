// A caller of the library: builds its real classes against ClickHouse (or the stand-in in
// stubs/ClickHouse), writes an hour of one helmet's battery, charge and GNSS rows, and prints the
// helmet's charge condition, its charge timeline and its GeoJSON track as JSON.
using System.Text.Json;
using AutoMapper;
using Microsoft.Extensions.Logging.Abstractions;
using Server.Helmets.Query.Repository.Concrete;
using Server.Helmets.Query.Repository.Concrete.ComplexEvents;
using Server.Helmets.Query.Repository.Concrete.Db;
using Server.Helmets.Query.Repository.Concrete.Db.Inventory;
using Server.Helmets.Query.Repository.Concrete.Helpers;
using Server.Helmets.Query.Repository.Concrete.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Mappers;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Lib.Geo.Concrete;
using Mem = Server.Helmets.Query.Repository.Concrete.Mem;

// The first command-line argument, when given, replaces the default local ClickHouse HTTP address.
var settings = new ClickhouseSettings { ConnectionString = args.FirstOrDefault() ?? "Host=127.0.0.1;Port=8123" };
var helper = new ClickhouseHelper();
var clickhouse = new ClickhouseRepository(helper);
// Only MappingProfile is registered, so any map it lacks makes AutoMapper throw at run time.
var mapper = new MapperConfiguration(cfg => cfg.AddProfile<MappingProfile>()).CreateMapper();
// The settings, helper and ClickHouse repository are shared by every database repository built
// below, so all of them read and write one server.
var comments = new ReferenceRepository<Comment>(settings, clickhouse, helper);
var states = new StateRepository(settings, mapper, helper, clickhouse, comments);
var sensors = new SpecificSensorsRepository(settings, states);
// An in-memory sensor repository; the condition helper receives it beside the database one.
var memSensors = new Mem.SpecificSensorsRepository();
var conditionHelper = new SpecificSensorConditionHelper(NullLogger<SpecificSensorConditionHelper>.Instance, sensors, memSensors);
var timelineHelper = new SpecificSensorTimelineHelper(sensors);
var charge = new ChargeService(new ChargeSettings(), conditionHelper, timelineHelper);
// Track builder over Web Mercator metres, with in-memory company, company-helmet and helmet
// repositories.
var tracks = new TrackComplexFactory2(new TrackComplexSettings(), new WebMercatorProjectionService(),
    new Mem.CompaniesRepository(NullLogger<Mem.CompaniesRepository>.Instance),
    new Mem.CompanyHelmetsRepository(NullLogger<Mem.CompanyHelmetsRepository>.Instance),
    new Mem.HelmetsRepository(NullLogger<Mem.HelmetsRepository>.Instance));
// GnssService joins database sensor rows, in-memory geofences, the shared condition helper and the
// track builder.
var gnss = new GnssService(new GnssSettings(), sensors, new Mem.GeofencesRepository(NullLogger<Mem.GeofencesRepository>.Instance), conditionHelper, tracks);

const long serial = 1001;
// Today's UTC midnight minus one hour: run at any time of day, the window is 23:00 to 24:00 UTC of
// the day before.
var from = new DateTimeOffset(DateTimeOffset.UtcNow.Date, TimeSpan.Zero).AddHours(-1);
var to = from.AddHours(1);
// Six battery rows, 10 minutes apart, at minutes 0 to 50. Voltage falls 50 mV per step, from 4000
// to 3750; SOC falls 10 per step, from 60 to 10; average current stays -300.
await states.BulkInsertAsync(Enumerable.Range(0, 6).Select(i => new InventoryBattery
{
    Serial = serial, EventTime = from.AddMinutes(i * 10), ReceivedTime = from.AddMinutes(i * 10),
    BatteryState = ChargeState.Discharging, BatteryVoltageMv = (ushort)(4000 - i * 50), BatterySoc = (byte)(60 - i * 10), BatteryAvgCurr = -300,
}).ToArray());
// Condition rows at minutes 5, 30 and 45: ChargeClose, then ChargeLow, then ChargeClose again.
await states.BulkInsertAsync(new[] { (5, HelmetCondition.ChargeClose), (30, HelmetCondition.ChargeLow), (45, HelmetCondition.ChargeClose) }
    .Select(x => new InventoryCondition { Serial = serial, EventTime = from.AddMinutes(x.Item1), ReceivedTime = from.AddMinutes(x.Item1), Condition = x.Item2 }).ToArray());
// Six valid GPS points at minutes 5 to 55, each 0.001 degree further north and east than the last.
// For example, point 3 is 55.753, 37.613 at minute 35.
await states.BulkInsertAsync(Enumerable.Range(0, 6).Select(i => new InventoryPoint
{
    Serial = serial, EventTime = from.AddMinutes(5 + i * 10), ReceivedTime = from.AddMinutes(5 + i * 10), MetricsState = MetricsState.Valid,
    LocationSource = LocationSource.Gps, LocationLat = 55.75 + i * 0.001, LocationLon = 37.61 + i * 0.001, LocationSpeed = 4000, PointStatus = PointStatus.Move,
}).ToArray());

// Enums print as their names instead of numbers.
var json = new JsonSerializerOptions { WriteIndented = true, Converters = { new System.Text.Json.Serialization.JsonStringEnumConverter() } };
Console.WriteLine("Charge condition:");
// Condition as of To, the end of the written hour.
Console.WriteLine(JsonSerializer.Serialize(await charge.GetChargeConditionAsync(new ConditionRequest { HelmetSerial = serial, To = to }), json));
Console.WriteLine("Charge timeline:");
// Timeline and track both cover the same from-to hour written above.
Console.WriteLine(JsonSerializer.Serialize(await charge.GetTimelineAsync(new EventsRequest { Serial = serial, From = from, To = to }), json));
Console.WriteLine("GeoJSON track:");
Console.WriteLine(JsonSerializer.Serialize(await gnss.GetTracksAsync(new EventsRequest { Serial = serial, From = from, To = to }), json));
