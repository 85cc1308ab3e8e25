/*
 * Holds one integer duration threshold that sensor-tail requests use for fall filtering.
 */
namespace Server.Helmets.Query.Repository.Models;

public class FallFilter
{
    public int ThresholdDuration { get; set; }
}
