/*
 * Declares an in-memory mapping between helmet ids and company ids, filled by Set from a range
 * response.
 */
using Server.Helmets.Broker.SDK.Models.Responses.Customer;

namespace Server.Helmets.Query.Repository.Abstract.Mem;

public interface ICompanyHelmetsRepository
{
	int GetCompanyId(int helmetId);

	List<int> GetHelmets(int companyId);

	int Count();

	int Set(CompanyHelmetRangeResponse data);
}
