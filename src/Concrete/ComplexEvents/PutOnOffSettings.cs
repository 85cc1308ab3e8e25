namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents;

/// <summary>
/// Holds the alarm delay for worn-state conditions, defaulting to 360 like the other settings.
/// </summary>
public record PutOnOffSettings
{
    public int AlarmDelay { get; set; } = 360;
}
