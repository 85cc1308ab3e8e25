/*
 * Public event kinds; HelmetAnyTypeEventProperties.Type holds one, and PpeService emits PpeOn or
 * PpeOff.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum PublicEventType
{
    Unknown,
    ChargeLow,
    ChargeOff,
    ChargeOn,
    DangerZone,
    Fall,
    HelmetOffline,
    HelmetOnline,
    HelmetRestarted,
    HelmetShock,
    HelmetSos,
    OutOfRange,
    PutOn,
    TakeOff,
    PpeOn,
    PpeOff,
}
