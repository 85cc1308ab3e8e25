/*
 * Links a company id to a user id, with a creation time and creator id.
 */
namespace Server.Helmets.Query.Repository.Entities.Db.Broker;

public class CompanyUser
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public int UserId { get; set; }
    public DateTimeOffset TrCreated { get; set; }
    public int TrCreatorId { get; set; }
}
