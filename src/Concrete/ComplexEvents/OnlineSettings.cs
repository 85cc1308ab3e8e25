/*
 * Holds delay settings whose defaults are 6 * 60 = 360 for AlarmDelay and 3 * 60 = 180 for
 * WarningDelay.
 */
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.Repository.Abstract.ComplexEvents;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Requests;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents;

public record OnlineSettings
{
    public int AlarmDelay { get; set; } = 6 * 60;
    public int WarningDelay { get; set; } = 3 * 60;
}
