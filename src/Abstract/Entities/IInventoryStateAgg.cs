/*
 * Declares an aggregate row: a timestamp, an array of serials and an int count.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryStateAgg
{
	DateTimeOffset EventTime { get; set; }
	long[] Serials { get; set; }
	int Cnt { get; set; }
}
