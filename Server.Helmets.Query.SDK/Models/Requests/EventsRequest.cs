/*
 * Event and timeline queries for one helmet Serial over From to To with a geofence id; the generic
 * form adds TypesRange, which PpeService answers with one timeline per type.
 */
namespace Server.Helmets.Query.SDK.Models.Requests;

public interface IEventsRequest
{
    long Serial { get; }
    DateTimeOffset From { get; }
    DateTimeOffset To { get; }
    int GeofenceId { get; }
}

public interface IGenericEventsRequest : IEventsRequest
{
    int[] TypesRange { get; }
}

public class EventsRequest : IGenericEventsRequest
{
    public long Serial { get; set; }
    public DateTimeOffset From { get; set; }
    public DateTimeOffset To { get; set; }
    public int GeofenceId { get; set; }
    public int[] TypesRange { get; set; }
}
