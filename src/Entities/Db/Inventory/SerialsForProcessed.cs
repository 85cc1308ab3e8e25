/*
 * Pairs one geofence id with an array of serials that stays null until assigned.
 */
using Server.Helmets.Query.Repository.Abstract.Entities;

namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class SerialsForProcessed : ISerialsForProcessed
{
    public int GeofenceId { get; set; }
    public long[] Serials { get; set; } = null!;
}
