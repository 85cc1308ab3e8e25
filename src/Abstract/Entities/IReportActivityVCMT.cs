/*
 * Declares a per-serial activity row in versioned collapsing form. It adds window, serial and
 * geofence fields to sign and version.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IReportActivityVCMT : IVersionedCollapsingMergeTree
{
    DateTimeOffset From { get; set; }
    DateTimeOffset To { get; set; }
    long Serial { get; set; }
    int GeofenceId { get; set; }
}
