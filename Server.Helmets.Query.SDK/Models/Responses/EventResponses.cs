/*
 * Detail payloads for public events, each set on the matching member of
 * HelmetAnyTypeEventProperties. Eight hold only a free-text Comment; danger zone, fall,
 * out-of-range and shock add fields beside it, and RestartResponse alone has no Comment, only
 * Cause.
 */
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.SDK.Models.Responses;

public class ChargeOnResponse
{
    public string Comment { get; set; }
}

public class ChargeOffResponse
{
    public string Comment { get; set; }
}

public class ChargeLowResponse
{
    public string Comment { get; set; }
}

public class OnlineResponse
{
    public string Comment { get; set; }
}

public class OfflineResponse
{
    public string Comment { get; set; }
}

public class SosResponse
{
    public string Comment { get; set; }
}

public class PutOnResponse
{
    public string Comment { get; set; }
}

public class TakeOffResponse
{
    public string Comment { get; set; }
}

/// <summary>
/// Carries both the geofence id and its name, plus the radar id involved.
/// </summary>
public class DangerZoneResponse
{
    public DangerZoneAction Action { get; set; }
    public int GeofenceId { get; set; }
    public string GeofenceName { get; set; }
    public long RadarId { get; set; }
    public string Comment { get; set; }
}

public class FallResponse
{
    public int Duration { get; set; }
    public string Comment { get; set; }
}

/// <summary>
/// The reading Value with its MinValue and MaxValue bounds, the permissible-value entry by id and
/// name, and its Source kind.
/// </summary>
public class OutOfRangeResponse
{
    public int PermissibleValueId { get; set; }
    public string PermissibleValueName { get; set; }
    public MetricsPermissibleValue Source { get; set; }
    public double Value { get; set; }
    public double MinValue { get; set; }
    public double MaxValue { get; set; }
    public string Comment { get; set; }
}

public class RestartResponse
{
    public ResetCause Cause { get; set; }
}

/// <summary>
/// Thresholds holds one ShockThresholdResponse per threshold, each with its own N, Axel and
/// Duration.
/// </summary>
public class ShockResponse
{
    public int N { get; set; }
    public int Duration { get; set; }
    public int MaxAxel { get; set; }
    public ShockThresholdResponse[] Thresholds { get; set; }
    public string Comment { get; set; }
}

public class ShockThresholdResponse
{
    public int N { get; set; }
    public int Axel { get; set; }
    public int Duration { get; set; }
}
