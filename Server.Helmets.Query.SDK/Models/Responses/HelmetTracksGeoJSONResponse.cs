/*
 * GeoJSON output of the track builder: each feature is a LineString of Point coordinate lists with
 * times, and its properties give the serial, time span, optional Z and geofence ids. Stats counts
 * source and result points and those marked teleport, split, poor accuracy or nearest.
 */
using Server.Lib.Geo.Models;

namespace Server.Helmets.Query.SDK.Models.Responses;

/// <summary>
/// GeoJSON feature collection of a helmet's track segments, with build statistics.
/// </summary>
public class HelmetTracksGeoJSONResponse
{
    public HelmetTracksStats Stats { get; set; }
    public List<Feature<LineString, HelmetTrackProperties>> Features { get; set; }
}

public class HelmetTracksStats
{
    public DateTimeOffset SrcFrom { get; set; }
    public DateTimeOffset SrcTo { get; set; }
    public int SrcPointsCount { get; set; }
    public int ResPointsCount { get; set; }
    public int TeleportPointsCount { get; set; }
    public int SplitPointsCount { get; set; }
    public int PoorAccuracyPointsCount { get; set; }
    public int NearestPointsCount { get; set; }
}

public class HelmetTrackProperties
{
    public long Serial { get; set; }
    public DateTimeOffset From { get; set; }
    public DateTimeOffset To { get; set; }
    /// <summary>
    /// Nullable, so a segment may carry no height.
    /// </summary>
    public int? Z { get; set; }
    public int[] Geofences { get; set; }
}
