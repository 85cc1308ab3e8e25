using AutoMapper;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Models.IncomingEvents;

namespace Server.Helmets.Query.Repository.Mappers;

public static partial class MapSensors
{
    internal static void ConfigureSensorMaps(IMapperConfigurationExpression cfg)
    {
        // Bytes 0 to 2 are cast to sbyte, so axis values fall in -128..127 and 0xFF reads as -1. A
        // shorter Data array throws on indexing.
        cfg.CreateMap<InventoryBleItem, AccelerometerData>()
            .ForMember(dest => dest.X,
                opt => opt.MapFrom(src => (sbyte)src.Data[0]))
            .ForMember(dest => dest.Y,
                opt => opt.MapFrom(src => (sbyte)src.Data[1]))
            .ForMember(dest => dest.Z,
                opt => opt.MapFrom(src => (sbyte)src.Data[2]));

        // Each Kelvin-to-Celsius map has a reverse map back, so both directions must change
        // together.
        cfg.CreateMap<BatteryData, InventoryBattery>()
            .ForMember(dest => dest.BatteryTemp,
                opt => opt.MapFrom(src => Kelvin2Celsius((decimal)src.BatTemp)));

        cfg.CreateMap<InventoryBattery, BatteryData>()
            .ForMember(dest => dest.BatTemp,
                opt => opt.MapFrom(src => Celsius2Kelvin((decimal)src.BatteryTemp)));

        // Byte 3 is kept unsigned as the raw voltage, 0..255.
        cfg.CreateMap<InventoryBleItem, BatteryData>()
            .ForMember(dest => dest.Voltage,
                opt => opt.MapFrom(src => src.Data[3]));

        // DistanceMinValue holds the smallest reading, not the count, and Min throws when SensValue is
        // empty.
        cfg.CreateMap<DistanceData, InventoryDistance>()
            .ForMember(dest => dest.DistanceMinValue,
                opt => opt.MapFrom(src => src.SensValue.Min()))
            .ForMember(dest => dest.DistanceValues,
                opt => opt.MapFrom(src => src.SensValue.ToArray()));

        cfg.CreateMap<PressureData, InventoryPressure>()
            .ForMember(dest => dest.PressureTemperature,
                opt => opt.MapFrom(src => Kelvin2Celsius((decimal)src.Temperature)));

        cfg.CreateMap<InventoryPressure, PressureData>()
            .ForMember(dest => dest.Temperature,
                opt => opt.MapFrom(src => Celsius2Kelvin((decimal)src.PressureTemperature)));

        cfg.CreateMap<TemperatureData, InventoryTemperature>()
            .ForMember(dest => dest.TemperatureValue,
                opt => opt.MapFrom(src => Kelvin2Celsius((decimal)src.Value)));

        cfg.CreateMap<InventoryTemperature, TemperatureData>()
            .ForMember(dest => dest.Value,
                opt => opt.MapFrom(src => Celsius2Kelvin((decimal)src.TemperatureValue)));

        // Byte 4 is read as whole degrees Celsius, shifted to Kelvin and scaled by 100; a byte of
        // 25 gives (25 + 273.15) * 100 = 29815. Data needs at least five bytes.
        cfg.CreateMap<InventoryBleItem, TemperatureData>()
            .ForMember(dest => dest.Value,
                opt => opt.MapFrom(src => (src.Data[4] + 273.15m) * 100.00m));
    }
}
