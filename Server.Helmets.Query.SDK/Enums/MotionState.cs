/*
 * Motion tag in MotionData; Unknown is zero, then Idle and Moving.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum MotionState
{
    Unknown,
    Idle,
    Moving,
}
