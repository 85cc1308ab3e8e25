/*
 * Declares one generic bulk insert for arrays of any IInventorySpecific type that has a
 * parameterless constructor.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IBulkInsert
{
    Task BulkInsertAsync<T>(T[] items) where T : class, IInventorySpecific, new();
}
