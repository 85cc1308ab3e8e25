/*
 * Helmet online status; Unknown is zero, so unset values read Unknown.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum OnlineStatus
{
    Unknown,
    Online,
    Offline,
    Disconnected,
    OutOfRange,
}
