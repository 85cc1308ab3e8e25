/*
 * Resolves a helmet's current time zone as a condition and falls back to UTC with a zero offset
 * whenever nothing is known. Requests that end within the last minute read through an in-memory
 * store. On a miss, that store is filled from the time zone repository, and a placeholder is
 * stored when the repository has nothing. Older requests query the repository directly.
 * GetTzCondition then builds the response from the chosen entity, including how many seconds
 * separate its event from the end of the request.
 */
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Mem;
using Server.Helmets.Query.Repository.Abstract.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using ISpecificSensorsRepository = Server.Helmets.Query.Repository.Abstract.Mem.ISpecificSensorsRepository;

namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;

/// <inheritdoc cref="ITimezoneService" />
public class TimezoneService : ITimezoneService{
    /// <summary>
    /// This single shared instance is returned as the condition whenever no usable time zone entity
    /// exists.
    /// </summary>
    private static readonly TimezoneResponse _defaultTz = new(){
        OffsetMinutes = 0,
        OlsonName = "UTC"
    };

    private readonly IReferenceRepository<Timezone> _timezoneRepo;
    private readonly ISpecificSensorsRepository _memRepo;


    /// <inheritdoc />
    public TimezoneService(
        IReferenceRepository<Timezone> timezoneRepo,
        ISpecificSensorsRepository memRepo
    ){
        _timezoneRepo = timezoneRepo;

        _memRepo = memRepo;
    }

    /// <inheritdoc />
    public async Task<HelmetConditionItemResponse<TimezoneResponse>> GetConditionAsync(ConditionRequest request){
        return await GetTzConditionAsync(request);
    }

    /// <inheritdoc />
    public HelmetConditionItemResponse<TimezoneResponse> GetCondition(ConditionRequest request, Timezone sensor){
        return GetTzCondition(request, sensor);
    }

    private static TimezoneResponse? GetConditionByEvent(Timezone sensor){
        return sensor == null
            ? _defaultTz
            : new TimezoneResponse{
                OffsetMinutes = sensor.OffsetMinutes,
                OlsonName = sensor.OlsonName
            };
    }

    private async Task<HelmetConditionItemResponse<TimezoneResponse>> GetTzConditionAsync(
        ISpecificConditionRequest request){
        Timezone? sensor;
        // For example, a To value 30 seconds ago takes the memory path, while a To value five
        // minutes ago goes straight to the repository.
        var expirationTime = DateTimeOffset.UtcNow.AddMinutes(-1);
        if (request.To > expirationTime){
            sensor = _memRepo.GetCondition<Timezone>(request);

            if (sensor == null){
                sensor = await _timezoneRepo.GetLastBySerialAsync(request.HelmetSerial, request.To);
                // The placeholder is stored so that later lookups find an entry in memory instead
                // of querying the repository again. Its Serial is then set to 0 on the local
                // object so the check below treats it as absent.
                if (sensor == null){
                    sensor = new Timezone{ Serial = request.HelmetSerial, EventTime = DateTimeOffset.UtcNow };
                    _memRepo.SetCondition(sensor); //save null-entity to memory
                    sensor.Serial = 0;
                }
                else _memRepo.SetCondition(sensor);
            }

            // A Serial of 0 marks a placeholder, whether it was just created or read back from
            // memory. It becomes null, and the UTC default is reported.
            if (sensor.Serial == 0) sensor = null;
        }
        else{
            sensor = await _timezoneRepo.GetLastBySerialAsync(request.HelmetSerial, request.To);
        }

        return GetTzCondition(request, sensor);
    }

    private static HelmetConditionItemResponse<TimezoneResponse> GetTzCondition(ISpecificConditionRequest request,
        Timezone sensor){
        // Starts from the UTC default so that the early returns still carry a condition and an
        // unlimited AlarmNoDataDuration.
        var result = new HelmetConditionItemResponse<TimezoneResponse>{
            AlarmNoDataDuration = int.MaxValue,
            Condition = _defaultTz
        };

        if (sensor == null) return result;
        // An EventTime of DateTimeOffset.MinValue is treated the same as having no entity at all.
        if (sensor.EventTime == DateTimeOffset.MinValue) return result;


        result.EventTime = sensor.EventTime;
        result.ReceivedTime = sensor.ReceivedTime;
        // Counts whole seconds from the event to the request's To, truncated by the int cast, so
        // an event 90.7 seconds before To gives 90.
        result.NoDataDuration = (int)request.To.Subtract(result.EventTime).TotalSeconds;

        result.Condition = GetConditionByEvent(sensor);

        return result;
    }
}
