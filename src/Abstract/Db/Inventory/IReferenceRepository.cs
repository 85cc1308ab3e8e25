/*
 * Declares generic reference storage for one IInventorySpecific type T. It supports listing all
 * records, reading by serial, reading the last record for a serial optionally as of an eventTime,
 * reading by MetricsRequest, and typed bulk insert. DeleteAsync takes only a serial.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;
using Server.Helmets.Query.Repository.Models;

namespace Server.Helmets.Query.Repository.Abstract.Db.Inventory;

public interface IReferenceRepository<T> where T : IInventorySpecific
{
    Task<IEnumerable<T>> ListAsync();
    Task<IEnumerable<T>> GetBySerialAsync(long serial);
    Task<T> GetLastBySerialAsync(long serial, DateTimeOffset? eventTime = null);
    Task<IEnumerable<T>> GetMetricsAsync(MetricsRequest request);
    Task<IEnumerable<T>> GetLastMetricsAsync(MetricsRequest request);
    Task BulkInsertAsync(T[] items);
    Task DeleteAsync(long serial);
}
