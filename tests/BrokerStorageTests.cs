using Server.Helmets.Query.Repository.Concrete.Db.Broker;
using Server.Helmets.Query.Repository.Entities.Db.Broker;

namespace Server.Helmets.Query.Repository.Tests;

[Collection("ClickHouse")]
public class BrokerStorageTests(ClickHouseFixture ch)
{
    /// <summary>
    /// Live puts the deletion time in the future, which marks a row as present. Gone puts it in the
    /// past, which marks it as removed; Gone is also reused as a creation time.
    /// </summary>
    private static readonly DateTimeOffset Live = new(2100, 1, 1, 0, 0, 0, TimeSpan.Zero), Gone = new(2020, 1, 1, 0, 0, 0, TimeSpan.Zero);
    /// <summary>
    /// Holds an apostrophe, a backslash and double quotes, so that escaping is exercised on both
    /// the insert and the lookup.
    /// </summary>
    private const string Quoted = "O'Hara \\ \"North\"";
    private static int NewId() => (int)ClickHouseFixture.NewSerial();

    /// <summary>
    /// The shape inserted into broker.Geofence: Floors and Polygons are JSON text that the
    /// repository turns into arrays.
    /// </summary>
    private class GeofenceRow
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CompanyId { get; set; }
        public string Category { get; set; } = "0";
        public bool NeedDetectEntry { get; set; }
        public string Floors { get; set; }
        public string Polygons { get; set; }
    }

    /// <summary>
    /// Adds TrDeleted so that helmet rows can be written with a deletion time.
    /// </summary>
    private class HelmetRow : Helmet
    {
        public DateTimeOffset TrDeleted { get; set; }
    }

    [Fact]
    public async Task Companies_AreListedAndFoundByIdNameAndRole()
    {
        int a = NewId(), b = NewId(), c = NewId();
        await StorageTests.Insert(ch, "broker.Company", new Company { Id = a, Name = "Zeta", RoleId = a }, new Company { Id = b, Name = Quoted, RoleId = a },
            new Company { Id = c, Name = "Alpha", RoleId = c, TrCreated = Gone });
        using var repo = new CompaniesRepository(ch.Settings, ch.Repo);

        // Expected order c, b, a follows the names Alpha < O'Hara < Zeta, so the list is sorted by
        // name.
        Assert.Equal([c, b, a], (await repo.ListAsync()).Select(x => x.Id).Where(x => x == a || x == b || x == c));
        Assert.Equal(("Alpha", Gone), ((await repo.GetByIdAsync(c)).Name, (await repo.GetByIdAsync(c)).TrCreated));
        Assert.Equal(b, (await repo.GetByNameAsync(Quoted)).Id);
        Assert.Null(await repo.GetByNameAsync("O'Hara"));
        // Company c has its own role, so only b and a match, again in name order.
        Assert.Equal([b, a], (await repo.GetByRoleIdAsync(a)).Select(x => x.Id));
    }

    [Fact]
    public async Task Geofences_AreReadWithFloorsAndPolygonsFromJson()
    {
        // g3 is given a different, fresh company id, so the company lookup must leave it out.
        int company = NewId(), g1 = NewId(), g2 = NewId(), g3 = NewId();
        await StorageTests.Insert(ch, "broker.Geofence",
            new GeofenceRow { Id = g1, Name = "Yard", CompanyId = company, NeedDetectEntry = true, Floors = "[1,2,-1]", Polygons = "[[[[55.7,37.6],[55.8,37.7],[55.7,37.6]]],[[[1,2]]]]" },
            new GeofenceRow { Id = g2, Name = "Gate", CompanyId = company, Floors = "[]", Polygons = "[]" },
            new GeofenceRow { Id = g3, Name = "Elsewhere", CompanyId = NewId(), Floors = "[3]", Polygons = "[]" });
        using var repo = new GeofencesRepository(ch.Settings, ch.Repo);

        var yard = await repo.GetByIdAsync(g1);
        Assert.Equal(("Yard", true, "1,2,-1"), (yard.Name, yard.NeedDetectEntry, string.Join(",", yard.Floors)));
        // Four levels of nesting: polygons, then rings, then points, each point read as a (lat,
        // lon) tuple.
        Assert.Equal([[[Tuple.Create(55.7, 37.6), Tuple.Create(55.8, 37.7), Tuple.Create(55.7, 37.6)]], [[Tuple.Create(1d, 2d)]]], yard.Polygons);
        var empty = await repo.GetByNameAsync("Gate");
        // "[]" gives empty arrays, not null.
        Assert.Equal((g2, 0, 0), (empty.Id, empty.Floors.Length, empty.Polygons.Length));
        Assert.Equal([g1, g2], (await repo.GetByCompanyIdAsync(company)).Select(x => x.Id).Order());
        // Ordered by id, not by name: sorting by name would give g3, g2, g1 (Elsewhere, Gate,
        // Yard).
        Assert.Equal([g1, g2, g3], (await repo.ListAsync()).Select(x => x.Id).Where(x => x >= g1 && x <= g3));
    }

    [Fact]
    public async Task Helmets_AreFoundLive_BySerialMacAndSim()
    {
        // mac is shared by the removed h2 and the live h3.
        long s1 = ClickHouseFixture.NewSerial(), s2 = ClickHouseFixture.NewSerial(), mac = ClickHouseFixture.NewSerial();
        int h1 = NewId(), h2 = NewId(), h3 = NewId();
        await StorageTests.Insert(ch, "broker.Helmet", new HelmetRow { Id = h1, Serial = s1, Name = "first", Sim = -s1, MacAddress = s1 * 10, TrDeleted = Live },
            new HelmetRow { Id = h2, Serial = s2, Name = "removed", Sim = -s2, MacAddress = mac, TrDeleted = Gone },
            new HelmetRow { Id = h3, Serial = s2 + 5, Name = "reused mac", MacAddress = mac, TrDeleted = Live });
        using var repo = new HelmetsRepository(ch.Settings, ch.Repo);

        var ids = (await repo.ListAsync()).Select(x => x.Id).ToArray();
        Assert.Contains(h1, ids);
        Assert.DoesNotContain(h2, ids);
        Assert.Equal("removed", (await repo.GetByIdAsync(h2)).Name);
        // The live h3 wins over the removed h2 that has the same MAC.
        Assert.Equal(h3, (await repo.GetByMacAsync(mac)).Id);
        Assert.Equal((h1, s1 * 10), ((await repo.GetBySerialAsync(s1)).Id, (await repo.GetBySerialAsync(s1)).MacAddress));
        // s2 belongs only to the removed h2, so no helmet is found.
        Assert.Null(await repo.GetBySerialAsync(s2));
        Assert.Equal(h1, (await repo.GetBySimAsync(-s1)).Id);
        Assert.Null(await repo.GetBySimAsync(-s2));
    }

    [Fact]
    public async Task PpeTypes_AreFoundLive_ByNameAndCompany()
    {
        int company = NewId(), p1 = NewId(), p2 = NewId(), p3 = NewId();
        PpeType P(int id, string name, DateTimeOffset deleted) => new() { Id = id, CompanyId = company, Type = id % 7, Name = name, TrDeleted = deleted };
        await StorageTests.Insert(ch, "broker.PpeType", P(p1, "Vest", Live), P(p2, "Mask", Live), P(p3, "Gloves", Gone));
        using var repo = new PpeTypesRepository(ch.Settings, ch.Repo);

        var ids = (await repo.ListAsync()).Select(x => x.Id).ToArray();
        Assert.Equal((true, true, false), (ids.Contains(p1), ids.Contains(p2), ids.Contains(p3)));
        Assert.Equal(("Gloves", Gone), ((await repo.GetByIdAsync(p3)).Name, (await repo.GetByIdAsync(p3)).TrDeleted));
        Assert.Equal(p2, (await repo.GetByNameAsync("Mask")).Id);
        Assert.Null(await repo.GetByNameAsync("Gloves"));
        // Mask sorts before Vest, and the removed Gloves row is left out.
        Assert.Equal([p2, p1], (await repo.GetByCompanyIdAsync(company)).Select(x => x.Id));
    }
}
