/*
 * Activity report query with a required window, optional serials, paging, sort order and geofence.
 */
namespace Server.Helmets.Query.Repository.Models;

public class ReportActivityRequest
{
    public long[]? Serials { get; set; }
    public DateTimeOffset From { get; set; }
    public DateTimeOffset To { get; set; }
    public int? Skip { get; set; }
    public int? Take { get; set; }
    public string? OrderBy { get; set; } = "Serial";
    /// <summary>
    /// The default is -1 rather than null, so HasValue is true unless a caller sets null.
    /// </summary>
    public int? GeofenceId { get; set; } = -1;
}
