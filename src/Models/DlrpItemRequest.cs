/*
 * Query for one serial's items bounded by optional From/To times and an optional Take cap, with a
 * key derived from those bounds.
 */
namespace Server.Helmets.Query.Repository.Models;

public class DlrpItemRequest
{
    private const string formatDate = "yyMMddHHmm";
    public long Serial { get; set; }
    public DateTimeOffset? From { get; set; }
    public DateTimeOffset? To { get; set; }
    public int? Take { get; set; }

    /// <summary>
    /// Each missing value becomes an empty segment, so From unset, To unset and Take 5 give "--5";
    /// Serial never enters the key.
    /// </summary>
    public string Hash()
    {
        return (From.HasValue ? From.Value.ToString(formatDate) : "")
               + "-" + (To.HasValue ? To.Value.ToString(formatDate) : "")
               + "-" + (Take.HasValue ? Take.Value.ToString() : "");
    }
}
