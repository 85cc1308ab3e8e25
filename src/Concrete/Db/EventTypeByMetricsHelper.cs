/*
 * Maps a Metrics value to the EventType of the same name for the thirteen metrics listed, and maps
 * every other metric to EventType.InvalidValuesMetrics. Some metrics, such as DefPump and
 * CoordinatesDevice, also have a case in IncidentTypeByMetricsHelper, so one metric can yield both
 * an event type and an incident type.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Concrete.Db
{
    public class EventTypeByMetricsHelper
    {
        /// <summary>
        /// Static and stateless: this switch is the whole mapping, so a metric missing from it
        /// always falls to the default.
        /// </summary>
        public static EventType Get(Metrics mtr)
        {
            switch (mtr)
            {
                case Metrics.OilingPumpExecutionSessionPeriod: // 03
                    return EventType.OilingPumpExecutionSessionPeriod;
                case Metrics.PressureOilingPump: // 04
                    return EventType.PressureOilingPump;
                case Metrics.RpmEngine: // 05
                    return EventType.RpmEngine;
                case Metrics.DefPump: // 07
                    return EventType.DefPump;
                case Metrics.LevelReagentVessel: // 08
                    return EventType.LevelReagentVessel;
                case Metrics.TemperatureReagent: // 09
                    return EventType.TemperatureReagent;
                case Metrics.VoltageBattery: // 11
                    return EventType.VoltageBattery;
                case Metrics.ConditionExhaustGas: // 14
                    return EventType.ConditionExhaustGas;
                case Metrics.HydraulicValueSession: // 16
                    return EventType.HydraulicValueSession;
                case Metrics.GeolocationCompass: // 19
                    return EventType.GeolocationCompass;
                case Metrics.CoordinatesDevice: // 20
                    return EventType.CoordinatesDevice;
                case Metrics.TemperatureCoolingFluid: // 21
                    return EventType.TemperatureCoolingFluid;
                case Metrics.GnssValues: // 23
                    return EventType.GnssValues;
                // Unlisted or undefined enum values land here instead of throwing.
                default:
                    return EventType.InvalidValuesMetrics;
            }
        }
    }
}
