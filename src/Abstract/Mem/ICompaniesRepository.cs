/*
 * Declares an in-memory company store. Set loads a CompaniesResponse and returns an int, and
 * lookups by company id return the company or its PingPongSettings.
 */
using Server.Helmets.Broker.SDK.Models.Responses.Customer;
using Server.Helmets.Query.Repository.Concrete;

namespace Server.Helmets.Query.Repository.Abstract.Mem;

public interface ICompaniesRepository
{
	CompanyResponse GetCompany(int companyId);

	int Count();

	int Set(CompaniesResponse data);

	PingPongSettings GetPingPongSettings(int companyId);
}
