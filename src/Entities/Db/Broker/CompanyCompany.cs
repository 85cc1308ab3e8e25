/*
 * Links a parent company id to a child company id, with a creation time and creator id.
 */
namespace Server.Helmets.Query.Repository.Entities.Db.Broker;

public class CompanyCompany
{
    public int Id { get; set; }
    public int ParentId { get; set; }
    public int ChildId { get; set; }
    public DateTimeOffset TrCreated { get; set; }
    public int TrCreatorId { get; set; }
}
