/*
 * Kind of invalidation; only the zero value Unknown is declared here.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum InvalidationType
{
    Unknown,
}
