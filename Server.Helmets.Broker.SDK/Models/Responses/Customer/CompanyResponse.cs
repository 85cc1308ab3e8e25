namespace Server.Helmets.Broker.SDK.Models.Responses.Customer;

/// <summary>
/// Config is untyped JSON; readers deserialize the parts they know.
/// </summary>
public class CompanyResponse
{
    public int Id { get; set; }
    public object Config { get; set; }
}
