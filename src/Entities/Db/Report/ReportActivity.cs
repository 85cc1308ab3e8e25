/*
 * Aggregates one serial's activity in one geofence over the From to To window: four duration
 * totals as ints, counts for five shock levels, falls and SOS, and Enter and Exit counts.
 */
using System;
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Report;

public class ReportActivity : IReportActivity
{
    public long Serial { get; set; }
    public DateTimeOffset From { get; set; }
    public DateTimeOffset To { get; set; }
    public int GeofenceId { get; set; }
    /// <summary>
    /// The type fixes no unit for the four durations; each is a plain int.
    /// </summary>
    public int OnDuration { get; set; }
    public int MotionDuration { get; set; }
    public int ActiveDuration { get; set; }
    public int LocationDuration { get; set; }
    public int Shock1Count { get; set; }
    public int Shock2Count { get; set; }
    public int Shock3Count { get; set; }
    public int Shock4Count { get; set; }
    public int Shock5Count { get; set; }
    public int FallCount { get; set; }
    public int SosCount { get; set; }
    public int EnterCount { get; set; }
    public int ExitCount { get; set; }
}
