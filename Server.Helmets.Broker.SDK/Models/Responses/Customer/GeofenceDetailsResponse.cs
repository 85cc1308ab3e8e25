/*
 * Broker geofence with its owning company, name and floors, which start empty.
 */
namespace Server.Helmets.Broker.SDK.Models.Responses.Customer;

public class GeofenceDetailsResponse
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public string Name { get; set; }
    public short[] Floors { get; set; } = [];
}
