/*
 * Declares the serial and the event and received timestamps that many entity interfaces here
 * inherit.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventorySpecific
{
	long Serial { get; set; }
	DateTimeOffset EventTime { get; set; }
	DateTimeOffset ReceivedTime { get; set; }
}
