/*
 * Bluetooth scan query for one serial with an optional From/To window and row cap, and a string
 * key built from the optional fields.
 */
namespace Server.Helmets.Query.Repository.Models;

public class BluetoothScanDataRequest
{
    private const string formatDate = "yyMMddHHmm";
    public long Serial { get; set; }
    public DateTimeOffset? From { get; set; }
    public DateTimeOffset? To { get; set; }
    public int? Take { get; set; }

    /// <summary>
    /// Serial is not part of the key, and times differing only by seconds give the same key; From
    /// and To unset with Take 20 gives "--20".
    /// </summary>
    public string Hash()
    {
        return (From.HasValue ? From.Value.ToString(formatDate) : "")
               + "-" + (To.HasValue ? To.Value.ToString(formatDate) : "")
               + "-" + (Take.HasValue ? Take.Value.ToString() : "");
    }
}
