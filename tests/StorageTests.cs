using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Tests;

[Collection("ClickHouse")]
public class StorageTests(ClickHouseFixture ch)
{
    private static readonly DateTimeOffset T0 = new(2026, 1, 10, 8, 0, 0, TimeSpan.Zero);

    private static InventoryBattery Battery(long serial, int minute, byte soc) => new()
    {
        Serial = serial, EventTime = T0.AddMinutes(minute), ReceivedTime = T0.AddMinutes(minute).AddSeconds(1),
        BatteryState = ChargeState.Discharging, BatterySoc = soc, BatteryVoltageMv = 3900, BatteryAvgCurr = -200,
    };

    [Fact]
    public async Task StateRows_AreWrittenInBulk_AndReadBackBySerialAndTimeRange()
    {
        long serial = ClickHouseFixture.NewSerial(), other = ClickHouseFixture.NewSerial();
        var states = ch.States;
        await states.BulkInsertAsync([Battery(serial, 0, 90), Battery(serial, 10, 80), Battery(serial, 20, 70), Battery(serial, 90, 10), Battery(other, 10, 50)]);

        var rows = (await states.GetMetricsAsync<InventoryBattery>(new MetricsRequest
        {
            Serials = [serial], From = T0, To = T0.AddMinutes(30),
        })).ToArray();

        Assert.Equal([90, 80, 70], rows.Select(x => (int)x.BatterySoc));
        Assert.All(rows, x => Assert.Equal((serial, ChargeState.Discharging, Metrics.Battery), (x.Serial, x.BatteryState, x.Metrics)));
        Assert.Equal(T0.AddMinutes(10).AddSeconds(1), rows[1].ReceivedTime);
    }
}
