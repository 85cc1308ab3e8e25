/*
 * Checks the in-memory caches one at a time: each test fills a repository through Set, then reads
 * it back by its keys to check hits, misses and the count Set returns. The last test also runs the
 * helper process that clears the sensor cache. It waits more than a minute of real time before
 * checking the cache and then cancelling the process.
 */
using Microsoft.Extensions.Logging.Abstractions;
using Server.Helmets.Broker.SDK.Models.Responses.Customer;
using Server.Helmets.Query.Repository.Concrete.Helpers;
using Server.Helmets.Query.Repository.Concrete.Mem;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Models.Requests;

namespace Server.Helmets.Query.Repository.Tests;

public class MemCacheTests
{
    [Fact]
    public void Companies_AreFoundById_WithPingPongSettingsFromTheirConfig()
    {
        var repo = new CompaniesRepository(NullLogger<CompaniesRepository>.Instance);
        // Set counts all three companies, including company 2 with no config and company 3 whose
        // PingPong value is a string rather than an object.
        var count = repo.Set(new CompaniesResponse
        {
            Data =
            [
                new CompanyResponse { Id = 1, Config = new { PingPong = new { Enable = true, Count = 3, DelaySeconds = 60 }, Other = 5 } },
                new CompanyResponse { Id = 2 },
                new CompanyResponse { Id = 3, Config = new { PingPong = "broken" } },
            ]
        });

        Assert.Equal(3, count);
        Assert.Equal(2, repo.GetCompany(2).Id);
        Assert.Null(repo.GetCompany(9));
        // Only company 1 has a PingPong object with the expected fields; the extra Other value
        // next to it doesn't stop the settings from being read.
        Assert.Equal(new Concrete.PingPongSettings { Enable = true, Count = 3, DelaySeconds = 60 }, repo.GetPingPongSettings(1));
        // No settings come back for a missing config (2), an unreadable PingPong value (3) or an
        // id that was never stored (0).
        Assert.Null(repo.GetPingPongSettings(2));
        Assert.Null(repo.GetPingPongSettings(3));
        Assert.Null(repo.GetPingPongSettings(0));
    }

    [Fact]
    public void CompanyHelmets_MapHelmetsToCompanies_AndBack()
    {
        var repo = new CompanyHelmetsRepository(NullLogger<CompanyHelmetsRepository>.Instance);
        repo.Set(new CompanyHelmetRangeResponse
        {
            Data = [new() { CompanyId = 7, HelmetId = 1 }, new() { CompanyId = 7, HelmetId = 2 }, new() { CompanyId = 8, HelmetId = 3 }]
        });

        Assert.Equal(8, repo.GetCompanyId(3));
        // A helmet with no company gives 0 rather than null, so callers must treat 0 as not found.
        Assert.Equal(0, repo.GetCompanyId(4));
        // Order is applied because the test expects helmets 1 and 2 without relying on the order
        // GetHelmets returns them in.
        Assert.Equal([1, 2], repo.GetHelmets(7).Order());
        // A helmet listed twice makes the whole set invalid, so the cache is emptied.
        Assert.Equal(0, repo.Set(new CompanyHelmetRangeResponse { Data = [new() { CompanyId = 1, HelmetId = 1 }, new() { CompanyId = 2, HelmetId = 1 }] }));
        // Helmet 1 belonged to company 7 before the rejected Set, so the earlier mapping is gone
        // too and not only the new pairs.
        Assert.Equal(0, repo.GetCompanyId(1));
    }

    [Fact]
    public void Geofences_AreFoundByIdAndByCompany()
    {
        var repo = new GeofencesRepository(NullLogger<GeofencesRepository>.Instance);
        repo.Set(new GeofenceListResponse
        {
            Data = [new() { Id = 10, CompanyId = 1, Name = "a" }, new() { Id = 11, CompanyId = 1, Name = "b" }, new() { Id = 12, CompanyId = 2, Name = "c" }]
        });

        Assert.Equal("c", repo.GetById(12).Name);
        // The two-argument lookup takes the company first and finds geofence 11 only under company
        // 1, which owns it; company 2 and unknown company 3 find nothing.
        Assert.Equal("b", repo.GetById(1, 11).Name);
        Assert.Null(repo.GetById(2, 11));
        Assert.Null(repo.GetById(3, 10));
        // The ids come back in the order the geofences were given to Set.
        Assert.Equal([10, 11], repo.GetByCompanyId(1).Select(x => x.Id));
    }

    [Fact]
    public void Helmets_AreFoundBySerialIdAndMac_AndAMissReturnsNull()
    {
        var repo = new HelmetsRepository(NullLogger<HelmetsRepository>.Instance);
        var count = repo.Set([
            new HelmetResponse { Id = 1, Serial = 100, MacAddress = 555 },
            new HelmetResponse { Id = 2, Serial = 200, MacAddress = 0 },
        ]);

        Assert.Equal(2, count);
        Assert.Equal(2, repo.GetBySerial(200).Id);
        Assert.Equal(100, repo.GetById(1).Serial);
        Assert.Equal(100, repo.GetByMac(555).Serial);
        // MAC 0 finds nothing even though helmet 2 carries it.
        Assert.Null(repo.GetByMac(0));
        Assert.Null(repo.GetBySerial(300));
        // Ids are asked as 2, 1, 7: unknown id 7 is dropped, and the serials come out as 100, 200
        // rather than in request order.
        Assert.Equal([100L, 200L], repo.GetSerialsByIds([2, 1, 7]));
    }

    [Fact]
    public async Task SpecificSensors_KeepTheLatestRowPerSerial_AndTheHelperProcessClearsThemAfterAMinute()
    {
        var repo = new SpecificSensorsRepository();
        var t0 = DateTimeOffset.UtcNow;
        repo.SetCondition(new InventoryBattery { Serial = 1, EventTime = t0, BatterySoc = 50 });
        // This row for serial 1 is a minute older than the stored one, so the reading of 50 stays.
        repo.SetCondition(new InventoryBattery { Serial = 1, EventTime = t0.AddMinutes(-1), BatterySoc = 40 });
        repo.SetCondition(new InventoryBattery { Serial = 2, EventTime = t0, BatterySoc = 70 });

        Assert.Equal(50, repo.GetCondition<InventoryBattery>(new ConditionRequest { HelmetSerial = 1 }).BatterySoc);
        // Rows are kept per type: a battery row for serial 1 gives no temperature row.
        Assert.Null(repo.GetCondition<InventoryTemperature>(new ConditionRequest { HelmetSerial = 1 }));
        Assert.Equal(2, repo.GetConditions<InventoryBattery>().Count());
        // The forced store replaces the row even though it is older, so 40 is read back.
        repo.SetConditionForced(new InventoryBattery { Serial = 1, EventTime = t0.AddMinutes(-1), BatterySoc = 40 });
        Assert.Equal(40, repo.GetCondition<InventoryBattery>(new ConditionRequest { HelmetSerial = 1 }).BatterySoc);

        // The first clear comes one minute after Start; the gap keeps the last store older than that.
        await Task.Delay(TimeSpan.FromSeconds(2));
        using var cts = new CancellationTokenSource();
        // The second argument is passed as null; only the memory repository is given to the
        // helper.
        var helper = new SpecificSensorConditionHelper(NullLogger<SpecificSensorConditionHelper>.Instance, null, repo);
        var process = helper.Start(cts.Token);
        await Task.Delay(TimeSpan.FromSeconds(65));
        Assert.Empty(repo.GetConditions<InventoryBattery>());
        cts.Cancel();
        // Cancelling the token ends the process task with a cancellation exception rather than a
        // normal finish.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => process);
    }
}
