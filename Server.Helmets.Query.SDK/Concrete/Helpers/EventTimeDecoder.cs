// Converts device event times (milliseconds since the Unix epoch, UTC) to and from DateTimeOffset.
namespace Server.Helmets.Query.SDK.Concrete.Helpers;

public static class EventTimeDecoder
{
    public static DateTimeOffset Decode(ulong milliseconds) =>
        DateTimeOffset.FromUnixTimeMilliseconds(unchecked((long)milliseconds));

    public static ulong Encode(DateTimeOffset time) =>
        unchecked((ulong)time.ToUnixTimeMilliseconds());
}
