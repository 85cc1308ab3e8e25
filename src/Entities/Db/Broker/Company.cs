/*
 * Mutable company row of an id, a name and a role id, plus Tr-prefixed creation and update times
 * with creator and editor ids.
 */
namespace Server.Helmets.Query.Repository.Entities.Db.Broker;

public class Company
{
    public int Id { get; set; }
    public string Name { get; set; } = null!;
    public int RoleId { get; set; }
    public DateTimeOffset TrCreated { get; set; }
    public DateTimeOffset TrUpdated { get; set; }
    public int TrCreatorId { get; set; }
    public int TrEditorId { get; set; }
}
