/*
 * Declares a boolean incident flag. The fall, shock, out-of-range, danger-zone and system entities
 * mix it in.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryIsIncident
{
	bool IsIncident { get; set; }
}
