/*
 * Registers the AutoMapper maps that carry helmet sensor readings between the device's
 * incoming-event messages and the Inventory database entities, and between the entity shapes
 * themselves. Inbound maps pass the message time through EventTimeDecoder.Decode and convert
 * units: temperatures go through Kelvin2Celsius, pressure is divided by 100 and coordinates by
 * geoDecimals. Outbound maps apply Encode and the matching inverse, so each pair has to be edited
 * together to keep round trips stable. A stored InventoryBleItem is not mapped back to a BleItem
 * here; instead its Data bytes are read at fixed offsets to build accelerometer (bytes 0–2),
 * battery (byte 3) and temperature (byte 4) messages. The rest are name-matching maps between raw,
 * state, lookup, incident and timeline rows and the per-sensor entities, plus same-type maps used
 * to copy an instance.
 */
namespace Server.Helmets.Query.Repository.Mappers;

public static partial class MapSensors
{
    /// <summary>
    /// Everything is registered on the given profile in a single pass. AutoMapper reads a profile's
    /// maps when a MapperConfiguration is built from it, so this has to run while the profile is
    /// being set up, before that configuration exists. Members not named in a ForMember rule are
    /// filled by AutoMapper's usual same-name matching, which is all that many of the maps below
    /// rely on.
    /// </summary>
    public static void Map(MappingProfile p)
    {
        #region InventoryBleItem
        // Copies a received BLE item into its stored row. Data arrives as a byte-string type and
        // is turned into a plain byte array with ToByteArray. An empty Data gives an empty array,
        // which the BLE-to-sensor maps below cannot index.
        p.CreateMap<SDK.Models.IncomingEvents.BleItem, Entities.Db.Inventory.InventoryBleItem>()
            .ForMember(dest => dest.Address, opt => opt.MapFrom(src => src.Address))
            .ForMember(dest => dest.Data, opt => opt.MapFrom(src => src.Data.ToByteArray()))
            .ForMember(dest => dest.Rssi, opt => opt.MapFrom(src => src.Rssi))
            .ForMember(dest => dest.TimeOffset, opt => opt.MapFrom(src => src.TimeOffset))
            ;
        #endregion

        #region InventoryDlrpItem
        // Only Data needs a rule here, and it is converted the same way as for BLE items. Every
        // other InventoryDlrpItem member is filled by name matching against DlrpItem.
        p.CreateMap<SDK.Models.IncomingEvents.DlrpItem, Entities.Db.Inventory.InventoryDlrpItem>()
            .ForMember(dest => dest.Data, opt => opt.MapFrom(src => src.Data.ToByteArray()))
            ;
        #endregion

        #region InventoryAccelerometer
        // Axis values keep their raw units; only the names change, X to AccelerometerX and so on.
        // The reverse map below undoes exactly that, so an accelerometer reading round-trips
        // unchanged apart from the Decode/Encode pair applied to its time.
        p.CreateMap<SDK.Models.IncomingEvents.AccelerometerData, Entities.Db.Inventory.InventoryAccelerometer>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.AccelerometerX, opt => opt.MapFrom(src => src.X))
            .ForMember(dest => dest.AccelerometerY, opt => opt.MapFrom(src => src.Y))
            .ForMember(dest => dest.AccelerometerZ, opt => opt.MapFrom(src => src.Z));

        // Inverse of the map above. EventTime must be Encoded here because the stored value is the
        // decoded form.
        p.CreateMap<Entities.Db.Inventory.InventoryAccelerometer, SDK.Models.IncomingEvents.AccelerometerData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.X, opt => opt.MapFrom(src => src.AccelerometerX))
            .ForMember(dest => dest.Y, opt => opt.MapFrom(src => src.AccelerometerY))
            .ForMember(dest => dest.Z, opt => opt.MapFrom(src => src.AccelerometerZ));

        // Reads a stored BLE item as accelerometer data, with bytes 0, 1 and 2 of Data becoming X,
        // Y and Z. Each byte is cast to sbyte, so values above 127 come out negative: 0xFE (254)
        // gives -2 and 0x80 gives -128. Each axis therefore lands in -128..127. Data must hold at
        // least three bytes, otherwise the indexing throws and the mapping fails.
        p.CreateMap<Entities.Db.Inventory.InventoryBleItem, SDK.Models.IncomingEvents.AccelerometerData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.X, opt => opt.MapFrom(src => (sbyte)src.Data[0]))
            .ForMember(dest => dest.Y, opt => opt.MapFrom(src => (sbyte)src.Data[1]))
            .ForMember(dest => dest.Z, opt => opt.MapFrom(src => (sbyte)src.Data[2]))
            ;
        #endregion

        #region InventoryAngle
        // Tilt is cast to uint before it is stored as AngleTilt. The reverse map below assigns
        // AngleTilt back with no explicit cast and leaves the conversion to AutoMapper.
        p.CreateMap<SDK.Models.IncomingEvents.AngleData, Entities.Db.Inventory.InventoryAngle>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.AngleTilt, opt => opt.MapFrom(src => (uint)src.Tilt));

        // Inverse of the angle map. Only the time and the tilt have rules; any other members pass
        // by name.
        p.CreateMap<Entities.Db.Inventory.InventoryAngle, SDK.Models.IncomingEvents.AngleData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.Tilt, opt => opt.MapFrom(src => src.AngleTilt));
        #endregion

        #region InventoryBattery
        // Device temperatures (battery, pressure sensor, temperature sensor) are hundredths of a
        // kelvin; entities keep degrees Celsius. Each Kelvin2Celsius has its Celsius2Kelvin back.
        p.CreateMap<SDK.Models.IncomingEvents.BatteryData, Entities.Db.Inventory.InventoryBattery>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.BatteryAvgCurr, opt => opt.MapFrom(src => src.AvgCurr))
            .ForMember(dest => dest.BatteryCapacity, opt => opt.MapFrom(src => src.Capacity))
            .ForMember(dest => dest.BatteryState, opt => opt.MapFrom(src => src.ChargeState))
            .ForMember(dest => dest.BatterySoc, opt => opt.MapFrom(src => src.SOC))
            .ForMember(dest => dest.BatterySoh, opt => opt.MapFrom(src => src.SOH))
            .ForMember(dest => dest.BatteryTemp, opt => opt.MapFrom(src => Kelvin2Celsius((decimal)src.BatTemp)))
            .ForMember(dest => dest.BatteryVoltageMv, opt => opt.MapFrom(src => src.VoltageMv));

        // Reverses the battery map field by field. ChargeState comes back from BatteryState, and
        // BatTemp is rebuilt from the stored Celsius value by passing it, cast to decimal, through
        // Celsius2Kelvin, mirroring the decimal cast before Kelvin2Celsius on the way in. No rule
        // here sets Voltage; among these maps, only the BLE-item map below fills it.
        p.CreateMap<Entities.Db.Inventory.InventoryBattery, SDK.Models.IncomingEvents.BatteryData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.AvgCurr, opt => opt.MapFrom(src => src.BatteryAvgCurr))
            .ForMember(dest => dest.Capacity, opt => opt.MapFrom(src => src.BatteryCapacity))
            .ForMember(dest => dest.ChargeState, opt => opt.MapFrom(src => src.BatteryState))
            .ForMember(dest => dest.SOC, opt => opt.MapFrom(src => src.BatterySoc))
            .ForMember(dest => dest.SOH, opt => opt.MapFrom(src => src.BatterySoh))
            .ForMember(dest => dest.BatTemp, opt => opt.MapFrom(src => Celsius2Kelvin((decimal)src.BatteryTemp)))
            .ForMember(dest => dest.VoltageMv, opt => opt.MapFrom(src => src.BatteryVoltageMv));

        // This builds a BatteryData from a BLE item. EventTime comes from the item and Voltage from
        // byte 3, kept unsigned as the raw voltage, 0..255. Every other member is a fixed
        // placeholder; the BatTemp constant and the Discharging state are not readings.
        p.CreateMap<Entities.Db.Inventory.InventoryBleItem, SDK.Models.IncomingEvents.BatteryData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.AvgCurr, opt => opt.MapFrom(src => 0))
            .ForMember(dest => dest.BatTemp, opt => opt.MapFrom(src => 27315u))
            .ForMember(dest => dest.Capacity, opt => opt.MapFrom(src => 0))
            .ForMember(dest => dest.ChargeState, opt => opt.MapFrom(src => SDK.Models.IncomingEvents.BatteryData.Types.ChargeState.Discharging))
            .ForMember(dest => dest.SOC, opt => opt.MapFrom(src => 0))
            .ForMember(dest => dest.SOH, opt => opt.MapFrom(src => 0))
            .ForMember(dest => dest.VoltageMv, opt => opt.MapFrom(src => 0))
            .ForMember(dest => dest.Voltage, opt => opt.MapFrom(src => src.Data[3]));
        #endregion

        #region InventoryBluetooth
        // A same-type map with no rules, so mapping one InventoryBluetooth onto another copies
        // each member by name. This lets one row's values be written into an existing instance
        // through IMapper.Map(source, destination).
        p.CreateMap<Entities.Db.Inventory.InventoryBluetooth, Entities.Db.Inventory.InventoryBluetooth>();
        #endregion

        #region InventoryFall
        // Duration is stored as FallDuration. This method registers no map from InventoryFall back
        // to FallData, so stored falls are only converted into the other entity shapes grouped
        // below.
        p.CreateMap<SDK.Models.IncomingEvents.FallData, Entities.Db.Inventory.InventoryFall>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.FallDuration, opt => opt.MapFrom(src => src.Duration))
            ;
        #endregion

        #region InventoryDistance
        // SensValue is copied into DistanceValues as a collection. The device's MinValue is stored
        // as DistanceMinValue, as sent, and the reverse map sends it back as MinValue.
        p.CreateMap<SDK.Models.IncomingEvents.DistanceData, Entities.Db.Inventory.InventoryDistance>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.DistanceMinValue, opt => opt.MapFrom(src => src.MinValue))
            .ForMember(dest => dest.DistanceValues, opt => opt.MapFrom(src => src.SensValue))
            ;

        // Mirror of the inbound distance map. DistanceValues goes back into SensValue and
        // DistanceMinValue into MinValue with no scaling in either direction, so the stored values
        // are the numbers the device sent.
        p.CreateMap<Entities.Db.Inventory.InventoryDistance, SDK.Models.IncomingEvents.DistanceData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.SensValue, opt => opt.MapFrom(src => src.DistanceValues))
            .ForMember(dest => dest.MinValue, opt => opt.MapFrom(src => src.DistanceMinValue))
            ;

        // Same-type copy for distance rows, used like the Bluetooth one to copy every member of
        // one instance onto another.
        p.CreateMap<Entities.Db.Inventory.InventoryDistance, Entities.Db.Inventory.InventoryDistance>();
        #endregion

        #region InventoryLocation
        // Stored longitude and latitude are the wire integers divided by geoDecimals. The map at 124
        // multiplies by the same constant, so both directions must change together or coordinates
        // will drift on a round trip. Speed stays the wire integer, which readers divide by
        // speedDecimals; course is copied without scaling.
        p.CreateMap<SDK.Models.IncomingEvents.GNSS.Types.DataPoint, Entities.Db.Inventory.InventoryLocation>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.LocationLon, opt => opt.MapFrom(src => src.Lon / geoDecimals))
            .ForMember(dest => dest.LocationLat, opt => opt.MapFrom(src => src.Lat / geoDecimals))
            .ForMember(dest => dest.LocationSpeed, opt => opt.MapFrom(src => src.Speed))
            .ForMember(dest => dest.LocationCourse, opt => opt.MapFrom(src => src.Course))
            ;

        // Multiplies back by the same geoDecimals the inbound map divided by. Speed and Course go
        // back unchanged, matching the inbound map that stored them without scaling.
        p.CreateMap<Entities.Db.Inventory.InventoryLocation, SDK.Models.IncomingEvents.GNSS.Types.DataPoint>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.Lon, opt => opt.MapFrom(src => src.LocationLon * geoDecimals))
            .ForMember(dest => dest.Lat, opt => opt.MapFrom(src => src.LocationLat * geoDecimals))
            .ForMember(dest => dest.Speed, opt => opt.MapFrom(src => src.LocationSpeed))
            .ForMember(dest => dest.Course, opt => opt.MapFrom(src => src.LocationCourse))
            ;
        #endregion

        #region InventoryMotion
        // The motion message carries its state in a member named Tag, which is stored as
        // MotionState. The reverse map below renames it back.
        p.CreateMap<SDK.Models.IncomingEvents.MotionData, Entities.Db.Inventory.InventoryMotion>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.MotionState, opt => opt.MapFrom(src => src.Tag));

        // Inverse of the motion map: MotionState returns to Tag and the time is Encoded.
        p.CreateMap<Entities.Db.Inventory.InventoryMotion, SDK.Models.IncomingEvents.MotionData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.Tag, opt => opt.MapFrom(src => src.MotionState));
        #endregion

        #region InventoryPoint
        // InventoryLocation and InventoryPoint are mapped both ways by member-name matching only.
        // Only members with the same name on both types carry over, and no geoDecimals scaling is
        // applied between these two entities.
        p.CreateMap<Entities.Db.Inventory.InventoryLocation, Entities.Db.Inventory.InventoryPoint>()
            .ReverseMap();

        // Same-type copy for point rows.
        p.CreateMap<Entities.Db.Inventory.InventoryPoint, Entities.Db.Inventory.InventoryPoint>();
        #endregion

        #region InventoryPressure
        // Value is divided by 100D, so the stored PressureValue is a double: a wire value of
        // 101325 becomes 1013.25. Temperature is cast to decimal and run through Kelvin2Celsius,
        // like the battery and temperature-sensor readings.
        p.CreateMap<SDK.Models.IncomingEvents.PressureData, Entities.Db.Inventory.InventoryPressure>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.PressureTemperature, opt => opt.MapFrom(src => Kelvin2Celsius((decimal)src.Temperature)))
            .ForMember(dest => dest.PressureValue, opt => opt.MapFrom(src => src.Value / 100D))
            ;

        // This reverses the /100 scaling from 151. The decimal keeps the double's shortest digits and
        // the uint cast truncates toward zero, so a stored 1013.259 goes back out as 101325, not
        // 101326. A value that came from the wire round-trips exactly only when it has at most two
        // decimals.
        p.CreateMap<Entities.Db.Inventory.InventoryPressure, SDK.Models.IncomingEvents.PressureData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.Temperature, opt => opt.MapFrom(src => Celsius2Kelvin((decimal)src.PressureTemperature)))
            .ForMember(dest => dest.Value, opt => opt.MapFrom(src => (uint)((decimal)src.PressureValue * 100M)));
        #endregion

        #region InventorySatInfo
        // Each SatInfo member is copied one-to-one into a SatInfo-prefixed column with no unit
        // change. The reverse map below uses the same seven pairs, so a field added to one side
        // needs a rule on both.
        p.CreateMap<SDK.Models.IncomingEvents.GNSS.Types.SatInfo, Entities.Db.Inventory.InventorySatInfo>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.SatInfoAzimuth, opt => opt.MapFrom(src => src.SatAzimuth))
            .ForMember(dest => dest.SatInfoElevation, opt => opt.MapFrom(src => src.SatElevation))
            .ForMember(dest => dest.SatInfoFixMode, opt => opt.MapFrom(src => src.FixMode))
            .ForMember(dest => dest.SatInfoNum, opt => opt.MapFrom(src => src.SatNum))
            .ForMember(dest => dest.SatInfoSignal, opt => opt.MapFrom(src => src.SatSignal))
            .ForMember(dest => dest.SatInfoSatsInView, opt => opt.MapFrom(src => src.SatsInView))
            .ForMember(dest => dest.SatInfoSatsUsed, opt => opt.MapFrom(src => src.SatsUsed));

        // Inverse of the satellite map: each SatInfo-prefixed column goes back to its message
        // member, and the time is Encoded.
        p.CreateMap<Entities.Db.Inventory.InventorySatInfo, SDK.Models.IncomingEvents.GNSS.Types.SatInfo>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.SatAzimuth, opt => opt.MapFrom(src => src.SatInfoAzimuth))
            .ForMember(dest => dest.SatElevation, opt => opt.MapFrom(src => src.SatInfoElevation))
            .ForMember(dest => dest.FixMode, opt => opt.MapFrom(src => src.SatInfoFixMode))
            .ForMember(dest => dest.SatNum, opt => opt.MapFrom(src => src.SatInfoNum))
            .ForMember(dest => dest.SatSignal, opt => opt.MapFrom(src => src.SatInfoSignal))
            .ForMember(dest => dest.SatsInView, opt => opt.MapFrom(src => src.SatInfoSatsInView))
            .ForMember(dest => dest.SatsUsed, opt => opt.MapFrom(src => src.SatInfoSatsUsed));
        #endregion

        #region InventoryShock
        // The shock message names its timestamp EventTimeMs rather than EventTime, so it is
        // decoded by an explicit rule with the same decoder as every other time here. TimeExceedMs
        // is stored as ShockDuration, ThresholdTime as ShockThresholdDuration and ThresholdTag as
        // ShockThresholdNum. ThresholdLevel keeps its value under the ShockThresholdLevel name.
        p.CreateMap<SDK.Models.IncomingEvents.ShockData, Entities.Db.Inventory.InventoryShock>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTimeMs)))
            .ForMember(dest => dest.ShockDuration, opt => opt.MapFrom(src => src.TimeExceedMs))
            .ForMember(dest => dest.ShockThresholdDuration, opt => opt.MapFrom(src => src.ThresholdTime))
            .ForMember(dest => dest.ShockThresholdNum, opt => opt.MapFrom(src => src.ThresholdTag))
            .ForMember(dest => dest.ShockThresholdLevel, opt => opt.MapFrom(src => src.ThresholdLevel));

        // Encodes the time back into EventTimeMs. Renaming either timestamp member means changing
        // both shock maps, or the time is no longer carried.
        p.CreateMap<Entities.Db.Inventory.InventoryShock, SDK.Models.IncomingEvents.ShockData>()
            .ForMember(dest => dest.EventTimeMs, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.TimeExceedMs, opt => opt.MapFrom(src => src.ShockDuration))
            .ForMember(dest => dest.ThresholdTime, opt => opt.MapFrom(src => src.ShockThresholdDuration))
            .ForMember(dest => dest.ThresholdTag, opt => opt.MapFrom(src => src.ShockThresholdNum))
            .ForMember(dest => dest.ThresholdLevel, opt => opt.MapFrom(src => src.ShockThresholdLevel));
        #endregion

        #region InventorySos
        // An SOS message needs only its time decoded; any other members pass by name.
        p.CreateMap<SDK.Models.IncomingEvents.SOSData, Entities.Db.Inventory.InventorySos>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)));

        // Inverse of the SOS map; only the time is Encoded explicitly.
        p.CreateMap<Entities.Db.Inventory.InventorySos, SDK.Models.IncomingEvents.SOSData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)));
        #endregion

        #region InventorySystem
        // Unlike the sensor maps, system messages get no EventTime rule here; only the versions
        // and the reset cause are renamed. HwVer goes to the hardware column and FwVer to the
        // software column.
        p.CreateMap<SDK.Models.IncomingEvents.SystemData, Entities.Db.Inventory.InventorySystem>()
            .ForMember(dest => dest.SystemHardwareVersion, opt => opt.MapFrom(src => src.HwVer))
            .ForMember(dest => dest.SystemSoftwareVersion, opt => opt.MapFrom(src => src.FwVer))
            .ForMember(dest => dest.SystemResetCause, opt => opt.MapFrom(src => src.ResetCause));

        // Inverse of the system map, renaming the same three members back.
        p.CreateMap<Entities.Db.Inventory.InventorySystem, SDK.Models.IncomingEvents.SystemData>()
            .ForMember(dest => dest.HwVer, opt => opt.MapFrom(src => src.SystemHardwareVersion))
            .ForMember(dest => dest.FwVer, opt => opt.MapFrom(src => src.SystemSoftwareVersion))
            .ForMember(dest => dest.ResetCause, opt => opt.MapFrom(src => src.SystemResetCause));

        // Builds a Version from a stored system row, including SettingsVersion taken from
        // SystemSettingsVersion.
        p.CreateMap<Entities.Db.Inventory.InventorySystem, Entities.Db.Inventory.Version>()
            .ForMember(dest => dest.HardwareVersion, opt => opt.MapFrom(src => src.SystemHardwareVersion))
            .ForMember(dest => dest.SoftwareVersion, opt => opt.MapFrom(src => src.SystemSoftwareVersion))
            .ForMember(dest => dest.SettingsVersion, opt => opt.MapFrom(src => src.SystemSettingsVersion));

        // Builds a Version straight from the message. SettingsVersion has no rule here, so it gets
        // only what name matching finds on SystemData, unlike the map from InventorySystem above.
        p.CreateMap<SDK.Models.IncomingEvents.SystemData, Entities.Db.Inventory.Version>()
            .ForMember(dest => dest.HardwareVersion, opt => opt.MapFrom(src => src.HwVer))
            .ForMember(dest => dest.SoftwareVersion, opt => opt.MapFrom(src => src.FwVer));
        #endregion

        #region InventoryTemperature
        // Uses the same Kelvin2Celsius conversion as the battery and pressure temperatures; the
        // reverse map below applies Celsius2Kelvin.
        p.CreateMap<SDK.Models.IncomingEvents.TemperatureData, Entities.Db.Inventory.InventoryTemperature>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Decode(src.EventTime)))
            .ForMember(dest => dest.TemperatureValue, opt => opt.MapFrom(src => Kelvin2Celsius((decimal)src.Value)));

        // Inverse of the temperature map. TemperatureValue is cast to decimal before
        // Celsius2Kelvin, the same pattern as the battery and pressure maps.
        p.CreateMap<Entities.Db.Inventory.InventoryTemperature, SDK.Models.IncomingEvents.TemperatureData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.Value, opt => opt.MapFrom(src => Celsius2Kelvin((decimal)src.TemperatureValue)));

        // Reads byte 4 of Data as whole degrees Celsius and converts it to the message's
        // hundredths-of-kelvin scale by adding 273.15 and multiplying by 100. For example, a byte
        // of 25 gives (25 + 273.15) × 100 = 29815.00. The byte is unsigned, so only 0..255 °C can
        // be expressed, giving 27315.00 to 52815.00. Data must hold at least five bytes.
        p.CreateMap<Entities.Db.Inventory.InventoryBleItem, SDK.Models.IncomingEvents.TemperatureData>()
            .ForMember(dest => dest.EventTime, opt => opt.MapFrom(src => SDK.Concrete.Helpers.EventTimeDecoder.Encode(src.EventTime)))
            .ForMember(dest => dest.Value, opt => opt.MapFrom(src => (src.Data[4] + 273.15m) * 100.00m))
            ;

        #endregion

        #region InventoryRaw
        // Each InventoryRaw pair in this group is mapped both ways by member-name matching only,
        // so a raw row can become a typed sensor entity and back again. A member renamed on either
        // side is no longer copied by these maps.
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryAccelerometer>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryAngle>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryBattery>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryBluetooth>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryDangerZone>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryDistance>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryFall>()
            .ReverseMap();
        // Location goes through name matching only here. Unlike the message maps, coordinates are
        // copied as stored, with no geoDecimals scaling.
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryLocation>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryMotion>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryOnline>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryOutOfRange>()
            .ReverseMap();
        // Pressure rows copy PressureValue as stored, already divided by 100. The ×100 only
        // happens in the map to PressureData.
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryPressure>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventorySatInfo>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventorySensorInt>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryShock>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventorySos>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventorySystem>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryRaw, Entities.Db.Inventory.InventoryTemperature>()
            .ReverseMap();
        #endregion

        #region InventoryState
        // State rows map both ways by name to each of the 27 entity types in this group. These
        // include event-only types such as InventoryOn, InventoryPutOn and InventoryTakeOff, which
        // have no message map in this method. This group covers InventoryPoint, but not
        // InventoryLocation or InventoryAccelerometer, which appear only in the raw group.
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryActive>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryAngle>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryBattery>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryBluetooth>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryChargeLow>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryChargeOff>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryChargeOn>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryCondition>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryDangerZone>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryDistance>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryFall>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryMotion>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryOn>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryOnline>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryOutOfRange>()
            .ReverseMap();
        // State converts to InventoryPoint, not InventoryLocation. Code holding a location must
        // therefore go through the Location-to-Point map above to reach a state row.
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryPoint>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryPressure>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventorySatInfo>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventorySensorInt>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryShock>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventorySos>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventorySystem>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryTemperature>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryWentOffline>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryWentOnline>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryPutOn>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryState, Entities.Db.Inventory.InventoryTakeOff>()
            .ReverseMap();
        #endregion

        #region InventoryIncident
        // Incident rows convert one way only, by name matching, into event and alarm entities. No
        // ReverseMap is called, so these types cannot be turned back into an InventoryIncident
        // through this group.
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryDangerZone>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryFall>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryOutOfRange>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryShock>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventorySos>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventorySystem>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryChargeLow>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryChargeOff>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryChargeOn>()
            ;
        // InventoryChargeEvents, InventoryWentOnOff and InventoryPutEvents appear only in this
        // incident group, not in the state or lookup groups.
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryChargeEvents>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryWentOffline>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryWentOnline>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryWentOnOff>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryPutEvents>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryPutOn>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryIncident, Entities.Db.Inventory.InventoryTakeOff>()
            ;
        #endregion

        #region InventoryAnalog
        // Analog timeline rows convert one way, by name, into the seven types listed here, all of
        // them kinds of reading that change over time. No reverse map is registered.
        p.CreateMap<Entities.Db.Inventory.InventoryAnalogTimeline, Entities.Db.Inventory.InventoryActive>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryAnalogTimeline, Entities.Db.Inventory.InventoryAngle>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryAnalogTimeline, Entities.Db.Inventory.InventoryCondition>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryAnalogTimeline, Entities.Db.Inventory.InventoryMotion>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryAnalogTimeline, Entities.Db.Inventory.InventoryOn>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryAnalogTimeline, Entities.Db.Inventory.InventoryOnline>()
            ;
        p.CreateMap<Entities.Db.Inventory.InventoryAnalogTimeline, Entities.Db.Inventory.InventorySensorInt>()
            ;
        #endregion

        #region InventoryLookupCondition
        // Lookup-condition rows map both ways, by name, to the same 27 entity types as the state
        // group. Adding a type to one of these two groups usually means adding it to the other to
        // keep them aligned.
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryActive>()
                .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryAngle>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryBattery>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryBluetooth>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryChargeLow>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryChargeOff>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryChargeOn>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryCondition>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryDangerZone>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryDistance>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryFall>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryMotion>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryOn>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryOnline>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryOutOfRange>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryPoint>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryPressure>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventorySatInfo>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventorySensorInt>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryShock>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventorySos>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventorySystem>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryTemperature>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryWentOffline>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryWentOnline>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryPutOn>()
            .ReverseMap();
        p.CreateMap<Entities.Db.Inventory.InventoryLookupCondition, Entities.Db.Inventory.InventoryTakeOff>()
            .ReverseMap();
        #endregion

        #region others
        // Same-type maps for the two request models, so one request can be copied member by member
        // onto another instance or into a new one.
        p.CreateMap<Models.MetricsRequest, Models.MetricsRequest>();
        p.CreateMap<Models.ReportActivityRequest, Models.ReportActivityRequest>();
        #endregion
    }
}
