/*
 * Condition queries: the specific interface names one helmet serial and an end time, the generic
 * one adds TypesRange, which PpeService answers per entry.
 */
namespace Server.Helmets.Query.SDK.Models.Requests;

public interface ISpecificConditionRequest
{
    long HelmetSerial { get; }
    DateTimeOffset To { get; }
}

public interface IGenericConditionRequest : ISpecificConditionRequest
{
    int[] TypesRange { get; }
}

public class ConditionRequest : IGenericConditionRequest
{
    public long HelmetSerial { get; set; }
    public DateTimeOffset To { get; set; }
    public int[] TypesRange { get; set; }
}
