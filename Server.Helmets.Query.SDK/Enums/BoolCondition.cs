/*
 * Three-valued flag whose zero value, and so its default, is Unknown.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum BoolCondition
{
    Unknown,
    Free,
    Busy,
}
