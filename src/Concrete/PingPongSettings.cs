/*
 * Mutable settings record of a flag, a count and a delay in seconds, defaulting to false and zero.
 */
namespace Server.Helmets.Query.Repository.Concrete;

public record PingPongSettings
{
    public bool Enable { get; set; }
    public int Count { get; set; }
    public int DelaySeconds { get; set; }
}
