/*
 * Equipment status; PpeService casts raw sensor states into it, Unknown zero.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum PpeStatus
{
    Unknown,
    On,
    Off,
}
