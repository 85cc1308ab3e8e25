/*
 * Declares a metric whose OnState is a BoolCondition. It has the same shape as IInventoryActive
 * but a separate field name.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryOn : IInventorySpecific, IInventoryMetrics, IInventorySpecificMetrics,
	IInventoryGeofences, IInventoryUnknownState
{
	BoolCondition OnState { get; set; }
}
