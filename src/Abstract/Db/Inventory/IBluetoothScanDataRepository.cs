/*
 * Declares queries for InventoryBluetoothScanData records, by serial over a time range where
 * dateTo may be null, or by a BluetoothScanDataRequest. Bulk insert comes from IBulkInsert.
 */
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IBluetoothScanDataRepository : IBulkInsert
{
    Task<IEnumerable<InventoryBluetoothScanData>> GetBySerialAsync(long serial, DateTimeOffset dateFrom, DateTimeOffset? dateTo);
    Task<IEnumerable<InventoryBluetoothScanData>> GetAsync(BluetoothScanDataRequest request);
}
