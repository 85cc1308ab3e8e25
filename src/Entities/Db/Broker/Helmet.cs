/*
 * Helmet row whose serial, SIM number and MAC address are all held as longs, alongside a database
 * id, a name, a HelmetType and a StateHandler value.
 */
using Server.Helmets.Broker.SDK.Enums;

namespace Server.Helmets.Query.Repository.Entities.Db.Broker;

public class Helmet
{
    public int Id { get; set; }
    public long Serial { get; set; }
    public string Name { get; set; } = null!;
    public long Sim { get; set; }
    public HelmetType TypeId { get; set; }
    public long MacAddress { get; set; }
    public StateHandler StateHandler { get; set; }
}
