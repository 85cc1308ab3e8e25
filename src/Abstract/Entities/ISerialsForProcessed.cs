/*
 * Declares a geofence id together with an array of long serials.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface ISerialsForProcessed
{
	int GeofenceId { get; set; }
	long[] Serials { get; set; }
}
