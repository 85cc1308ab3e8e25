using Microsoft.Extensions.Logging.Abstractions;
using Server.Helmets.Broker.SDK.Models.Responses.Customer;
using Server.Helmets.Query.Repository.Concrete.Mem;

namespace Server.Helmets.Query.Repository.Tests;

public class MemCacheTests
{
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
        Assert.Null(repo.GetByMac(0));
        Assert.Null(repo.GetBySerial(300));
        Assert.Equal([100L, 200L], repo.GetSerialsByIds([2, 1, 7]));
    }
}
