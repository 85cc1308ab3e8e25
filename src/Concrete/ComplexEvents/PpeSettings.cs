/*
 * Defines a settings record that carries only an alarm delay, which defaults to 360.
 */
using Server.Helmets.Query.Repository.Abstract.ComplexEvents;
using Server.Helmets.Query.Repository.Abstract.Helpers;
using Server.Helmets.Query.Repository.Entities.Db.Inventory;
using Server.Helmets.Query.SDK.Enums;
using Server.Helmets.Query.SDK.Models.Responses;

namespace Server.Helmets.Query.Repository.Concrete.ComplexEvents;

public record PpeSettings
{
    /// <summary>
    /// Same default as the AlarmDelay in OrientationSettings.
    /// </summary>
    public int AlarmDelay { get; set; } = 360;

}
