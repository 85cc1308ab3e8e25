/*
 * Declares a processing record: processed and received times, a From-to-To window, a geofence id,
 * and Serials as a single int, unlike the long arrays elsewhere.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IReportActivityProcessed
{
	DateTimeOffset ProcessedTime { get; set; }
	DateTimeOffset ReceivedTime { get; set; }
	DateTimeOffset From { get; set; }
	DateTimeOffset To { get; set; }
	int GeofenceId { get; set; }
	int Serials { get; set; }
}
