/*
 * Serial plus optional From/To bounds and optional row cap; unlike the item request classes, it
 * builds no key.
 */
namespace Server.Helmets.Query.Repository.Models;

public class InvalidRequest
{
    public long Serial
    {
        get;
        set;
    }
    public DateTimeOffset? From
    {
        get;
        set;
    }
    public DateTimeOffset? To
    {
        get;
        set;
    }
    public int? Take
    {
        get;
        set;
    }
    
}
