/*
 * Records that an activity report window for one geofence was processed, with processing and
 * receipt times and an int Serials count rather than a single serial.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Report;

public class ReportActivityProcessed : IReportActivityProcessed
{
    public DateTimeOffset ProcessedTime { get; set; }
    public DateTimeOffset ReceivedTime { get; set; }
    public DateTimeOffset From { get; set; }
    public DateTimeOffset To { get; set; }
    public int GeofenceId { get; set; }
    public int Serials { get; set; }
}
