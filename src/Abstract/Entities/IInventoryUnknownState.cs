/*
 * Declares previous event and received times and an int UnknownInterval. It also declares methods
 * to test and to set the unknown state.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryUnknownState
{
	DateTimeOffset PrevEventTime { get; set; }

	DateTimeOffset PrevReceivedTime { get; set; }

	int UnknownInterval { get; set; }

	bool IsUnknown();

	void SetUnknown();
}
