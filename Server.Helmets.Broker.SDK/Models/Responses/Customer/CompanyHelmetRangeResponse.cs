/*
 * Broker replies listing which helmet belongs to which company, as one CompanyId and HelmetId pair
 * per entry in Data.
 */
namespace Server.Helmets.Broker.SDK.Models.Responses.Customer;

/// <summary>
/// Helmet-to-company assignments.
/// </summary>
public class CompanyHelmetRangeResponse
{
    public List<CompanyHelmetResponse> Data { get; set; } = [];
}

public class CompanyHelmetResponse
{
    public int CompanyId { get; set; }
    public int HelmetId { get; set; }
}
