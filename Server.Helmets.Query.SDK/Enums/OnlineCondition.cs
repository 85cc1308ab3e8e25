/*
 * Online change; zero is NoChange rather than Unknown, unlike most enums here.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum OnlineCondition
{
    NoChange,
    Connected,
    Disconnected,
}
