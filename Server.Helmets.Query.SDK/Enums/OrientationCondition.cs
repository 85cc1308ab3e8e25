/*
 * Orientation change; zero is NoChange, followed by Positive, Neutral and Negative.
 */
namespace Server.Helmets.Query.SDK.Enums;

public enum OrientationCondition
{
    NoChange,
    Positive,
    Neutral,
    Negative,
}
