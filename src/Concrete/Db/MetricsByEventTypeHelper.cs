/*
 * Translates an EventType into its matching Total-prefixed Metrics value through one stateless
 * static switch. Any EventType not listed gets Metrics.None.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Concrete.Db;

public class MetricsByEventTypeHelper
{
    /// <summary>
    /// Each listed case returns its own Metrics value. For example, EventType.HarshBreakingv2 gives
    /// Metrics.TotalHarshBreakingv2, not TotalHarshBreaking, so the two harsh-braking kinds stay
    /// apart.
    /// </summary>
    public static Metrics Get(EventType evn)
    {
        switch (evn)
        {
            case EventType.CarCoupleBraking:
                return Metrics.TotalCarCoupleBraking;
            case EventType.CollisionWarning:
                return Metrics.TotalCollisionWarning;
            case EventType.ForwardCollisionWarning:
                return Metrics.TotalForwardCollisionWarning;
            case EventType.PedestrianCollisionWarning:
                return Metrics.TotalPedestrianCollisionWarning;
            case EventType.Speeding:
                return Metrics.TotalSpeeding;
            case EventType.FastAcceleration:
                return Metrics.TotalFastAcceleration;
            case EventType.FastDeceleration:
                return Metrics.TotalFastDeceleration;
            case EventType.HarshBreaking:
                return Metrics.TotalHarshBreaking;
            case EventType.HarshBreakingv2:
                return Metrics.TotalHarshBreakingv2;
            case EventType.PedestrianImpact:
                return Metrics.TotalPedestrianImpact;
            // The enum member Tentativa maps to Metrics.TotalTentative, so searching by name alone
            // will not link the two.
            case EventType.Tentativa:
                return Metrics.TotalTentative;
            case EventType.HighWay:
                return Metrics.TotalHighWay;
            case EventType.HarshCornering:
                return Metrics.TotalHarshCornering;
            // Unlisted values, including an integer cast to EventType, fall through to
            // Metrics.None rather than throwing, so callers must handle None.
            default:
                return Metrics.None;
        }
    }
}
