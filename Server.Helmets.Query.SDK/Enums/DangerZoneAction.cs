/*
 * Action in a danger-zone event; only the zero value Unknown is declared.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum DangerZoneAction
{
    Unknown,
}
