/*
 * Resolves a helmet's current software, hardware and settings versions as a condition. The data
 * comes either from stored Version entities or from an InventorySystem reading converted with
 * AutoMapper. The asynchronous path reads recent requests through the in-memory store, using the
 * same placeholder scheme as TimezoneService, and sends older requests straight to the version
 * repository. GetVersionCondition builds the response, and Condition stays null when no usable
 * entity exists.
 */
using AutoMapper;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Mem;
using Server.Helmets.Query.Repository.Abstract.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Version = Server.Helmets.Query.Repository.Entities.Db.Inventory.Version;
using ISpecificSensorsRepository = Server.Helmets.Query.Repository.Abstract.Mem.ISpecificSensorsRepository;

namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;

/// <inheritdoc cref="IVersionService" />
public class VersionService : IVersionService{
    private readonly IMapper _mapper;
    private readonly IReferenceRepository<Version> _versionRepo;
    private readonly ISpecificSensorsRepository _memRepo;

    /// <inheritdoc />
    public VersionService(
        IMapper mapper,
        IReferenceRepository<Version> versionRepo,
        ISpecificSensorsRepository memRepo
    ){
        _mapper = mapper;
        _versionRepo = versionRepo;

        _memRepo = memRepo;
    }

    /// <inheritdoc />
    public async Task<HelmetConditionItemResponse<VersionResponse>> GetConditionAsync(ConditionRequest request){
        return await GetVersionConditionAsync(request);
    }

    /// <inheritdoc />
    public HelmetConditionItemResponse<VersionResponse> GetCondition(ConditionRequest request, Version sensor){
        return GetVersionCondition(request, sensor);
    }

    /// <inheritdoc />
    public HelmetConditionItemResponse<VersionResponse> GetCondition(ConditionRequest request,
        InventorySystem sensor){
        // A null InventorySystem yields a null response rather than an empty one. Otherwise the
        // reading is mapped to a Version entity and then handled like any stored version.
        if (sensor == null) return null;
        return GetVersionCondition(request, _mapper.Map<Version>(sensor));
    }

    /// <summary>
    /// Copies the three version fields, and returns null only for a null entity.
    /// </summary>
    private static VersionResponse? GetConditionByEvent(Version sensor){
        return sensor == null
            ? null
            : new VersionResponse{
                SoftwareVersion = sensor.SoftwareVersion,
                HardwareVersion = sensor.HardwareVersion,
                SettingsVersion = sensor.SettingsVersion
            };
    }

    private async Task<HelmetConditionItemResponse<VersionResponse>> GetVersionConditionAsync(
        ISpecificConditionRequest request){
        Version sensor;
        // Only requests whose To lies later than one minute before now use memory. For example, a
        // To value ten seconds ago reads memory, while a To value an hour ago goes to the
        // repository.
        var expirationTime = DateTimeOffset.UtcNow.AddMinutes(-1);
        if (request.To > expirationTime){
            sensor = _memRepo.GetCondition<Version>(request);

            if (sensor == null){
                sensor = await _versionRepo.GetLastBySerialAsync(request.HelmetSerial, request.To);
                // When the repository has no version, a placeholder with the helmet's serial and
                // the current time is stored in memory so that repeated lookups can be answered
                // from there. Its Serial is then set to 0 on the local object.
                if (sensor == null){
                    sensor = new Version{ Serial = request.HelmetSerial, EventTime = DateTimeOffset.UtcNow };
                    _memRepo.SetCondition(sensor); //save null-entity to memory
                    sensor.Serial = 0;
                }
                else _memRepo.SetCondition(sensor);
            }

            // A Serial of 0 marks a placeholder, so the entity is dropped and the response carries
            // no condition.
            if (sensor.Serial == 0) sensor = null;
        }
        else{
            sensor = await _versionRepo.GetLastBySerialAsync(request.HelmetSerial, request.To);
        }

        return GetVersionCondition(request, sensor);
    }

    private static HelmetConditionItemResponse<VersionResponse> GetVersionCondition(
        ISpecificConditionRequest request, Version sensor){
        // Unlike the time zone response, this one has no default condition, so Condition stays
        // unset on the early returns.
        var result = new HelmetConditionItemResponse<VersionResponse>{
            AlarmNoDataDuration = int.MaxValue
        };

        if (sensor == null) return result;
        // An EventTime of DateTimeOffset.MinValue counts as having no event time and gives the
        // same empty result as a null entity.
        if (sensor.EventTime == DateTimeOffset.MinValue) return result;


        result.EventTime = sensor.EventTime;
        result.ReceivedTime = sensor.ReceivedTime;
        // Counts seconds from EventTime to the request's To, truncated by the int cast, so an
        // event 2 minutes 5.5 seconds before To gives 125.
        result.NoDataDuration = (int)request.To.Subtract(result.EventTime).TotalSeconds;

        result.Condition = GetConditionByEvent(sensor);

        return result;
    }
}
