namespace Server.Helmets.Query.SDK.Models.Responses;

public class HelmetConditionItemResponse<T>
{
    public T Condition { get; set; }
    public DateTimeOffset EventTime { get; set; }
    public DateTimeOffset ReceivedTime { get; set; }
    /// <summary>Seconds from the last reading to the end of the requested period.</summary>
    public int? NoDataDuration { get; set; }
    /// <summary>Seconds without data after which the condition counts as lost.</summary>
    public int AlarmNoDataDuration { get; set; }
}
