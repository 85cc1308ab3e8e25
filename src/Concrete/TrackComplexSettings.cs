/*
 * Settings record whose defaults are 1000 for KmHPrecision, 360 seconds for SplitDelaySeconds and
 * a fresh PingPongSettings.
 */
namespace Server.Helmets.Query.Repository.Concrete;

public record TrackComplexSettings
{
    public float KmHPrecision { get; set; } = 1000f;
    public int SplitDelaySeconds { get; set; } = 6 * 60;
    public PingPongSettings PingPong { get; set; } = new();
}
