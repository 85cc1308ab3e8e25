/*
 * Declares a timezone record: reference point coordinates, an offset in minutes and an Olson name.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface ITimezone : IInventorySpecific
{
	double ReferencePointLat { get; set; }
	double ReferencePointLon { get; set; }
	int OffsetMinutes { get; set; }
	string OlsonName { get; set; }
}
