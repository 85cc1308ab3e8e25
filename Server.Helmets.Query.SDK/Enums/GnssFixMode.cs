/*
 * GNSS fix mode carried by SatInfo; only Unknown, zero, is declared.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum GnssFixMode
{
    Unknown,
}
