	/*
	 * Reports a helmet's Bluetooth location reading as an array of BleSensorResponse for a
	 * condition response. Like the other sensor services, both public methods hand the work to the
	 * shared condition helper, passing the alarm delay from BleSettings and GetConditionByEvent as
	 * the projection. The async form passes only the request, while GetCondition also passes a
	 * record supplied by the caller.
	 */
	using System.Threading.Tasks;
	using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
	using Server.Helmets.Query.Repository.Abstract.Helpers;
	using Server.Helmets.Query.Repository.Abstract.SensorEvents;
	using Server.Helmets.Query.Repository.Concrete.ComplexEvents;
	using Server.Helmets.Query.Repository.Entities.Db.Inventory;
	using Server.Helmets.Query.SDK.Enums;
	using Server.Helmets.Query.SDK.Models.Requests;
	using Server.Helmets.Query.SDK.Models.Responses;
	
	namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;
	
	public class BleService : IBleService
	{
	    /// <inheritdoc />
	    public BleService(BleSettings settings, ISpecificSensorConditionHelper conditionHelper)
	    {
	        _settings = settings;
	        _conditionHelper = conditionHelper;
	    }
	    
	    /// <inheritdoc />
	    public Task<HelmetConditionItemResponse<BleSensorResponse[]>> GetConditionAsync(ConditionRequest request) =>
	        _conditionHelper.GetAsync<BleSensorResponse[], InventoryBluetooth>(
	            request, 
	            _settings.AlarmDelay, 
	            GetConditionByEvent);
	    
	    /// <inheritdoc />
	    public HelmetConditionItemResponse<BleSensorResponse[]> GetCondition(ConditionRequest request, InventoryBluetooth sensor) => 
	        _conditionHelper.Get<BleSensorResponse[], InventoryBluetooth>(
	            request, 
	            sensor, 
	            _settings.AlarmDelay, 
	            GetConditionByEvent);
	
	    /// <summary>
	    /// A null record gives null, and any other record gives a one-element array. There is no
	    /// MetricsState check here, unlike the angle and distance services, so a disabled record
	    /// still produces an entry.
	    /// </summary>
	    private BleSensorResponse[]? GetConditionByEvent(InventoryBluetooth sensor) => sensor switch
	    {
	        null => null,
	        _ => [
	            new BleSensorResponse
	            {
	                // Address is filled from the radar field. The explicit casts convert
	                // LocationRadar, LocationZ and LocationRssi to the response's ulong and int
	                // fields.
	                Address = (ulong)sensor.LocationRadar,
	                Name = sensor.BluetoothName,
	                Lat = sensor.LocationLat,
	                Lon = sensor.LocationLon,
	                Z = (int)sensor.LocationZ,
	                Rssi = (int)sensor.LocationRssi
	            }
	        ]
	    };
	
	    private readonly BleSettings _settings;
	
	    private readonly ISpecificSensorConditionHelper _conditionHelper;
	}
	
	/// <summary>
	/// Settings handed to BleService. AlarmDelay defaults to 360 when the configuration leaves it
	/// unset.
	/// </summary>
	public record BleSettings
	{
	    public int AlarmDelay { get; set; } = 360;
	}
