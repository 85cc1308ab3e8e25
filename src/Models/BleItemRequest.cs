/*
 * Query for one device serial over an optional From/To window with an optional row cap, plus a
 * string key built from those bounds.
 */
namespace Server.Helmets.Query.Repository.Models;

public class BleItemRequest
{
    private const string formatDate = "yyMMddHHmm";
    public long Serial { get; set; }
    public DateTimeOffset? From { get; set; }
    public DateTimeOffset? To { get; set; }
    public int? Take { get; set; }

    /// <summary>
    /// The key leaves out Serial and keeps only minute precision in each bound's own offset; with
    /// nothing set it is "--", and with only Take 50 it is "--50".
    /// </summary>
    public string Hash()
    {
        return (From.HasValue ? From.Value.ToString(formatDate) : "")
               + "-" + (To.HasValue ? To.Value.ToString(formatDate) : "")
               + "-" + (Take.HasValue ? Take.Value.ToString() : "");
    }
}
