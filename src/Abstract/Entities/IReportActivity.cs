/*
 * Declares an activity report row that extends IHelmetActivityItem with a From-to-To window and a
 * geofence id.
 */
using Server.Helmets.Query.SDK.Abstract;

namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IReportActivity : IHelmetActivityItem
{
	DateTimeOffset From { get; set; }
	DateTimeOffset To { get; set; }
	int GeofenceId { get; set; }
}
