/*
 * Builds a helmet's GPS condition and GeoJSON tracks from inventory location and satellite
 * records. For condition requests, the shared condition helper runs twice: once for location
 * points and once for satellite info. Each pass uses its own GetConditionByEvent overload, and the
 * satellite figures are then merged into the location result. For track requests, points are
 * loaded from the sensors repository, split into the last point before the window and the points
 * inside it, and passed to the track factory.
 */
using Server.Helmets.Query.Repository.Abstract;
using Server.Helmets.Query.Repository.Abstract.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Abstract.Mem;
using Server.Helmets.Query.Repository.Abstract.SensorEvents;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using ISpecificSensorsRepository = Server.Helmets.Query.Repository.Abstract.Db.Inventory.ISpecificSensorsRepository;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Lib.Geo.Models;

namespace Server.Helmets.Query.Repository.Concrete.SensorEvents;

public class GnssService : IGnssService
{
    /// <summary>
    /// Supplies AlarmDelay, passed to the condition helper, and KmHPrecision, the divisor applied
    /// to speed.
    /// </summary>
    private readonly GnssSettings _settings;
    private readonly ISpecificSensorsRepository _repo;
    private readonly ISpecificSensorConditionHelper _helper;
    private readonly IGeofencesRepository _geofencesRepo;
    private readonly ITrackFactory _trackFactory;

    public GnssService(
        GnssSettings settings,
        ISpecificSensorsRepository repo,
        IGeofencesRepository geofencesRepo,
        ISpecificSensorConditionHelper helper,
        ITrackFactory trackFactory)
    {
        _settings = settings;
        _repo = repo;
        _geofencesRepo = geofencesRepo;
        _helper = helper;
        _trackFactory = trackFactory;
    }

    /// <summary>
    /// Returns condition of gps from specified by date interval
    /// </summary>
    /// <param name="request">Condition request</param>
    public async Task<HelmetConditionItemResponse<GpsSensorResponse>> GetConditionAsync(ConditionRequest request)
    {
        // Both calls share the request and delay; overload resolution picks the
        // GetConditionByEvent that matches the second type argument.
        var gpsData = await _helper.GetAsync<GpsSensorResponse, InventoryPoint>(request, _settings.AlarmDelay, GetConditionByEvent);
        var satData = await _helper.GetAsync<GpsSensorResponse, InventorySatInfo>(request, _settings.AlarmDelay, GetConditionByEvent);
        
        // If either result or its Condition is null, the location result is returned as is. A
        // missing satellite record leaves Sats unset instead of failing, and a null location
        // result gives null.
        if (gpsData?.Condition == null || satData?.Condition == null)
            return gpsData;
        
        // Only the two satellite fields are copied; everything else comes from the location
        // record.
        gpsData.Condition.Sats = satData.Condition.Sats;
        gpsData.Condition.SatsAvgSignal = satData.Condition.SatsAvgSignal;
        
        return gpsData;
    }
	
	/// <summary>
    /// Return sensor condition by last point 
    /// </summary>
    /// <param name="point">Point</param>
    /// <param name="request">Condition request</param>
    public HelmetConditionItemResponse<GpsSensorResponse> GetCondition(ConditionRequest request, InventoryPoint point, InventorySatInfo sats)
    {
        // Same merge as GetConditionAsync, applied to records the caller already holds.
        var gpsData = _helper.Get<GpsSensorResponse, InventoryPoint>(request, point, _settings.AlarmDelay, GetConditionByEvent);
        var satData = _helper.Get<GpsSensorResponse, InventorySatInfo>(request, sats, _settings.AlarmDelay, GetConditionByEvent);
        
        if (gpsData?.Condition == null || satData?.Condition == null)
            return gpsData;
        
        gpsData.Condition.Sats = satData.Condition.Sats;
        gpsData.Condition.SatsAvgSignal = satData.Condition.SatsAvgSignal;
        
        return gpsData;
    }

    /// <summary>
    /// Returns tracks from specified by date interval
    /// </summary>
    /// <param name="eventsRequests">Events request</param>
    public async Task<HelmetTracksGeoJSONResponse?> GetTracksAsync(EventsRequest eventsRequests)
    {
        // The window is widened one hour back so that the last point before From can start the
        // track; Serial, To and TypesRange are kept.
        var oldEventsRequests = new EventsRequest
        {
            Serial = eventsRequests.Serial,
            From = eventsRequests.From.AddHours(-1),
            To = eventsRequests.To,
            TypesRange = eventsRequests.TypesRange
        };

        var points = await _repo.GetEventsAsync<InventoryPoint>(oldEventsRequests);

        if (points == null || !points.Any())
            return null;

        // Example: with From at 10:00 the query starts at 09:00, and of points at 09:20 and 09:40
        // the later becomes previous. Points from 10:00 onward, oldest first, form the track, and
        // previous is null if the extra hour is empty.
        var previous = points.Where(x => x.EventTime < eventsRequests.From).OrderByDescending(x => x.EventTime).FirstOrDefault();
        var current = points.Where(x => x.EventTime >= eventsRequests.From).OrderBy(x => x.EventTime);

        // If no point lies at or after From, GetTracks returns null even when a previous point
        // exists.
        return GetTracks(eventsRequests, previous, current);
    }


    /// <summary>
    /// Convert points to geo json
    /// </summary>
    /// <param name="points">Points</param>
    /// <param name="eventsRequests">Request</param>
    public HelmetTracksGeoJSONResponse? GetTracks(EventsRequest eventsRequests, IEnumerable<InventoryPoint> points)
    {
        if (points == null || !points.Any())
            return null;

        // This overload gives the factory only the serial, with no previous point.
        return _trackFactory.Create(points.ToArray(), eventsRequests.Serial);
    }

    /// <summary>
    /// Convert points to geo json
    /// </summary>
    /// <param name="points">Points</param>
    /// <param name="previous">Previous point</param>
    /// <param name="eventsRequests">Request</param>
    public HelmetTracksGeoJSONResponse? GetTracks(EventsRequest eventsRequests, InventoryPoint previous, IEnumerable<InventoryPoint> points)
    {
        if (points == null || !points.Any())
            return null;

        return _trackFactory.Create(eventsRequests, previous, points.ToArray());
    }

    /// <summary>
    /// A null record gives null, which the helper receives as no condition.
    /// </summary>
    private GpsSensorResponse? GetConditionByEvent(InventoryPoint? sensor)
    {
        if (sensor == null)
            return null;

        var geofences = new List<GeofenceConditionResponse>();

        if (sensor.LocationGeofences != null && sensor.LocationGeofences.Length > 0)
        {
            // Ids not found in the geofences repository are skipped, so the list can be shorter
            // than LocationGeofences or empty.
            foreach (var geofenceId in sensor.LocationGeofences!)
            {
                var geofence = _geofencesRepo.GetById(geofenceId);

                if (geofence != null)
                    geofences.Add(new GeofenceConditionResponse
                    {
                        Id = geofence.Id,
                        Name = geofence.Name,
                        Floors = geofence.Floors
                    });
            }
        }

        // Speed is the raw value divided by KmHPrecision and truncated, so 125 with a precision of
        // 10 gives 12.5, reported as 12. The point is built latitude first, then longitude.
        return new GpsSensorResponse
        {
            Speed = (int)((float)sensor.LocationSpeed / _settings.KmHPrecision),
            Course = (int)sensor.LocationCourse,
            Point = new Point
            {
                sensor.LocationLat,
                sensor.LocationLon
            },
            Geofences = geofences
        };
    }

    /// <summary>
    /// Fills only the satellite fields that the callers copy into the location result.
    /// </summary>
    private static GpsSensorResponse? GetConditionByEvent(InventorySatInfo? sensor)
    {
        if (sensor == null)
            return null;
        
        return new GpsSensorResponse
        {
            Sats = (int)sensor.SatInfoSatsUsed!,
            SatsAvgSignal = sensor.SatInfoSignal
        };
    }
}
