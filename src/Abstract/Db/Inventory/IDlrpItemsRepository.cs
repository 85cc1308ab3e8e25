/*
 * Declares two queries for InventoryDlrpItem records, one by DlrpItemRequest and one by serial
 * with a time range where dateTo may be null. Bulk insert comes from IBulkInsert.
 */
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IDlrpItemsRepository : IBulkInsert
{
    Task<IEnumerable<InventoryDlrpItem>> GetDlrpItemsAsync(DlrpItemRequest request);
    Task<IEnumerable<InventoryDlrpItem>> GetDlrpItemsAsync(long serial, DateTimeOffset dateFrom, DateTimeOffset? dateTo);

}
