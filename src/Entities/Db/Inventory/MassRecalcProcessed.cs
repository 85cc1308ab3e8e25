/*
 * MassRecalc plus the time it was processed, inheriting all four fields.
 */
namespace Server.Helmets.Query.Repository.Entities.Db.Inventory;

public class MassRecalcProcessed : MassRecalc
{
    public DateTimeOffset ProcessedTime { get; set; }
}
