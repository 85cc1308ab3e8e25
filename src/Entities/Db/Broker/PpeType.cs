/*
 * Company-scoped type row with an integer Type code and a name, plus Tr-prefixed created, updated
 * and deleted times, each paired with the id that acted.
 */
namespace Server.Helmets.Query.Repository.Entities.Db.Broker;

public class PpeType
{
    public int Id { get; set; }
    public int CompanyId { get; set; }
    public int Type { get; set; }
    public string Name { get; set; } = null!;
    public DateTimeOffset TrCreated { get; set; }
    public int TrCreatorId { get; set; }
    public DateTimeOffset TrUpdated { get; set; }
    public int TrEditorId { get; set; }
    public DateTimeOffset TrDeleted { get; set; }
    public int TrDeleterId { get; set; }
}
