/*
 * Maps a Metrics value to an IncidentType, mostly of the same name, and maps any metric not listed
 * to IncidentType.InvalidValues. Only metrics with a case here have an incident type; everything
 * else, including metrics that have an event type, gets the default.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Concrete.Db
{
    public class IncidentTypeByMetricsHelper
    {
        /// <summary>
        /// Static and stateless; case order does not matter because each metric appears in one case
        /// at most.
        /// </summary>
        public static IncidentType Get(Metrics mtr)
        {
            switch (mtr)
            {
                case Metrics.DefStopIncidentCause: // 29
                    return IncidentType.DefStopIncidentCause;
                case Metrics.CoolingFluidLevelLow: // 28
                    return IncidentType.CoolingFluidLevelLow;
                case Metrics.EngineOilLevelLow: // 27
                    return IncidentType.EngineOilLevelLow;
                case Metrics.TemperatureReagent: // 07
                    return IncidentType.TemperatureReagent;
                case Metrics.LevelReagentVessel: // 09
                    return IncidentType.LevelReagentVessel;
                case Metrics.DefPump: // 14
                    return IncidentType.DefPump;
                case Metrics.GeolocationCompass: // 20
                    return IncidentType.GeolocationCompass;
                case Metrics.CoordinatesDevice: // 21
                    return IncidentType.CoordinatesDevice;
                case Metrics.EngineCoolingFluidOverheat: // 31
                    return IncidentType.EngineCoolingFluidOverheat;
                case Metrics.ElectronicSystemLock: // 30
                    return IncidentType.ElectronicSystemLock;
                case Metrics.IncidentCodesCollection: // 32
                    return IncidentType.IncidentCodesCollection;
                case Metrics.CoolantTemperatureHighIdlingRevision: // 33
                    return IncidentType.CoolantTemperatureHighIdlingRevision;
                // Two metrics share one incident type: GlowPlugIndicator is reported as
                // ModeFunctionalityStatus too.
                case Metrics.ModeFunctionalityStatus: // 17
                case Metrics.GlowPlugIndicator: // 22
                    return IncidentType.ModeFunctionalityStatus;
                // Unlisted or undefined enum values land here instead of throwing.
                default:
                    return IncidentType.InvalidValues;
            }
        }
    }
}
