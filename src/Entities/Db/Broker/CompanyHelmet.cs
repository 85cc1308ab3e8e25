/*
 * Links a company id to a helmet id, recording Tr-prefixed creation and deletion times along with
 * creator and deleter ids.
 */
namespace Server.Helmets.Query.Repository.Entities.Db.Broker;

public class CompanyHelmet
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public int HelmetId { get; set; }
    public DateTimeOffset TrCreated { get; set; }
    public DateTimeOffset TrDeleted { get; set; }
    public int TrCreatorId { get; set; }
    public int TrDeleterId { get; set; }
}
