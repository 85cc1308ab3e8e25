/*
 * Turns arrays of stored inventory location points for one helmet into GeoJSON line features, one
 * per track segment, together with source and result counters. Both paths first map points to
 * TrackPoint objects through CreateHelperPoint. They then walk the points once to build a linked
 * list of TrackPointRelation nodes tagged by status, folding Waiting points into the previous
 * node's end time, and walk that list a second time to cut it into HelperTrack segments that
 * become features. The two-argument Create walks the list backwards and pads segment ends by a
 * configured delay. The request-based Create walks forwards, first rewrites back-and-forth
 * location jumps through ClearPingPong using helmet, company or default settings, and can split
 * and filter by geofence.
 */
using AutoMapper;
using Server.Helmets.Query.Repository.Abstract.Mem;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Lib.Geo.Abstract;
using Server.Lib.Geo.Models;

namespace Server.Helmets.Query.Repository.Concrete
{
    public class TrackComplexFactory2 : Abstract.ITrackFactory
    {
        /// <summary>
        /// Supplies KmHPrecision for speed scaling, SplitDelaySeconds for padding segment ends in
        /// the two-argument Create, and the fallback PingPong settings.
        /// </summary>
        private readonly TrackComplexSettings _settings;
        private readonly IProjectionService _projectionService;

        /// <summary>
        /// Chained lookups that GetPingPongSettings uses to go from a helmet serial to its
        /// company's ping-pong settings.
        /// </summary>
        private readonly ICompaniesRepository _companiesRepo;
        private readonly ICompanyHelmetsRepository _companyHelmetsRepo;
        private readonly IHelmetsRepository _helmetsRepo;

        public TrackComplexFactory2(
            TrackComplexSettings settings,

            IProjectionService projectionService,

            ICompaniesRepository companiesRepo,
            ICompanyHelmetsRepository companyHelmetsRepo,
            IHelmetsRepository helmetsRepo)
        {
            _settings = settings;
            _projectionService = projectionService;

            _companiesRepo = companiesRepo;
            _companyHelmetsRepo = companyHelmetsRepo;
            _helmetsRepo = helmetsRepo;
        }

        /// <summary>
        /// Maps one stored point to a TrackPoint. Speed is scaled by KmHPrecision, and TopoPoint is
        /// projected to local coordinates, only for GPS sources; other sources get speed 0 and no
        /// TopoPoint. Point starts as latitude, longitude and the event time in Unix seconds.
        /// Timestamp is left unset.
        /// </summary>
        private TrackPoint CreateHelperPoint(Entities.Db.Inventory.InventoryPoint sens)
        {
            var trackPoint = new TrackPoint
            {
                Geofences = sens.LocationGeofences,
                Heading = sens.LocationCourse,
                Source = sens.LocationSource,
                Speed = sens.LocationSource == LocationSource.Gps
                    ? (float)sens.LocationSpeed / _settings.KmHPrecision
                    : 0F,
                Z = (int)sens.LocationZ,
                Point = new Point { sens.LocationLat, sens.LocationLon, sens.EventTime.ToUnixTimeSeconds() },
            };
            trackPoint.TopoPoint = sens.LocationSource == LocationSource.Gps
                ? _projectionService.ToLocal(trackPoint.Point)
                : null;
            return trackPoint;
        }

        /// <summary>
        /// Working copy of one location. The builders stretch or shrink its time span in place
        /// through the Point accessors while they build segments.
        /// </summary>
        public class TrackPoint
        {
            public float Speed { get; set; }
            public LocationSource Source { get; set; }
            public int? Z { get; set; }
            /// <summary>
            /// Defaults to an empty array; CreateHelperPoint overwrites it with the source point's
            /// geofences.
            /// </summary>
            public int[] Geofences { get; set; } = [];
            public float Heading { get; set; }
            public DateTime Timestamp { get; set; }

            /// <summary>
            /// Built from latitude, longitude and a time. Index 0 is read as latitude and index 1
            /// as longitude, and the time range is read and changed through GetUFrom, GetUTo,
            /// SetUFrom and SetUTo.
            /// </summary>
            public Point Point { get; set; }
            /// <summary>
            /// Whenever a new relation is appended after an existing one, both builders set the
            /// earlier point's TopoPoint to null.
            /// </summary>
            public NetTopologySuite.Geometries.Point TopoPoint { get; set; }
        }

        /// <summary>
        /// Pairs a TrackPoint with the status that decides how the second pass cuts segments.
        /// </summary>
        private class TrackPointRelation
        {
            /// <summary>
            /// When prev is passed, StatusCount is the length of the current run of equal statuses:
            /// Move, Move, Split, Split gives 1, 2, 1, 2. Without prev it is always 1, as in every
            /// call from CreateFull.
            /// </summary>
            public static TrackPointRelation Create(TrackPoint p, PointStatus s = PointStatus.Undefined,
                TrackPointRelation prev = null)
            {
                return new TrackPointRelation
                {
                    TrackPoint = p,
                    Status = s,
                    StatusCount = prev == null || prev.Status != s ? 1 : prev.StatusCount + 1,
                };
            }

            /// <summary>
            /// Copies the relation with a fresh TrackPoint and a fresh Point, so time edits on the
            /// clone change only the clone's Point. The Geofences array is shared, and TopoPoint is
            /// not copied.
            /// </summary>
            public static TrackPointRelation Clone(TrackPointRelation p)
            {
                var clone = new TrackPointRelation
                {
                    Status = p.Status,
                    StatusCount = p.StatusCount,
                    TrackPoint = new TrackPoint
                    {
                        Geofences = p.TrackPoint.Geofences,
                        Heading = p.TrackPoint.Heading,
                        Source = p.TrackPoint.Source,
                        Speed = p.TrackPoint.Speed,
                        Timestamp = p.TrackPoint.Timestamp,
                        Z = p.TrackPoint.Z,
                        Point = new Point(),
                    }
                };
                clone.TrackPoint.Point.AddRange(p.TrackPoint.Point);
                return clone;
            }

            public TrackPoint TrackPoint { get; set; }
            public PointStatus Status { get; set; }
            /// <summary>
            /// Number of consecutive relations with this status, ending at this one.
            /// </summary>
            public int StatusCount { get; set; }
        }

        /// <summary>
        /// One output segment; its points become the coordinates of one feature.
        /// </summary>
        private class HelperTrack
        {
            public LinkedList<TrackPointRelation> Track { get; set; } = [];
        }

        /// <summary>
        /// Builds features from a whole array of points. Unknown points are dropped, Waiting points
        /// only extend the previous point's end time, and every other point appends a relation. A
        /// backward pass then cuts segments at Split and Teleport relations and absorbs
        /// PoorAccuracy runs. A forward pass pads each segment's end and turns the segment into a
        /// feature. Returns null for null or empty input.
        /// </summary>
        public HelmetTracksGeoJSONResponse Create(Entities.Db.Inventory.InventoryPoint[] dbPoints, long serial)
        {
            if (dbPoints == null || dbPoints.Length == 0)
            {
                return null;
            }

            var trackList = new LinkedList<TrackPointRelation>();
            // The list is still empty here, so prev starts null and the first known point takes
            // the first branch below.
            var prev = trackList.LastOrDefault();
            // The source stats describe the raw input as given, unknown points included.
            var res = new HelmetTracksGeoJSONResponse
            {
                Stats = new()
                {
                    SrcFrom = dbPoints.First().EventTime,
                    SrcTo = dbPoints.Last().EventTime,
                    SrcPointsCount = dbPoints.Length,
                },
                Features = [],
            };

            foreach (var s in dbPoints)
            {
                if (s.IsUnknown())
                {
                    continue;
                }

                var t = CreateHelperPoint(s);
                // The first known point keeps status Undefined, so the backward pass adds it like
                // a Move point.
                if (prev == null)
                {
                    prev = TrackPointRelation.Create(t);
                    trackList.AddLast(prev);
                    continue;
                }

                // Teleport, Split and PoorAccuracy points each open a relation with that status
                // and bump their own counter.
                if (s.PointStatus == PointStatus.Teleport)
                {
                    prev.TrackPoint.TopoPoint = null;
                    prev = TrackPointRelation.Create(t, PointStatus.Teleport, prev);
                    trackList.AddLast(prev);
                    res.Stats.TeleportPointsCount++;
                    continue;
                }

                if (s.PointStatus == PointStatus.Split)
                {
                    prev.TrackPoint.TopoPoint = null;
                    prev = TrackPointRelation.Create(t, PointStatus.Split, prev);
                    trackList.AddLast(prev);
                    res.Stats.SplitPointsCount++;
                    continue;
                }

                if (s.PointStatus == PointStatus.PoorAccuracy)
                {
                    prev.TrackPoint.TopoPoint = null;
                    prev = TrackPointRelation.Create(t, PointStatus.PoorAccuracy, prev);
                    trackList.AddLast(prev);
                    res.Stats.PoorAccuracyPointsCount++;
                    continue;
                }

                // A Waiting point adds no relation. The previous relation's end time moves to this
                // point's end, so a stay collapses into one coordinate.
                if (s.PointStatus == PointStatus.Waiting)
                {
                    res.Stats.NearestPointsCount++;
                    prev.TrackPoint.Point.SetUTo(t.Point.GetUTo());
                    continue;
                }

                // Any other status is appended as Move.
                prev.TrackPoint.TopoPoint = null;
                prev = TrackPointRelation.Create(t, PointStatus.Move, prev);
                trackList.AddLast(prev);
            }

            // Unknown points alone draw no track, as in the window form.
            if (prev == null)
            {
                return res;
            }

            if (!trackList.Last().Equals(prev))
            {
                trackList.AddLast(prev);
            }

            dbPoints = null;

            // Создаем сначала
            var helperTracks = new LinkedList<HelperTrack>();
            helperTracks.AddFirst(new HelperTrack());
            // Backward pass: it walks from the newest relation and prepends both points and
            // segments, so both end up in time order.
            var node = trackList.Last;
            var curTrack = helperTracks.First();
            while (node != null)
            {
                if (node.Value.Status == PointStatus.Waiting)
                {
                    var startUTime = 0D;
                    var endUTime = node.Value.TrackPoint.Point.GetUTo();
                    var lat = 0D;
                    var lon = 0D;
                    var speed = 0F;
                    var statusCount = node.Value.StatusCount;

                    for (; node != null && node.Value.Status == PointStatus.Waiting; node = node.Previous)
                    {
                        lon += node.Value.TrackPoint.Point[1] / statusCount;
                        lat += node.Value.TrackPoint.Point[0] / statusCount;
                        speed += node.Value.TrackPoint.Speed / statusCount;
                        startUTime = node.Value.TrackPoint.Point.GetUFrom();
                    }

                    curTrack.Track.AddFirst(TrackPointRelation.Create(new TrackPoint
                    {
                        Speed = speed / statusCount,
                        Point = new Point
                        {
                            lat, lon, startUTime, endUTime
                        },
                    }, PointStatus.Move));
                }

                if (node == null)
                {
                    break;
                }

                // Skips back over a run of PoorAccuracy relations and gives the run's latest end
                // time to the relation just before it. That point's span then covers the run, and
                // the run adds no coordinates.
                if (node.Value.Status == PointStatus.PoorAccuracy)
                {
                    var nodeTime = node.Value.TrackPoint.Point.GetUTo();
                    for (; node != null && node.Value.Status == PointStatus.PoorAccuracy; node = node.Previous)
                    {
                    }

                    node?.Value.TrackPoint.Point.SetUTo(nodeTime);
                }

                if (node == null)
                {
                    break;
                }

                // The Teleport relation is dropped. The relation before it takes its end time, and
                // a new, earlier segment begins unless the current first segment is still empty.
                // The continue lets the loop handle that earlier relation next.
                if (node.Value.Status == PointStatus.Teleport)
                {
                    var lastTime = node.Value.TrackPoint.Point.GetUTo();
                    node = node.Previous;
                    node?.Value.TrackPoint.Point.SetUTo(lastTime);
                    if (helperTracks.First().Track.Count > 0)
                    {
                        helperTracks.AddFirst(new HelperTrack());
                    }

                    curTrack = helperTracks.First();
                    continue;
                }

                // Prepending while walking backwards keeps each segment in time order.
                curTrack.Track.AddFirst(node.Value);

                if (node.Value.Status != PointStatus.Split)
                {
                    node = node.Previous;
                    continue;
                }

                // A Split relation stays as the first point of the later segment. It is reset to
                // Move, and earlier relations go into a new segment.
                node.Value.Status = PointStatus.Move;
                helperTracks.AddFirst(new HelperTrack());
                curTrack = helperTracks.First();
                node = node.Previous;
            }

            // Segments run oldest first here, so the next segment's first point sets the time
            // limit for this segment's end.
            for (var helperTrackNode = helperTracks.First;
                 helperTrackNode != null;
                 helperTrackNode = helperTrackNode.Next)
            {
                var nextHelperTrackNode = helperTrackNode.Next;
                var endPoint = nextHelperTrackNode?.Value.Track.FirstOrDefault()?.TrackPoint.Point.GetUFrom();
                var endPointTrl = helperTrackNode.Value.Track.Last();
                // Pads the end by SplitDelaySeconds, then caps it at the next segment's start. For
                // example, end 1000, delay 60 and next start 1030 give 1030; with next start 1100
                // the end stays 1060.
                endPointTrl.TrackPoint.Point.SetUTo(endPointTrl.TrackPoint.Point.GetUTo() + _settings.SplitDelaySeconds);
                if (endPoint.HasValue && endPoint.Value < endPointTrl.TrackPoint.Point.GetUTo())
                {
                    endPointTrl.TrackPoint.Point.SetUTo(endPoint.Value);
                }

                // From comes from the first point; To and Z come from the padded last point.
                var resPoint = new Feature<LineString, HelmetTrackProperties>
                {
                    Geometry = new Geometry<LineString> { Coordinates = [] },
                    Properties = new HelmetTrackProperties
                    {
                        Serial = serial,
                        From = helperTrackNode.Value.Track.First().TrackPoint.Point.GetFrom(),
                        To = endPointTrl.TrackPoint.Point.GetTo(),
                        Z = endPointTrl.TrackPoint.Z,
                    },
                };

                foreach (var point in helperTrackNode.Value.Track)
                {
                    resPoint.Geometry.Coordinates.AddLast(point.TrackPoint.Point);
                }

                res.Features.Add(resPoint);

                // Counts the points that reached the output, summed across segments.
                res.Stats.ResPointsCount += helperTrackNode.Value.Track.Count;
            }

            return res;
        }

        /// <summary>
        /// Builds features for a requested time range. When GeofenceId is positive, it keeps only
        /// segments whose geofences contain that id and resets SrcFrom and SrcTo to the kept
        /// features' earliest From and latest To. Returns null for null or empty points.
        /// </summary>
        public HelmetTracksGeoJSONResponse Create(
            EventsRequest eventsRequest,
            Entities.Db.Inventory.InventoryPoint prevPoint,
            Entities.Db.Inventory.InventoryPoint[] points)
        {
            if (points == null || points.Length == 0)
            {
                return null;
            }

            var geofenceTrack = CreateFull(eventsRequest, prevPoint, points);
            if (eventsRequest.GeofenceId > 0)
            {
                // CreateFull fills Geofences only when GeofenceId is positive, which is also the
                // only case in which this filter runs.
                geofenceTrack.Features = geofenceTrack.Features
                    .Where(x => x.Properties.Geofences.Contains(eventsRequest.GeofenceId))
                    .ToList();

                if (geofenceTrack.Features != null && geofenceTrack.Features.Count > 0)
                {
                    geofenceTrack.Stats.SrcFrom = geofenceTrack.Features.Min(x => x.Properties.From);
                    geofenceTrack.Stats.SrcTo = geofenceTrack.Features.Max(x => x.Properties.To);
                }
                else
                {
                    // When no segment is left in the geofence, both bounds are set to
                    // DateTimeOffset.MinValue.
                    geofenceTrack.Stats.SrcFrom = DateTimeOffset.MinValue;
                    geofenceTrack.Stats.SrcTo = DateTimeOffset.MinValue;
                }
            }

            return geofenceTrack;
        }

        /// <summary>
        /// Forward builder for a request. An optional earlier point anchors the track at the
        /// request start, and ping-pong jumps are smoothed before anything else. Unknown points
        /// open gaps that end the current segment, and with a geofence filter any change in
        /// geofence set also cuts a segment. Each predecessor's end is set to the new point's
        /// start, so consecutive points tile time.
        /// </summary>
        private HelmetTracksGeoJSONResponse CreateFull(
            EventsRequest eventsRequest,
            Entities.Db.Inventory.InventoryPoint prevPoint,
            Entities.Db.Inventory.InventoryPoint[] points)
        {
            var res = new HelmetTracksGeoJSONResponse
            {
                Stats = new()
                {
                    SrcFrom = points.First().EventTime,
                    SrcTo = points.Last().EventTime,
                    SrcPointsCount = points.Length,
                },
                Features = [],
            };

            // With a geofence filter, segments are also split on geofence changes and carry their
            // geofences.
            var needGeofencesProps = eventsRequest.GeofenceId > 0;
            var emptyGeofencesProps = Array.Empty<int>();

            // True while inside a run of unknown points, including a run before the first known
            // point.
            var waitingListProcess = false;

            var trackList = new LinkedList<TrackPointRelation>();
            var prev = trackList.LastOrDefault();

            // A known earlier point is moved to the request start time, which changes the caller's
            // object. It keeps its stored status, so the track begins at From.
            if (prevPoint != null && !prevPoint.IsUnknown())
            {
                prevPoint.EventTime = eventsRequest.From;
                prev = TrackPointRelation.Create(CreateHelperPoint(prevPoint));
                prev.Status = prevPoint.PointStatus;
                trackList.AddLast(prev);
            }

            // Ping-pong smoothing rewrites points in place before any relation is built.
            points = ClearPingPong(points);
            if (points != null && points.Length > 0)
            {
                // Forces the last point to Move, so it is not folded into its predecessor as
                // Waiting and does not end the list as a Teleport or PoorAccuracy relation.
                points.Last().PointStatus = PointStatus.Move;
            }

            foreach (var s in points)
            {
                var t = CreateHelperPoint(s);
                // Until a known point appears, unknown points are skipped and the flag is set. The
                // first known point opens the list as Move.
                if (prev == null)
                {
                    if (s.IsUnknown())
                    {
                        waitingListProcess = true;
                        continue;
                    }

                    prev = TrackPointRelation.Create(t, PointStatus.Move);
                    trackList.AddLast(prev);
                    waitingListProcess = false;
                    continue;
                }

                // The first unknown point after a known one closes the segment. The previous
                // relation ends at this point's start and is marked Split.
                if (!waitingListProcess && s.IsUnknown())
                {
                    prev.TrackPoint.Point.SetUTo(t.Point.GetUFrom());
                    prev.Status = PointStatus.Split;
                    waitingListProcess = true;
                    continue;
                }

                if (waitingListProcess && s.IsUnknown())
                {
                    continue;
                }

                // The first known point after a gap opens a fresh Move relation; the relation
                // before the gap keeps its earlier end time.
                if (waitingListProcess && !s.IsUnknown())
                {
                    prev.TrackPoint.TopoPoint = null;
                    prev = TrackPointRelation.Create(t, PointStatus.Move);
                    trackList.AddLast(prev);
                    waitingListProcess = false;
                    continue;
                }

                // A Split status, or a geofence set that differs from the previous point's while
                // filtering, ends the previous relation at this point's start and marks it Split,
                // so the cut falls after it. This point opens the next segment as Move.
                if ((s.PointStatus == PointStatus.Split) ||
                    (needGeofencesProps && !Helpers.CompareHelpers.EqualIntArray(prev.TrackPoint.Geofences,
                        s.LocationGeofences)))
                {
                    prev.TrackPoint.Point.SetUTo(t.Point.GetUFrom());
                    prev.Status = PointStatus.Split;
                    prev.TrackPoint.TopoPoint = null;

                    prev = TrackPointRelation.Create(t, PointStatus.Move);
                    trackList.AddLast(prev);
                    res.Stats.SplitPointsCount++;
                    continue;
                }

                // A Teleport point is kept as its own relation so the second pass can cut there.
                if (s.PointStatus == PointStatus.Teleport)
                {
                    prev.TrackPoint.Point.SetUTo(t.Point.GetUFrom());
                    prev.TrackPoint.TopoPoint = null;

                    prev = TrackPointRelation.Create(t, PointStatus.Teleport);
                    trackList.AddLast(prev);
                    res.Stats.TeleportPointsCount++;
                    continue;
                }

                // PoorAccuracy points are kept as their own relations so the second pass can fold
                // their run into the neighbouring point.
                if (s.PointStatus == PointStatus.PoorAccuracy)
                {
                    prev.TrackPoint.Point.SetUTo(t.Point.GetUFrom());
                    prev.TrackPoint.TopoPoint = null;

                    prev = TrackPointRelation.Create(t, PointStatus.PoorAccuracy);
                    trackList.AddLast(prev);
                    res.Stats.PoorAccuracyPointsCount++;
                    continue;
                }

                // Waiting points only stretch the previous relation's end time.
                if (s.PointStatus == PointStatus.Waiting)
                {
                    res.Stats.NearestPointsCount++;
                    prev.TrackPoint.Point.SetUTo(t.Point.GetUTo());
                    continue;
                }

                // A plain move ends the previous relation where this one starts.
                prev.TrackPoint.Point.SetUTo(t.Point.GetUFrom());
                prev.TrackPoint.TopoPoint = null;

                prev = TrackPointRelation.Create(t, PointStatus.Move);
                trackList.AddLast(prev);
            }

            if (prev != null)
            {
                if (!trackList.Last().Equals(prev))
                {
                    trackList.AddLast(prev);
                }

                // If the input ends on an unknown point, the last relation ends at that point's
                // time. Otherwise it is stretched to the request's To and set to Move.
                var lastLocationPoint = points.Last();
                if (lastLocationPoint.IsUnknown())
                {
                    prev.TrackPoint.Point.SetUTo(lastLocationPoint.EventTime
                        .ToUniversalTime().ToUnixTimeSeconds());
                }
                else
                {
                    prev.TrackPoint.Point.SetUTo(eventsRequest.To.ToUniversalTime().ToUnixTimeSeconds());
                    prev.Status = PointStatus.Move;
                }
            }

            // Создаем сначала
            var helperTracks = new LinkedList<HelperTrack>();
            helperTracks.AddFirst(new HelperTrack());
            // Forward pass: it appends relations to the newest segment and adds new segments at
            // the end, so the output is in time order.
            var node = trackList.First;
            var curTrack = helperTracks.First();
            while (node != null)
            {
                // A run of PoorAccuracy relations adds no coordinates; the first relation after
                // the run takes the run's start time. If the run reaches the end of the list, the
                // current segment's last point takes the run's end time instead, and the pass
                // stops.
                if (node.Value.Status == PointStatus.PoorAccuracy)
                {
                    TrackPointRelation trackPointRelation = null;
                    var startTime = node.Value.TrackPoint.Point.GetUFrom();
                    for (; node != null && node.Value.Status == PointStatus.PoorAccuracy; node = node.Next)
                    {
                        trackPointRelation = node.Value;
                    }

                    //Последние точки для предыдущего трека
                    if (node == null)
                    {
                        // Each null or empty check here stops the pass without changing any times.
                        if (curTrack?.Track == null || curTrack.Track.Count == 0)
                        {
                            break;
                        }

                        if (trackPointRelation?.TrackPoint?.Point == null)
                        {
                            break;
                        }

                        var prevPrev = curTrack.Track.Last();
                        if (prevPrev?.TrackPoint?.Point == null)
                        {
                            break;
                        }

                        prevPrev.TrackPoint.Point.SetUTo(trackPointRelation.TrackPoint.Point.GetUTo());
                        break;
                    }

                    node.Value.TrackPoint.Point.SetUFrom(startTime);
                }

                //разрыв трека c pun по времени
                if (node.Value.Status == PointStatus.Teleport)
                {
                    // The Teleport relation is dropped. The next relation takes its start time and
                    // opens a new segment unless the newest segment is still empty. At the end of
                    // the list, the current segment's last point takes the teleport's end time
                    // instead.
                    var lastTime = node.Value.TrackPoint.Point.GetUFrom();
                    var teleportRelation = node.Value;

                    node = node.Next;
                    if (node != null)
                    {
                        node?.Value.TrackPoint.Point.SetUFrom(lastTime);
                        if (helperTracks.Last().Track.Count > 0)
                        {
                            helperTracks.AddLast(new HelperTrack());
                        }

                        curTrack = helperTracks.Last();
                        continue;
                    }

                    if (curTrack?.Track == null || curTrack.Track.Count == 0)
                    {
                        break;
                    }

                    if (teleportRelation?.TrackPoint?.Point == null)
                    {
                        break;
                    }

                    var nodePrev = curTrack.Track.Last();
                    if (nodePrev?.TrackPoint?.Point == null)
                    {
                        break;
                    }

                    nodePrev.TrackPoint.Point.SetUTo(teleportRelation.TrackPoint.Point.GetUTo());
                    break;
                }

                curTrack.Track.AddLast(node.Value);

                // In this pass a Split relation is the last point of its segment, because the
                // builder marks the point before a cut. It is reset to Move, and a new segment
                // follows.
                if (node.Value.Status == PointStatus.Split)
                {
                    node.Value.Status = PointStatus.Move;
                    helperTracks.AddLast(new HelperTrack());
                    curTrack = helperTracks.Last();
                }

                node = node.Next;
            }

            for (var helperTrackNode = helperTracks.First;
                 helperTrackNode != null;
                 helperTrackNode = helperTrackNode.Next)
            {
                // An empty segment, such as one opened by a final Split, ends the output; no later
                // segments are emitted.
                if (helperTrackNode.Value?.Track.Count == 0)
                {
                    break;
                }

                var nextHelperTrackNode = helperTrackNode.Next;
                var endPoint = nextHelperTrackNode?.Value.Track.FirstOrDefault()?.TrackPoint.Point.GetUFrom();
                var endTrp = helperTrackNode.Value.Track.Last().TrackPoint;
                // Here ends are only capped at the next segment's start; no SplitDelaySeconds
                // padding is added.
                if (endPoint.HasValue && endTrp != null && endPoint.Value < endTrp.Point.GetUTo())
                {
                    endTrp.Point.SetUTo(endPoint.Value);
                }

                var startTrp = helperTrackNode.Value.Track.First().TrackPoint;
                // Geofences are taken from the segment's first point when filtering, and otherwise
                // from a shared empty array.
                var resPoint = new Feature<LineString, HelmetTrackProperties>
                {
                    Geometry = new Geometry<LineString> { Coordinates = [] },
                    Properties = new HelmetTrackProperties
                    {
                        Geofences = needGeofencesProps ? startTrp.Geofences : emptyGeofencesProps,
                        Serial = eventsRequest.Serial,
                        From = startTrp.Point.GetFrom(),
                        To = endTrp.Point.GetTo(),
                        Z = endTrp.Z,
                    }
                };

                //Точек трека
                foreach (var point in helperTrackNode.Value.Track)
                {
                    resPoint.Geometry.Coordinates.AddLast(point.TrackPoint.Point);
                }

                res.Features.Add(resPoint);

                //Всего точек для обработки 
                res.Stats.ResPointsCount += helperTrackNode.Value.Track.Count;
            }

            return res;
        }

        /// <summary>
        /// Rewrites short back-and-forth jumps in place, using settings looked up from the first
        /// point's serial. For each point it looks back up to Count points for an earlier point
        /// with the same latitude, longitude and Z, with different points in between. If the two
        /// matching points are at most DelaySeconds apart, the points in between get the later
        /// point's location, geofences, source, radar, RSSI and status; their EventTime is kept.
        /// </summary>
        private Entities.Db.Inventory.InventoryPoint[] ClearPingPong(
            Entities.Db.Inventory.InventoryPoint[] points)
        {
            if (points == null || points.Length == 0)
            {
                return points;
            }

            //настройки для компании соотв. точке
            var settingsPingPong = GetPingPongSettings(points[0].Serial);
            // Returns the array unchanged when smoothing is off or when Count or DelaySeconds is
            // not positive.
            if (settingsPingPong == null || !settingsPingPong.Enable || settingsPingPong.Count <= 0 ||
                settingsPingPong.DelaySeconds <= 0)
            {
                return points;
            }

            // For each look-back depth j, these record whether that depth matched and which index
            // it would rewrite.
            var equalLatLonLastIndex = new bool[settingsPingPong.Count];
            var equalLatLonLastIndexIndexes = new int[settingsPingPong.Count];
            Entities.Db.Inventory.InventoryPoint point, point0;
            Entities.Db.Inventory.InventoryPoint point2 = null;
            int x, y = 0;

            // Starts at 2 because the shortest pattern needs two earlier points.
            for (var i = 2; i < points.Length; i++)
            {
                point = points[i];
                var equalLatLonLastIndexVal = false;
                // Depths run from deepest to shallowest. y marks the earlier matching point and
                // stays fixed once a deeper depth matches, so shallower depths test the other
                // points between it and point.
                for (var j = settingsPingPong.Count - 1; j >= 0; j--)
                {
                    x = i - j - 1;
                    if (!equalLatLonLastIndexVal)
                    {
                        y = i - j - 2;
                    }

                    equalLatLonLastIndex[j] = false;
                    equalLatLonLastIndexIndexes[j] = x;
                    if (y < 0 || x < 0)
                    {
                        continue;
                    }

                    point0 = points[x];
                    point2 = points[y];

                    // Example with Count 1: locations A, B, A at times 0, 5 and 10 with
                    // DelaySeconds 30 give x = i-1 and y = i-2, a match, and B is rewritten to A.
                    equalLatLonLastIndex[j] = point.LocationLat == point2.LocationLat &&
                                              point.LocationLon == point2.LocationLon &&
                                              point.LocationZ == point2.LocationZ &&
                                              (point.LocationLat != point0.LocationLat ||
                                               point.LocationLon != point0.LocationLon ||
                                               point.LocationZ != point0.LocationZ);

                    equalLatLonLastIndexVal = equalLatLonLastIndex[j];
                }

                // Only the shallowest depth's result decides. The time limit is measured from
                // point2, the matched earlier point.
                if (!equalLatLonLastIndexVal || (point.EventTime - point2.EventTime).TotalSeconds >
                    settingsPingPong.DelaySeconds)
                {
                    continue;
                }

                // y/point2 - ends of ping-pong loop
                for (var j = 0; j < settingsPingPong.Count; j++)
                {
                    // Rewriting starts at the point just before point and walks deeper, stopping
                    // at the first depth that did not match.
                    if (!equalLatLonLastIndex[j])
                    {
                        break;
                    }

                    // Later windows compare against these already rewritten points.
                    point0 = points[equalLatLonLastIndexIndexes[j]];
                    point0.LocationGeofences = point.LocationGeofences;
                    point0.LocationSource = point.LocationSource;
                    point0.LocationRadar = point.LocationRadar;
                    point0.LocationRssi = point.LocationRssi;
                    point0.LocationLat = point.LocationLat;
                    point0.LocationLon = point.LocationLon;
                    point0.LocationZ = point.LocationZ;
                    point0.PointStatus = point.PointStatus;
                }
            }

            return points;
        }

        /// <summary>
        /// Looks up the helmet by serial, then its company, then that company's settings. It falls
        /// back to the configured PingPong settings when the helmet is missing, the company id is 0
        /// or the company has no settings.
        /// </summary>
        private PingPongSettings GetPingPongSettings(long serial)
        {
            var helmetInfo = _helmetsRepo.GetBySerial(serial);
            if (helmetInfo == null) { return _settings.PingPong; }
            var companyId = _companyHelmetsRepo.GetCompanyId(helmetInfo.Id);
            if (companyId == 0) { return _settings.PingPong; }
            var pingPongSettings = _companiesRepo.GetPingPongSettings(companyId);
            return pingPongSettings ?? _settings.PingPong;
        }
    }
}
