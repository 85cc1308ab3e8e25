/*
 * Source of an out-of-range value; only Unknown, zero, is declared here.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum MetricsPermissibleValue
{
    Unknown,
}
