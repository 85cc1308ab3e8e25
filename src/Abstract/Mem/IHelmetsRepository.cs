/*
 * Declares an in-memory helmet store filled by Set. It lists all helmets and finds them by serial,
 * MAC, id or ids. Single lookups return nullable results.
 */
using Server.Helmets.Broker.SDK.Models.Responses.Customer;

namespace Server.Helmets.Query.Repository.Abstract.Mem;

public interface IHelmetsRepository
{
	IEnumerable<HelmetResponse> List();
	HelmetResponse? GetBySerial(long serial);

	HelmetResponse? GetByMac(long mac);

	HelmetResponse? GetById(int id);

	IEnumerable<HelmetResponse> GetByIds(int[] ids);

	long[] GetSerialsByIds(int[] ids);

	int Count();

	int Set(IEnumerable<HelmetResponse> data);
}
