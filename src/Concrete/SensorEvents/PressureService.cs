using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Abstract.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;

/// <summary>
/// Settings for the pressure condition.
/// </summary>
public record PressureSettings
{
    /// <summary>
    /// Время скользящая окна обновления данных при отсутствии поступления
    /// новых данных
    /// </summary>
    public int AlarmDelay { get; set; } = 360;
}

public class PressureService : IPressureService
{
    private readonly PressureSettings _settings;
    private readonly ISpecificSensorConditionHelper _conditionHelper;

    public PressureService(PressureSettings settings, ISpecificSensorConditionHelper conditionHelper)
    {
        _settings = settings;
        _conditionHelper = conditionHelper;
    }

    /// <summary>
    /// Returns condition of pressure from specified by date interval
    /// </summary>
    /// <param name="request">Condition request</param>
    public Task<HelmetConditionItemResponse<float?>> GetConditionAsync(ConditionRequest request)
    {
        return _conditionHelper.GetAsync<float?, InventoryPressure>(request, _settings.AlarmDelay, GetConditionByEvent);
    }
    
    /// <summary>
    /// Return sensor condition by last point 
    /// </summary>
    /// <param name="sensor">Point</param>
    /// <param name="request">Condition request</param>
    public HelmetConditionItemResponse<float?> GetCondition(ConditionRequest request, InventoryPressure sensor)
    {
        return _conditionHelper.Get<float?, InventoryPressure>(request, sensor, _settings.AlarmDelay, GetConditionByEvent);
    }

    /// <summary>
    /// Returns null both when there is no event and when the metric state is OpenOther, so such a
    /// reading never shows as a pressure value.
    /// </summary>
    private static float? GetConditionByEvent(InventoryPressure? sensor)
    {
        if (sensor == null)
            return null;
        
        if (sensor.MetricsState == MetricsState.OpenOther)
            return null;
        
        // The cast throws if PressureValue is null.
        return (float)(sensor?.PressureValue);
    }
}
