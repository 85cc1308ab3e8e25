/*
 * Reports a helmet's latest temperature as a condition by handing the request to the shared
 * condition helper, together with a configurable alarm delay and a converter that scales the
 * reading's TemperatureValue.
 */
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Abstract.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;

/// <inheritdoc />
public record TemperatureSettings{
    /// <inheritdoc />
    public int AlarmDelay{ get; set; } = 360;
}

/// <inheritdoc />
public class TemperatureService : ITemperatureService{
    private const double AbsZero = 273.15;
    private const double koef = 100;
    private readonly TemperatureSettings _settings;
    private readonly ISpecificSensorConditionHelper _conditionHelper;


    /// <inheritdoc />
    public TemperatureService(
        TemperatureSettings settings,
        ISpecificSensorConditionHelper conditionHelper){
        _settings = settings;
        _conditionHelper = conditionHelper;
    }

    /// <inheritdoc />
    public Task<HelmetConditionItemResponse<double?>> GetConditionAsync(ConditionRequest request){
        // _settings.AlarmDelay, which is 360 unless configured otherwise, goes where the other
        // sensor services pass int.MaxValue.
        return _conditionHelper.GetAsync<double?, InventoryTemperature>(request, _settings.AlarmDelay,
            GetConditionByEvent);
    }

    /// <inheritdoc />
    public HelmetConditionItemResponse<double?> GetCondition(ConditionRequest request,
        InventoryTemperature sensor){
        return _conditionHelper.Get(request, sensor, _settings.AlarmDelay, GetConditionByEvent);
    }

    /// <summary>
    /// A reading flagged MetricsState.OutOfRange gives a null condition, the same as a missing
    /// reading, so out-of-range values never reach the conversion.
    /// </summary>
    private static double? GetConditionByEvent(InventoryTemperature sensor){
        if (sensor == null) return null;
        if (sensor.MetricsState == MetricsState.OutOfRange) return null;
        return Celsius2Kelvin(sensor.TemperatureValue);
    }

    /// <summary>
    /// Adds AbsZero and then multiplies by koef, so a TemperatureValue of 20 becomes (20 + 273.15)
    /// * 100 = 29315, and -10 becomes 26315.
    /// </summary>
    private static double Celsius2Kelvin(double celsius){
        return (celsius + AbsZero) * koef;
    }
}
