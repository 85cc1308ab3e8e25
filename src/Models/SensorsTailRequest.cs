/*
 * Requests up to Take rows, 10 by default, bounded by To, with optional shock and fall filters.
 */
namespace Server.Helmets.Query.Repository.Models;

public class SensorsTailRequest
{
    public int Take { get; set; } = 10;
    public long[]? Serials { get; set; }
    public DateTimeOffset To { get; set; }
    public ShockFilter? ShockFilter { get; set; }
    public FallFilter? FallFilter { get; set; }
}
