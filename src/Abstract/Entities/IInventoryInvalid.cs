/*
 * Declares an invalidated record. It has its own RealEventTime beside the inherited EventTime,
 * plus an InvalidationType and a string Data.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryInvalid : IInventorySpecific, IInventoryMetrics, IInventorySpecificMetrics
{
	DateTimeOffset RealEventTime { get; set; }
	InvalidationType InvalidationType { get; set; }
	string Data { get; set; }
}
