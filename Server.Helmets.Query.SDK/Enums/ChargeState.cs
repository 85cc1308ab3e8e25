/*
 * Battery charge state; Unknown is zero, so an unset value reads Unknown.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum ChargeState
{
    Unknown,
    Discharging,
}
