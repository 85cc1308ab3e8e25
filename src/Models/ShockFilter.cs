/*
 * Holds one integer minimum-count threshold that sensor-tail requests use for shock filtering.
 */
namespace Server.Helmets.Query.Repository.Models;

public class ShockFilter
{
    public int ThresholdMinNum { get; set; }
}
