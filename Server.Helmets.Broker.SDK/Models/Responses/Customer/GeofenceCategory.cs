namespace Server.Helmets.Broker.SDK.Models.Responses.Customer;

/// <summary>
/// Stored on the broker Geofence row; the repository reads no specific values.
/// </summary>
public enum GeofenceCategory
{
}
