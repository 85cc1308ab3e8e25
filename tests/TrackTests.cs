/*
 * Tests a track factory that turns inventory points into GeoJSON track features in two forms. The
 * stored form takes points and a serial. The window form takes a request, an optional point from
 * before the window, and the points. Factory fills in-memory helmet, company-helmet and company
 * caches, so a point's serial leads through a helmet id to a company and its config. The helpers
 * build points and expected coordinates as offsets from T0, then read features back as coordinate
 * arrays and from/to spans in those same offsets.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Server.Helmets.Broker.SDK.Models.Responses.Customer;
using Server.Helmets.Query.Repository.Concrete;
using Server.Helmets.Query.Repository.Concrete.Mem;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;
using Server.Lib.Geo.Concrete;

namespace Server.Helmets.Query.Repository.Tests;

public class TrackTests
{
    /// <summary>
    /// Every test time is an offset in seconds from this base, and C and Spans subtract it again so
    /// that expectations stay small numbers.
    /// </summary>
    private const long T0 = 1_700_000_000;
    private static readonly DateTimeOffset Start = DateTimeOffset.FromUnixTimeSeconds(T0);

    // Helmet 100 belongs to company 3, whose config turns ping-pong clean-up on; helmet 200 belongs
    // to company 4, which has no config, and 300 is not in the caches: both get the global settings (off).
    private static Abstract.ITrackFactory Factory()
    {
        var helmets = new HelmetsRepository(NullLogger<HelmetsRepository>.Instance);
        // Serial 100 maps to helmet 7 and serial 200 to helmet 8; the company-helmet rows then
        // link 7 to company 3 and 8 to company 4.
        helmets.Set([new HelmetResponse { Id = 7, Serial = 100 }, new HelmetResponse { Id = 8, Serial = 200 }]);
        var companyHelmets = new CompanyHelmetsRepository(NullLogger<CompanyHelmetsRepository>.Instance);
        companyHelmets.Set(new CompanyHelmetRangeResponse { Data = [new() { CompanyId = 3, HelmetId = 7 }, new() { CompanyId = 4, HelmetId = 8 }] });
        var companies = new CompaniesRepository(NullLogger<CompaniesRepository>.Instance);
        companies.Set(new CompaniesResponse { Data = [
            new() { Id = 3, Config = new { PingPong = new { Enable = true, Count = 1, DelaySeconds = 60 } } },
            new() { Id = 4 }] });
        // Each call builds fresh caches and a factory with default settings, so tests that call
        // Factory() again share no state.
        return new TrackComplexFactory2(new TrackComplexSettings(), new WebMercatorProjectionService(), companies, companyHelmets, helmets);
    }

    /// <summary>
    /// Builds a known GPS point with valid metrics for serial 300; tests that need company settings
    /// overwrite Serial afterwards.
    /// </summary>
    private static InventoryPoint P(int sec, double lat, double lon, PointStatus status = PointStatus.Move, params int[] geofences) => new()
    {
        Serial = 300, EventTime = Start.AddSeconds(sec), LocationLat = lat, LocationLon = lon, PointStatus = status,
        LocationSource = LocationSource.Gps, MetricsState = MetricsState.Valid, LocationGeofences = geofences,
    };

    /// <summary>
    /// Sets only serial and time, leaving location and status at their defaults; the factory treats
    /// such points as unknown gaps.
    /// </summary>
    private static InventoryPoint Unknown(int sec) => new() { Serial = 300, EventTime = Start.AddSeconds(sec) };

    private static EventsRequest Req(int geofenceId = 0) =>
        new() { Serial = 100, From = Start.AddSeconds(-60), To = Start.AddSeconds(100), GeofenceId = geofenceId };

    /// <summary>
    /// Expected coordinate: latitude, longitude, then absolute times, so C(1, 2, 10, 20) is [1, 2,
    /// T0+10, T0+20].
    /// </summary>
    private static double[] C(double lat, double lon, params int[] t) => [lat, lon, .. t.Select(x => (double)(T0 + x))];

    private static double[][][] Coords(HelmetTracksGeoJSONResponse r) =>
        r.Features.Select(f => f.Geometry.Coordinates.Select(p => p.ToArray()).ToArray()).ToArray();

    private static (int, int)[] Spans(HelmetTracksGeoJSONResponse r) => r.Features
        .Select(f => ((int)(f.Properties.From.ToUnixTimeSeconds() - T0), (int)(f.Properties.To.ToUnixTimeSeconds() - T0))).ToArray();

    [Fact]
    public void BothForms_DrawMovesAsOneFeature()
    {
        var factory = Factory();
        var stored = factory.Create([P(0, 1, 1), P(10, 1, 2), P(20, 1, 3)], 100);
        // In stored form only the last point carries an end time: 20 plus the 360 second split
        // delay gives 380.
        Assert.Equal([[C(1, 1, 0), C(1, 2, 10), C(1, 3, 20, 380)]], Coords(stored));
        Assert.Equal([(0, 380)], Spans(stored));
        Assert.Equal(100, stored.Features[0].Properties.Serial);

        // The point before the window is moved to the window start and opens the track.
        var windowed = factory.Create(Req(), P(-90, 1, 0), [P(0, 1, 1), P(10, 1, 2), P(20, 1, 3)]);
        // In window form every point has a from and a to. The -90 point is clamped to the window
        // start -60, and the last point runs to the request's To of 100.
        Assert.Equal([[C(1, 0, -60, 0), C(1, 1, 0, 10), C(1, 2, 10, 20), C(1, 3, 20, 100)]], Coords(windowed));
        Assert.Equal([(-60, 100)], Spans(windowed));
        // The source range and source count cover only the three in-window points, while the
        // result has four points because it includes the carried-in one.
        Assert.Equal((Start, Start.AddSeconds(20), 3, 4), (windowed.Stats.SrcFrom, windowed.Stats.SrcTo,
            windowed.Stats.SrcPointsCount, windowed.Stats.ResPointsCount));
    }

    [Fact]
    public void StoredForm_SplitsOnTeleportAndSplit_DropsPoorAccuracy_AndStretchesOverWaiting()
    {
        var r = Factory().Create([
            P(0, 1, 1), P(10, 1, 2), Unknown(20), P(30, 1, 3, PointStatus.Teleport), P(40, 1, 4),
            P(50, 1, 5, PointStatus.PoorAccuracy), P(60, 1, 6), P(70, 1, 6.5, PointStatus.Waiting),
            P(80, 1, 7, PointStatus.Split), P(90, 1, 8)], 100);

        // Each segment ends SplitDelaySeconds (360) later, but never after the next one starts.
        Assert.Equal([
            [C(1, 1, 0), C(1, 2, 10, 40)],
            [C(1, 4, 40, 50), C(1, 6, 60, 80)],
            [C(1, 7, 80), C(1, 8, 90, 450)]], Coords(r));
        Assert.Equal([(0, 40), (40, 80), (80, 450)], Spans(r));
        // Ten source points minus the dropped unknown, teleport, poor-accuracy and waiting points
        // leaves six. The Waiting point is counted as nearest.
        Assert.Equal((10, 6, 1, 1, 1, 1), (r.Stats.SrcPointsCount, r.Stats.ResPointsCount, r.Stats.TeleportPointsCount,
            r.Stats.SplitPointsCount, r.Stats.PoorAccuracyPointsCount, r.Stats.NearestPointsCount));
    }

    [Fact]
    public void EmptyOrUnknownOnlyInput_GivesNoTrackFeatures()
    {
        var factory = Factory();
        // Empty input gives null, but input with only unknown points still gives a response, one
        // with no features.
        Assert.Null(factory.Create([], 100));
        Assert.Empty(factory.Create([Unknown(0), Unknown(10)], 100).Features);
        Assert.Null(factory.Create(Req(), null, []));
        Assert.Empty(factory.Create(Req(), null, [Unknown(0), Unknown(10)]).Features);
    }

    [Fact]
    public void WindowForm_FirstKnownPointAfterAGap_StartsOneNewSegment()
    {
        var r = Factory().Create(Req(), null, [P(10, 1, 1), P(20, 1, 2), Unknown(30), P(40, 1, 4), P(50, 1, 5), P(60, 1, 6)]);

        // The unknown point at 30 ends the first segment at 30, and the point at 40 opens a new
        // segment instead of joining the old one.
        Assert.Equal([
            [C(1, 1, 10, 20), C(1, 2, 20, 30)],
            [C(1, 4, 40, 50), C(1, 5, 50, 60), C(1, 6, 60, 100)]], Coords(r));
        Assert.Equal([(10, 30), (40, 100)], Spans(r));

        // Unknown points before the first known one draw the track as if they were not there.
        InventoryPoint[] Known() => [P(10, 1, 1), P(20, 1, 1.5, PointStatus.Waiting), P(30, 1, 3)];
        var plain = Factory().Create(Req(), null, Known());
        var led = Factory().Create(Req(), null, [Unknown(0), .. Known()]);
        Assert.Equal(Coords(plain), Coords(led));
        // The Waiting point is dropped and counted as nearest in both runs, so a leading unknown
        // changes neither output nor stats.
        Assert.Equal((1, 1), (plain.Stats.NearestPointsCount, led.Stats.NearestPointsCount));
    }

    [Fact]
    public void WindowForm_DropsTeleportAndPoorAccuracy_AndATrailingGapEndsTheTrack()
    {
        var r = Factory().Create(Req(), null, [
            P(0, 1, 1), P(10, 1, 2, PointStatus.Teleport), P(20, 1, 3), P(30, 1, 4, PointStatus.PoorAccuracy),
            P(40, 1, 5), P(50, 1, 5.5, PointStatus.Waiting), P(60, 1, 6), Unknown(70)]);

        // The dropped point's time goes to the next kept point; the last one ends at the gap.
        Assert.Equal([
            [C(1, 1, 0, 10)],
            [C(1, 3, 10, 30), C(1, 5, 30, 60), C(1, 6, 60, 70)]], Coords(r));
        Assert.Equal([(0, 10), (10, 70)], Spans(r));
        // Eight source points minus teleport, poor accuracy, waiting and the unknown leaves four
        // result points.
        Assert.Equal((8, 4, 1, 1, 1), (r.Stats.SrcPointsCount, r.Stats.ResPointsCount, r.Stats.TeleportPointsCount,
            r.Stats.PoorAccuracyPointsCount, r.Stats.NearestPointsCount));
    }

    [Fact]
    public void WindowForm_GeofenceFilter_KeepsSegmentsInsideTheGeofence()
    {
        InventoryPoint[] Points() => [P(0, 1, 1, PointStatus.Move, 1), P(10, 1, 2, PointStatus.Move, 1),
            P(20, 1, 3, PointStatus.Move, 2), P(30, 1, 4, PointStatus.Move, 2), P(40, 1, 5, PointStatus.Move, 1)];
        var factory = Factory();

        var inside = factory.Create(Req(1), null, Points());
        // With geofence 1 as the filter, the first segment ends at 20 when the point leaves the
        // fence. The point at 40 re-enters and runs to the window end.
        Assert.Equal([[C(1, 1, 0, 10), C(1, 2, 10, 20)], [C(1, 5, 40, 100)]], Coords(inside));
        Assert.Equal([(0, 20), (40, 100)], Spans(inside));
        Assert.All(inside.Features, f => Assert.Equal([1], f.Properties.Geofences));
        // Leaving and re-entering the fence count as the two split points. SrcTo is the window end
        // 100, not the last point at 40.
        Assert.Equal((Start, Start.AddSeconds(100), 2), (inside.Stats.SrcFrom, inside.Stats.SrcTo, inside.Stats.SplitPointsCount));

        var none = factory.Create(Req(9), null, Points());
        Assert.Empty(none.Features);
        // When no point matches the fence, the source range stays at DateTimeOffset.MinValue.
        Assert.Equal((DateTimeOffset.MinValue, DateTimeOffset.MinValue), (none.Stats.SrcFrom, none.Stats.SrcTo));

        // Without a filter a geofence change does not split the track.
        Assert.Single(factory.Create(Req(), null, Points()).Features);
    }

    [Theory]
    [InlineData(100, 20, 1)] // company settings: a return within DelaySeconds flattens the spike
    [InlineData(100, 100, 2)] // a return slower than DelaySeconds is real movement
    [InlineData(200, 20, 2)] // company without settings: the global settings leave the clean-up off
    public void WindowForm_PingPong_UsesTheHelmetsCompanySettings(long serial, int returnAfter, double spikeLat)
    {
        InventoryPoint[] points = [P(0, 1, 1), P(10, 2, 2), P(returnAfter, 1, 1), P(returnAfter + 10, 3, 3)];
        // The request serial stays 100 in every case, so settings chosen by the point serial are
        // what let 200 fall back to the global settings.
        foreach (var p in points) p.Serial = serial;

        var r = Factory().Create(Req(), null, points);

        // The spike point keeps its times 10 to returnAfter either way. With serial 100, a return
        // after 20 seconds is within the 60 second delay, so its position becomes the returned (1,
        // 1).
        Assert.Equal(C(spikeLat, spikeLat, 10, returnAfter), r.Features.Single().Geometry.Coordinates.ElementAt(1).ToArray());
    }
}
