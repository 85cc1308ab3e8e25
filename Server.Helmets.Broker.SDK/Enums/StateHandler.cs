namespace Server.Helmets.Broker.SDK.Enums;

/// <summary>
/// Stored on the broker Helmet row; the repository reads no specific values.
/// </summary>
public enum StateHandler
{
}
