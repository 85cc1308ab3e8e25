namespace Server.Helmets.Broker.SDK.Models.Responses.Customer;

/// <summary>
/// MacAddress 0 or less means none.
/// </summary>
public class HelmetResponse
{
    public int Id { get; set; }
    public long Serial { get; set; }
    public long MacAddress { get; set; }
}
