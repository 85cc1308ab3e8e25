/*
 * Where a location came from; Unknown is zero, Gps is one.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum LocationSource
{
    Unknown,
    Gps,
}
