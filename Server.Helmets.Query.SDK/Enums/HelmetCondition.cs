/*
 * Helmet condition rows; Unknown is zero, ChargeClose and ChargeLow follow it.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum HelmetCondition
{
    Unknown,
    ChargeClose,
    ChargeLow,
}
