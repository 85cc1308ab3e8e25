/*
 * Declares a recalculation request for one serial over a From-to-To window, with a received time.
 */
namespace Server.Helmets.Query.Repository.Abstract.Entities;

public interface IMassRecalc
{
    long Serial { get; set; }
    DateTimeOffset From { get; set; }
    DateTimeOffset To { get; set; }
    DateTimeOffset ReceivedTime { get; set; }
}
