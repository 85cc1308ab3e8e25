/*
 * Declares an out-of-range event holding a double value with double min and max bounds. It also
 * holds the permissible value's id, name and MetricsPermissibleValue source, plus comment and
 * incident fields.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryOutOfRange : IInventorySpecific, IInventoryMetrics, IInventoryMetricsState,
	IInventorySpecificMetrics, IInventoryComment, IInventoryGeofences, IInventoryUnknownState, IInventoryIsIncident
{
	public double OutOfRangeValue { get; set; }
	public double OutOfRangeMinValue { get; set; }
	public double OutOfRangeMaxValue { get; set; }
	public int PermissibleValueId { get; set; }
	public string PermissibleValueName { get; set; }
	public MetricsPermissibleValue PermissibleValueSource { get; set; }
}
