/*
 * Translates an IncidentType into a Metrics value through one stateless static switch, the
 * incident counterpart of MetricsByEventTypeHelper. Some incident types return a metric with
 * RiskBasedOn in its name. Others return the same Metrics value the event mapping returns, so both
 * helpers can give equal results for different inputs.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Concrete.Db;

public class MetricsByIncidentTypeHelper
{
    public static Metrics Get(IncidentType inc)
    {
        switch (inc)
        {
            case IncidentType.RiskBasedOnCollisionWarning:
                return Metrics.TotalRiskBasedOnCollisionWarning;
            case IncidentType.RiskBasedOnForwardCollisionWarning:
                return Metrics.TotalRiskBasedOnForwardCollisionWarning;
            case IncidentType.RiskBasedOnCarCoupleBraking:
                return Metrics.TotalRiskBasedOnCarCoupleBraking;
            // RiskBasedOnHarshBreaking, RiskBasedOnFastAcceleration and RiskBasedOnSpeeding return
            // the plain TotalHarshBreaking, TotalFastAcceleration and TotalSpeeding values, the
            // same ones MetricsByEventTypeHelper.Get returns for the matching EventType. Editing
            // either helper changes that overlap.
            case IncidentType.RiskBasedOnHarshBreaking:
                return Metrics.TotalHarshBreaking;
            case IncidentType.RiskBasedOnFastAcceleration:
                return Metrics.TotalFastAcceleration;
            case IncidentType.RiskBasedOnHarshCornering:
                return Metrics.TotalRiskBasedOnHarshCornering;
            case IncidentType.RiskBasedOnSpeeding:
                return Metrics.TotalSpeeding;
            case IncidentType.RiskBasedOnDistractedDriving:
                return Metrics.TotalDistractedDriving;
            case IncidentType.RiskBasedOnTiredDriving:
                return Metrics.TotalTiredDriving;
            case IncidentType.RiskBasedOnDriverBehavior:
                return Metrics.TotalDriverBehavior;
            case IncidentType.RiskBasedOnRoadType:
                return Metrics.TotalRiskBasedOnRoadType;
            // Returns TotalPedestrianCollisionWarning, equal to
            // MetricsByEventTypeHelper.Get(EventType.PedestrianCollisionWarning).
            // RiskBasedOnTentative likewise shares TotalTentative with EventType.Tentativa.
            case IncidentType.RiskBasedOnPedestrianCollision:
                return Metrics.TotalPedestrianCollisionWarning;
            case IncidentType.RiskBasedOnTentative:
                return Metrics.TotalTentative;
            // Any other value, including an undefined cast, yields Metrics.None instead of an
            // exception.
            default:
                return Metrics.None;
        }
    }
}
