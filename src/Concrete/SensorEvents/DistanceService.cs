	/*
	 * Turns the distance sensor record into a nullable minimum-distance value for a helmet
	 * condition response. Both public methods hand the work to the shared condition helper,
	 * passing the alarm delay from PutOnOffSettings and GetConditionByEvent as the projection. The
	 * async form passes only the request, while GetCondition also passes a record that the caller
	 * already holds.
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
	
	public class DistanceService : IDistanceService
	{
	    /// <inheritdoc />
	    public DistanceService(PutOnOffSettings settings, ISpecificSensorConditionHelper conditionHelper)
	    {
	        _settings = settings;
	        _conditionHelper = conditionHelper;
	    }
	    
	    /// <inheritdoc />
	    public Task<HelmetConditionItemResponse<int?>> GetConditionAsync(ConditionRequest request) =>
	        _conditionHelper.GetAsync<int?, InventoryDistance>(
	            request, 
	            _settings.AlarmDelay, 
	            GetConditionByEvent);
	
	    /// <inheritdoc />
	    public HelmetConditionItemResponse<int?> GetCondition(ConditionRequest request, InventoryDistance sensor) =>
	        _conditionHelper.Get<int?, InventoryDistance>(
	            request, 
	            sensor, 
	            _settings.AlarmDelay, 
	            GetConditionByEvent);
	
	    /// <summary>
	    /// A missing record and a record whose MetricsState is Disabled both give null. Otherwise
	    /// the result is DistanceMinValue, which may itself be null.
	    /// </summary>
	    private int? GetConditionByEvent(InventoryDistance sensor) => sensor switch
	    {
	        null => null,
	        { MetricsState: MetricsState.Disabled } => null,
	        _ => sensor?.DistanceMinValue is { } d 
	            ? d
	            : (int?)null
	    };
	
	    /// <summary>
	    /// This is the same settings type that AngleService uses, so both services share one alarm
	    /// delay.
	    /// </summary>
	    private readonly PutOnOffSettings _settings;
	
	    private readonly ISpecificSensorConditionHelper _conditionHelper;
	}
