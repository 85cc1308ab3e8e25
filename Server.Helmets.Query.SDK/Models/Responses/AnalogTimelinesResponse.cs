/*
 * Item<T> is one timeline period with a single condition, bounded by event times and received
 * times, plus the geofences it touched.
 */
namespace Server.Helmets.Query.SDK.Models.Responses;

public class AnalogTimelinesResponse
{
    public class Item<T>
    {
        public T Condition { get; set; }
        public int[] Geofences { get; set; }
        public DateTimeOffset From { get; set; }
        public DateTimeOffset To { get; set; }
        public DateTimeOffset FromReceived { get; set; }
        public DateTimeOffset ToReceived { get; set; }
    }
}
