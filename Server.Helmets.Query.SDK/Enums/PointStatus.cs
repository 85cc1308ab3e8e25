/*
 * Track point status; Teleport, Split and PoorAccuracy are counted in track stats.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum PointStatus
{
    Undefined,
    Move,
    Waiting,
    PoorAccuracy,
    Teleport,
    Split,
}
