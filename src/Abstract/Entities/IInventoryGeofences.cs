/*
 * Declares an int array of geofence identifiers that many metric interfaces here mix in.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IInventoryGeofences
{
	int[] LocationGeofences { get; set; }
}
