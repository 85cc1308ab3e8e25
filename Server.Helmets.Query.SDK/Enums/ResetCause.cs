/*
 * Restart cause in SystemData and RestartResponse; only Unknown is declared.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum ResetCause
{
    Unknown,
}
