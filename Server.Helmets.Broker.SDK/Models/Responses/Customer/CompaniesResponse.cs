/*
 * Wraps the broker's company list in Data, which starts empty.
 */
namespace Server.Helmets.Broker.SDK.Models.Responses.Customer;

public class CompaniesResponse
{
    public List<CompanyResponse> Data { get; set; } = [];
}
