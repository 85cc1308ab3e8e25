/*
 * Declares a statistics row: a start time, a geofence id and the serials it covers.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface ISerialStatistics
{
	DateTimeOffset From { get; set; }
	int GeofenceId { get; set; }
	long[] Serials { get; set; }
}
