/*
 * Processed-activity report window whose From and To bounds are both required.
 */
namespace Server.Helmets.Query.Repository.Models;

public class ReportActivityProcessedRequest
{
    public DateTimeOffset From { get; set; }
    public DateTimeOffset To { get; set; }
}
