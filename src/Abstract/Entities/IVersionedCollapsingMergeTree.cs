/*
 * Declares the sbyte Sign, ulong Version and insert time of a ClickHouse
 * VersionedCollapsingMergeTree row.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IVersionedCollapsingMergeTree
{
	sbyte Sign { get; set; }
	ulong Version { get; set; }
	DateTimeOffset InsertAt { get; set; }
}
