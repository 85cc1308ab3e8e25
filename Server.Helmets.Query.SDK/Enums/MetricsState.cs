/*
 * Row metrics state; the example program writes GNSS points as Valid.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum MetricsState
{
    Unknown,
    Valid,
    Incoming,
    On,
    Disabled,
    OutOfRange,
    OpenOther,
}
