/*
 * Checks the AutoMapper MappingProfile. Device messages, both protobuf data and SDK models, are
 * converted to Inventory entities and back, and several checks require a strict round trip. It
 * also reads a mapped temperature back through TemperatureService, and decodes the raw bytes of
 * BLE items into accelerometer, battery and temperature messages. The mapper built here is reused
 * by LookupTests.
 */
using AutoMapper;
using Google.Protobuf;
using Microsoft.Extensions.Logging.Abstractions;
using Server.Helmets.Query.Repository.Concrete.Helpers;
using Server.Helmets.Query.Repository.Concrete.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Mappers;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.IncomingEvents;
using Server.Helmets.Query.SDK.Models.Requests;

namespace Server.Helmets.Query.Repository.Tests;

public class MappingTests
{
    private static readonly MapperConfiguration Config = new(cfg => cfg.AddProfile<MappingProfile>());
    internal static readonly IMapper Mapper = Config.CreateMapper();
    /// <summary>
    /// A Unix time in milliseconds; Time is the same instant as a DateTimeOffset.
    /// </summary>
    private const ulong Ms = 1_700_000_000_123;
    private static readonly DateTimeOffset Time = DateTimeOffset.FromUnixTimeMilliseconds((long)Ms);

    [Fact]
    public void DeviceMessages_BecomeEntities_AndBack()
    {
        var battery = new BatteryData { EventTime = Ms, ChargeState = ChargeState.Discharging, VoltageMv = 3900, Voltage = 7,
            SOC = 80, SOH = 95, BatTemp = 29815, Capacity = 2000, AvgCurr = -150 };
        var b = Mapper.Map<InventoryBattery>(battery);
        // BatTemp 29 815 becomes 25 °C, which fits hundredths of kelvin: 298.15 − 273.15 = 25.
        Assert.Equal((Time, ChargeState.Discharging, 25d, 3900, 80, 2000u, -150),
            (b.EventTime, b.BatteryState, b.BatteryTemp, (int)b.BatteryVoltageMv, (int)b.BatterySoc, b.BatteryCapacity, b.BatteryAvgCurr));
        battery.Voltage = 0; // the entity keeps no raw voltage
        // Once Voltage is cleared, mapping back must reproduce every field of the message.
        Assert.Equivalent(battery, Mapper.Map<BatteryData>(b), strict: true);

        // Speed is stored as sent; the readers divide it by 1000 into km/h.
        var point = new GNSS.Types.DataPoint { EventTime = Ms, Lat = 515_000_000, Lon = -1_234_567, Speed = 8500, Course = 90 };
        var l = Mapper.Map<InventoryLocation>(point);
        // Coordinates are in 1e-7 degrees: 515 000 000 / 10⁷ = 51.5 and −1 234 567 / 10⁷ =
        // −0.1234567.
        Assert.Equal((Time, 51.5, -0.1234567, 8500u, (ushort)90), (l.EventTime, l.LocationLat, l.LocationLon, l.LocationSpeed, l.LocationCourse));
        Assert.Equivalent(point, Mapper.Map<GNSS.Types.DataPoint>(l), strict: true);

        var ble = Mapper.Map<InventoryBleItem>(new BleItem { Address = 5, Data = ByteString.CopyFrom(1, 2, 3), Rssi = -70, TimeOffset = 3 });
        Assert.Equal((5L, (short)-70, (short)3), (ble.Address, ble.Rssi, ble.TimeOffset));
        // The protobuf bytes come through as a plain byte array.
        Assert.Equal([1, 2, 3], ble.Data);
    }

    [Fact]
    public void OtherMessages_RoundTripThroughTheirEntities()
    {
        var shock = new ShockData { EventTimeMs = Ms, TimeExceedMs = 120, ThresholdTime = 50, ThresholdTag = 2, ThresholdLevel = 300 };
        var s = Mapper.Map<InventoryShock>(shock);
        Assert.Equal((Time, 120, 50, 2, 300), (s.EventTime, (int)s.ShockDuration, (int)s.ShockThresholdDuration,
            (int)s.ShockThresholdNum, (int)s.ShockThresholdLevel));
        Assert.Equivalent(shock, Mapper.Map<ShockData>(s), strict: true);

        var pressure = new PressureData { EventTime = Ms, Value = 102_410, Temperature = 29_315 };
        var p = Mapper.Map<InventoryPressure>(pressure);
        // 102 410 becomes 1024.1, i.e. the value divided by 100.
        Assert.Equal(1024.1, p.PressureValue);
        Assert.Equivalent(pressure, Mapper.Map<PressureData>(p), strict: true);

        // The device's own minimum is kept and sent back.
        var distance = new DistanceData { EventTime = Ms, MinValue = 150, SensValue = [300, 150, 400] };
        var d = Mapper.Map<InventoryDistance>(distance);
        Assert.Equal((150, "300,150,400"), ((int)d.DistanceMinValue, string.Join(",", d.DistanceValues)));
        Assert.Equivalent(distance, Mapper.Map<DistanceData>(d), strict: true);
    }

    [Fact]
    public void TemperatureReading_MappedAndReadBackThroughTemperatureService_KeepsItsValue()
    {
        var entity = Mapper.Map<InventoryTemperature>(new TemperatureData { EventTime = Ms, Value = 29_315 });
        // 29 315 becomes 20 °C (293.15 − 273.15), and mapping back restores the raw 29 315.
        Assert.Equal(20d, entity.TemperatureValue);
        Assert.Equal(29_315u, Mapper.Map<TemperatureData>(entity).Value);

        // The sync path reads neither repository's store; the Db one is left out.
        var helper = new SpecificSensorConditionHelper(NullLogger<SpecificSensorConditionHelper>.Instance, null,
            new Concrete.Mem.SpecificSensorsRepository());
        // The helper is given no Db repository, only the in-memory one.
        var service = new TemperatureService(new TemperatureSettings(), helper);
        var condition = service.GetCondition(new ConditionRequest { HelmetSerial = 1, To = Time.AddSeconds(60) }, entity);

        // The condition reports the device unit (29 315), not the 20 °C stored on the entity.
        Assert.Equal(29_315d, condition.Condition!.Value, 6);
        // NoDataDuration is the 60 s between the reading's time and the request's To.
        Assert.Equal((Time, 60), (condition.EventTime, condition.NoDataDuration));
    }

    [Fact]
    public void BleItem_BytesBecomeAccelerometerBatteryAndTemperatureData()
    {
        var item = new InventoryBleItem { EventTime = Time, Data = [0xFF, 2, 3, 200, 25] };

        var a = Mapper.Map<AccelerometerData>(item);
        // The first three bytes are read as signed, so 0xFF gives −1.
        Assert.Equal((Ms, -1, 2, 3), (a.EventTime, a.X, a.Y, a.Z));
        var b = Mapper.Map<BatteryData>(item);
        // Byte 200 becomes the voltage. BatTemp is 27 315, which is 0 °C in the same unit.
        Assert.Equal((Ms, 200u, 27_315u, ChargeState.Discharging), (b.EventTime, b.Voltage, b.BatTemp, b.ChargeState));
        // The value 29 815 fits 27 315 + 25 × 100, i.e. the fifth byte (25) read as 25 °C.
        Assert.Equal(29_815u, Mapper.Map<TemperatureData>(item).Value);

        item.Data = [1, 2, 3];
        // With only three bytes there is nothing to read a temperature from, and mapping throws.
        Assert.Throws<AutoMapperMappingException>(() => Mapper.Map<TemperatureData>(item));
    }
}
