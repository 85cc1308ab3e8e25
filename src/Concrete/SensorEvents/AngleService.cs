	/*
	 * Turns the angle sensor record into a nullable tilt value for a helmet condition response.
	 * Both public methods hand the work to the shared condition helper. Each passes the alarm
	 * delay from PutOnOffSettings and GetConditionByEvent as the projection. The async form passes
	 * only the request, while GetCondition also passes a sensor record that the caller has already
	 * loaded.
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
	
	public class AngleService : IAngleService
	{
	    /// <inheritdoc />
	    public AngleService(PutOnOffSettings settings, ISpecificSensorConditionHelper conditionHelper)
	    {
	        _settings = settings;
	        _conditionHelper = conditionHelper;
	    }
	    
	    /// <inheritdoc />
	    public async Task<HelmetConditionItemResponse<int?>> GetConditionAsync(ConditionRequest request) =>
	        await _conditionHelper.GetAsync<int?, InventoryAngle>(
	            request, 
	            _settings.AlarmDelay, 
	            GetConditionByEvent);
	
	    /// <inheritdoc />
	    public HelmetConditionItemResponse<int?> GetCondition(ConditionRequest request, InventoryAngle sensor) =>
	        _conditionHelper.Get<int?, InventoryAngle>(
	            request, 
	            sensor, 
	            _settings.AlarmDelay, 
	            GetConditionByEvent);
	
	    /// <summary>
	    /// A missing record and a record whose MetricsState is Disabled both give null. Otherwise
	    /// the result is AngleTilt, which may itself be null.
	    /// </summary>
	    private int? GetConditionByEvent(InventoryAngle? sensor) => sensor switch
	    {
	        null => null,
	        { MetricsState: MetricsState.Disabled } => null,
	        _ => sensor?.AngleTilt is { } a 
	            ? a 
	            : (int?)null
	    };
	
	    /// <summary>
	    /// The PutOnOffSettings type also supplies the delay for DistanceService.
	    /// </summary>
	    private readonly PutOnOffSettings _settings;
	
	    private readonly ISpecificSensorConditionHelper _conditionHelper;
	}
