/*
 * One helmet event for clients: Type names the event kind, and only the detail member matching it
 * is expected to be set.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.SDK.Models.Responses;

/// <summary>One event of a helmet; the member named after its type holds the details.</summary>
public class HelmetAnyTypeEventProperties
{
    public PublicEventType Type { get; set; }
    /// <summary>
    /// EventTime is when the helmet recorded the event; ReceivedTime is when the server got it.
    /// </summary>
    public DateTimeOffset EventTime { get; set; }
    public DateTimeOffset ReceivedTime { get; set; }
    /// <summary>
    /// PpeOn and PpeOff have no detail member; PpeType, nullable, is the only other per-event
    /// field.
    /// </summary>
    public int? PpeType { get; set; }
    public ChargeOnResponse ChargeOn { get; set; }
    public ChargeOffResponse ChargeOff { get; set; }
    public ChargeLowResponse ChargeLow { get; set; }
    public DangerZoneResponse DangerZone { get; set; }
    public FallResponse Fall { get; set; }
    public OfflineResponse Offline { get; set; }
    public OnlineResponse Online { get; set; }
    public OutOfRangeResponse OutOfRange { get; set; }
    public RestartResponse Restart { get; set; }
    public ShockResponse Shock { get; set; }
    public SosResponse Sos { get; set; }
    public PutOnResponse PutOn { get; set; }
    public TakeOffResponse TakeOff { get; set; }
}
