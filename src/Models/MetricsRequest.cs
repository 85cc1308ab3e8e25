/*
 * Metrics filter across several serials, event-time and received-time windows, geofences,
 * Skip/Take paging, a raw Where string and an ordering.
 */
namespace Server.Helmets.Query.Repository.Models;

public class MetricsRequest
{
    public long[]? Serials { get; set; }
    public DateTimeOffset? From { get; set; }
    public DateTimeOffset? To { get; set; }
    public DateTimeOffset? ReceivedTimeFrom { get; set; }
    public DateTimeOffset? ReceivedTimeTo { get; set; }
    public string? Where { get; set; }
    public int? Take { get; set; }
    public int? Skip { get; set; }
    /// <summary>
    /// Ascending event time unless overridden; a caller may still set it to null.
    /// </summary>
    public string? OrderBy { get; set; } = "EventTime ASC";
    public int? GeofenceId { get; set; }
    public int[]? Geofences { get; set; }
}
