/*
 * Unit tests that need no database. They cover filtering and mapping of metric rows by
 * MapMetricsHelper, and the tables that convert between Metrics, EventType and IncidentType. They
 * also cover the entity index of MetricsByInventoryTypeHelper and the OrderBy and ThenBy
 * extensions that take a property name as a string. They share the AutoMapper instance built in
 * MappingTests.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Concrete.Db;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Extensions;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Tests;

public class LookupTests
{
    private static readonly DateTimeOffset Start = DateTimeOffset.FromUnixTimeSeconds(1_700_000_000);

    /// <summary>
    /// Builds a state row for a serial, placed sec seconds after Start.
    /// </summary>
    private static InventoryState S(long serial, int sec, Metrics metrics, double temperature = 0) =>
        new() { Serial = serial, EventTime = Start.AddSeconds(sec), Metrics = metrics, TemperatureValue = temperature };

    [Fact]
    public void MapMetrics_MapsCompatibleRowsOfOneSerialInTheRange()
    {
        var helper = new MapMetricsHelper(MappingTests.Mapper);
        InventoryState[] states = [S(1, 10, Metrics.Temperature, 21.5), S(2, 10, Metrics.Temperature, 30),
            S(1, 20, Metrics.Battery), S(1, 30, Metrics.Temperature, 22), S(1, 50, Metrics.Temperature, 23)];

        // From serial 1 in the range 0..30 s, the Temperature rows at 10 s and 30 s are kept, so
        // the upper bound is inclusive. The Battery row at 20 s does not fit InventoryTemperature,
        // the row at 50 s is out of range, and serial 2 is a different helmet.
        var rows = helper.GetMetrics<InventoryState, InventoryTemperature>(states, 1, Start, Start.AddSeconds(30)).ToArray();
        Assert.Equal([(1L, Start.AddSeconds(10), 21.5), (1L, Start.AddSeconds(30), 22d)],
            rows.Select(x => (x.Serial, x.EventTime, x.TemperatureValue)));

        // A To of MinValue means no upper bound.
        Assert.Equal(3, helper.GetMetrics<InventoryState, InventoryTemperature>(states, 1, null, DateTimeOffset.MinValue).Count());
        // Asked at 25 s, it returns the row at 30 s (22), not the earlier one at 10 s (21.5).
        Assert.Equal(22d, helper.GetMetric<InventoryState, InventoryTemperature>(states, 1, Start.AddSeconds(25)).TemperatureValue);
    }

    [Fact]
    public void MapMetrics_GroupedTargetsMissesAndUnknownTypes()
    {
        var helper = new MapMetricsHelper(MappingTests.Mapper);
        InventoryIncident[] incidents = [new() { Serial = 1, Metrics = Metrics.ChargeOn }, new() { Serial = 1, Metrics = Metrics.Sos },
            new() { Serial = 1, Metrics = Metrics.ChargeLow }];

        // InventoryChargeEvents takes both ChargeOn and ChargeLow in input order and drops Sos.
        Assert.Equal([Metrics.ChargeOn, Metrics.ChargeLow],
            helper.GetMetrics<InventoryIncident, InventoryChargeEvents>(incidents, 1).Select(x => x.Metrics));
        // No matching row gives an empty entity, not null.
        Assert.Equal(DateTimeOffset.MinValue, helper.GetMetric<InventoryIncident, InventorySos>(incidents, 2).EventTime);
        // A null source gives null rather than an empty sequence.
        Assert.Null(helper.GetMetrics<InventoryIncident, InventorySos>(null, 1));
        // InventoryInvalid is a target the helper does not handle, and both calls give null for
        // it.
        Assert.Null(helper.GetMetrics<InventoryIncident, InventoryInvalid>(incidents, 1));
        Assert.Null(helper.GetMetric<InventoryIncident, InventoryInvalid>(incidents, 1));
    }

    [Fact]
    public void TypeLookups_KeepKindNames_AndFallBackForTheRest()
    {
        var metrics = Enum.GetValues<Metrics>();
        // Metrics with no event kind map to InvalidValuesMetrics; 13 of them map to a real kind.
        var events = metrics.Select(EventTypeByMetricsHelper.Get).Where(x => x != EventType.InvalidValuesMetrics).ToArray();
        Assert.Equal(13, events.Length);
        // Each real event kind has the same name as its metric.
        Assert.All(metrics, m => Assert.Contains(EventTypeByMetricsHelper.Get(m).ToString(), new[] { m.ToString(), "InvalidValuesMetrics" }));

        // GlowPlugIndicator is the one metric reported under another incident kind.
        Assert.Equal(14, metrics.Count(m => IncidentTypeByMetricsHelper.Get(m) != IncidentType.InvalidValues));
        Assert.All(metrics.Where(m => m != Metrics.GlowPlugIndicator), m =>
            Assert.Contains(IncidentTypeByMetricsHelper.Get(m).ToString(), new[] { m.ToString(), "InvalidValues" }));
        Assert.Equal(IncidentType.ModeFunctionalityStatus, IncidentTypeByMetricsHelper.Get(Metrics.GlowPlugIndicator));

        // Each event kind counts into Total<kind>, except Tentativa, which shares TotalTentative.
        var counted = Enum.GetValues<EventType>().Where(e => MetricsByEventTypeHelper.Get(e) != Metrics.None).ToArray();
        // Counted with the Tentativa exception included, 13 event kinds have a counter.
        Assert.Equal(13, counted.Length);
        Assert.All(counted.Where(e => e != EventType.Tentativa), e => Assert.Equal("Total" + e, MetricsByEventTypeHelper.Get(e).ToString()));
        Assert.Equal(Metrics.TotalTentative, MetricsByEventTypeHelper.Get(EventType.Tentativa));
    }

    [Theory]
    [InlineData(IncidentType.RiskBasedOnTentative, EventType.Tentativa)]
    public void IncidentKinds_ShareTheEventCounter(IncidentType incident, EventType evn)
    {
        // An incident kind based on an event kind uses that event's counter metric.
        Assert.Equal(MetricsByEventTypeHelper.Get(evn), MetricsByIncidentTypeHelper.Get(incident));
    }

    [Fact]
    public void InventoryIndex_SingleMetricEntries_MatchTheirEntityTags()
    {
        // Index entries that stand for exactly one metric; there are 29 of them.
        var single = MetricsByInventoryTypeHelper.Index.Where(x => x.Value.Metrics.Count == 1).ToArray();
        Assert.Equal(29, single.Length);
        foreach (var (name, props) in single)
        {
            // The entry name is used as the class name of an entity in the namespace and assembly
            // of InventoryPoint.
            var type = typeof(InventoryPoint).Assembly.GetType($"{typeof(InventoryPoint).Namespace}.{name}");
            Assert.True(type != null, name);
            // A freshly built instance must already carry its tag, with no mapping applied.
            var entity = Activator.CreateInstance(type);
            // The tag read through the interface and the one written as the Metrics column.
            Assert.Equal((name, props.Metrics[0]), (name, ((IInventoryMetrics)entity).Metrics));
            Assert.All(PropertiesInfo.Get(type).Where(p => p.Name == "Metrics"), p => Assert.Equal((name, props.Metrics[0]), (name, (Metrics)p.GetValue(entity))));
        }

        // The totals are 29 distinct metrics, 27 with a state table and 18 with raw rows.
        Assert.Equal((29, 27, 18), (MetricsByInventoryTypeHelper.GetAllMetrics().Distinct().Count(),
            MetricsByInventoryTypeHelper.GetAllMetricsHasState().Length, MetricsByInventoryTypeHelper.GetAllMetricsHasRaw().Length));
    }

    /// <summary>
    /// Seconds from Start, so that the orderings can be compared as plain numbers.
    /// </summary>
    private static int Sec(InventoryState x) => (int)(x.EventTime - Start).TotalSeconds;

    [Fact]
    public void OrderBy_PropertyName_SortsAscendingDescendingAndThenBy()
    {
        var rows = new[] { S(2, 10, Metrics.Temperature), S(1, 30, Metrics.Temperature), S(2, 5, Metrics.Temperature), S(1, 20, Metrics.Temperature) }.AsQueryable();

        // With no direction given, the sort is ascending.
        Assert.Equal([5, 10, 20, 30], rows.OrderBy(nameof(InventoryState.EventTime)).Select(x => Sec(x)));
        // false means descending: serial 2 comes first, then within each serial the times go up
        // (5, 10 and then 20, 30).
        Assert.Equal([(2L, 5), (2L, 10), (1L, 20), (1L, 30)], rows.OrderBy(nameof(InventoryState.Serial), false)
            .ThenBy(nameof(InventoryState.EventTime)).Select(x => ValueTuple.Create(x.Serial, Sec(x))));
        Assert.Equal([(1L, 30), (1L, 20), (2L, 10), (2L, 5)], rows.OrderBy(nameof(InventoryState.Serial))
            .ThenBy(nameof(InventoryState.EventTime), false).Select(x => ValueTuple.Create(x.Serial, Sec(x))));
        // An unknown name throws when the ordering is built.
        Assert.ThrowsAny<Exception>(() => rows.OrderBy("NoSuchColumn"));
    }
}
