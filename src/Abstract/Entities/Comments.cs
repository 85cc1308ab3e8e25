/*
 * Declares two comment shapes: a metric entity carrying Text, and a Comment property that other
 * entities mix in.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IComment : IInventorySpecific, IInventoryMetrics
{
	string Text { get; set; }
}

public interface IInventoryComment
{
	string Comment { get; set; }
}
