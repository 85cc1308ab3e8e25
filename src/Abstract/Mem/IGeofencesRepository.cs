/*
 * Declares an in-memory geofence store filled by Set. It looks up by company, by company and
 * geofence id, or by geofence id alone.
 */
using Server.Helmets.Broker.SDK.Models.Responses.Customer;

namespace Server.Helmets.Query.Repository.Abstract.Mem;

public interface IGeofencesRepository
{
	List<GeofenceDetailsResponse> GetByCompanyId(int companyId);

	GeofenceDetailsResponse GetById(int companyId, int geofenceId);

	GeofenceDetailsResponse GetById(int geofenceId);

	int Count();

	int Set(GeofenceListResponse data);
}
