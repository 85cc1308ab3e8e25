/*
 * Maps string keys to the metric enum values they cover, with flags for whether state and raw data
 * exist and the name of the field that holds state, and derives sorted metric arrays from that
 * map. All data lives in one static concurrent dictionary, built once when the class is first
 * used. The three static getters enumerate that dictionary on every call, so an entry added,
 * removed or changed at runtime shows up in their next result. Entries with exactly one metric
 * feed the getters. Entries that list several metrics, or none, are groups that the getters skip.
 */
using System.Collections.Concurrent;
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.Repository.Concrete.Db;

/// <summary>
/// Has only static members, so no result here depends on an instance.
/// </summary>
public class MetricsByInventoryTypeHelper
{
    /// <summary>
    /// There are three kinds of entry. A single-metric entry maps, for example, "InventoryBattery"
    /// to Battery with both flags true and StateField "BatteryState". A group such as
    /// "InventoryChargeEvents" lists ChargeOn, ChargeOff and ChargeLow, with both flags false and
    /// an empty StateField. "InventoryRaw", "InventoryState" and "InventoryStateVCMT" have empty
    /// lists. The number passed to each List constructor is only a starting capacity; the
    /// initializer items decide the contents. A repeated key makes Dictionary.Add throw while the
    /// type initializes, so every key must be unique. Keys compare case-sensitively under the
    /// default string comparer. Readonly fixes only the reference; entries can still be added,
    /// removed or replaced.
    /// </summary>
    public static readonly ConcurrentDictionary<string, MetricsProperties> Index = new (new Dictionary<string, MetricsProperties>
    {
        {
            "InventoryAccelerometer", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Impact },
                HasState = false,
                HasRaw   = true,
                StateField = "",
            }
        },
        {
            "InventoryActive", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Active },
                HasState = true,
                HasRaw   = false,
                StateField = "ActiveState",
            }
        },
        {
            "InventoryAngle", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Angle },
                HasState = true,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryBattery", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Battery },
                HasState = true,
                HasRaw   = true,
                StateField = "BatteryState",
            }
        },
        {
            "InventoryBluetooth", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Bluetooth },
                HasState = true,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryDistance", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Distance },
                HasState = true,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryCondition", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Condition },
                HasState = true,
                HasRaw   = false,
                StateField = "Condition",
            }
        },
        {
            "InventoryLocation", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Location },
                HasState = false,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryMotion", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Movement },
                HasState = true,
                HasRaw   = true,
                StateField = "MotionState",
            }
        },
        {
            "InventoryOn", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.On },
                HasState = true,
                HasRaw   = false,
                StateField = "OnState",
            }
        },
        {
            "InventoryOnline", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Online },
                HasState = true,
                HasRaw   = true,
                StateField = "OnlineState",
            }
        },
        {
            "InventoryPoint", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Point },
                HasState = true,
                HasRaw   = false,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryPressure", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Pressure },
                HasState = true,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventorySatInfo", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Sat },
                HasState = true,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventorySensorInt", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.SensorIn },
                HasState = true,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventorySystem", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.System },
                HasState = true,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryTemperature", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Temperature },
                HasState = true,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryDangerZone", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.Zone },
                HasState = true,
                HasRaw   = true,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryFall", new MetricsProperties
            {
                Metrics    = new List<Metrics>(1) { Metrics.Fall },
                HasState   = true,
                HasRaw     = true,
                StateField = "MetricsState"
            }
        },
        {
            "InventoryOutOfRange", new MetricsProperties
            {
                Metrics    = new List<Metrics>(1) { Metrics.Range },
                HasState   = true,
                HasRaw     = true,
                StateField = "MetricsState"
            }
        },
        {
            "InventoryShock", new MetricsProperties
            {
                Metrics    = new List<Metrics>(1) { Metrics.Hit },
                HasState   = true,
                HasRaw     = true,
                StateField = "MetricsState"
            }
        },
        {
            "InventorySos", new MetricsProperties
            {
                Metrics    = new List<Metrics>(1) { Metrics.Sos },
                HasState   = true,
                HasRaw     = true,
                StateField = "MetricsState"
            }
        },
        {
            "InventoryChargeOn", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.ChargeOn },
                HasState = true,
                HasRaw   = false,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryChargeOff", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.ChargeOff },
                HasState = true,
                HasRaw   = false,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryChargeLow", new MetricsProperties()
            {
                Metrics = new List<Metrics>(1) { Metrics.ChargeLow },
                HasState = true,
                HasRaw   = false,
                StateField = "MetricsState",
            }
        },
        {
            "InventoryChargeEvents", new MetricsProperties()
            {
                Metrics  = new List<Metrics>(3) { Metrics.ChargeOn, Metrics.ChargeOff, Metrics.ChargeLow },
                HasState = false,
                HasRaw   = false,
                StateField = "",
            }
        },
        {
            "InventoryWentOnline", new MetricsProperties
            {
                Metrics    = new List<Metrics>(1) { Metrics.WentOnline },
                HasState   = true,
                HasRaw     = false,
                StateField = "MetricsState"
            }
        },
        {
            "InventoryWentOffline", new MetricsProperties
            {
                Metrics    = new List<Metrics>(1) { Metrics.WentOffline },
                HasState   = true,
                HasRaw     = false,
                StateField = "MetricsState"
            }
        },
        {
            "InventoryWentOnOff", new MetricsProperties
            {
                Metrics    = new List<Metrics>(2) { Metrics.WentOnline, Metrics.WentOffline },
                HasState   = false,
                HasRaw     = false,
                StateField = ""
            }
        },
        {
            "InventoryPutOn", new MetricsProperties
            {
                Metrics    = new List<Metrics>(1) { Metrics.PutOn },
                HasState   = true,
                HasRaw     = false,
                StateField = "MetricsState"
            }
        },
        {
            "InventoryTakeOff", new MetricsProperties
            {
                Metrics    = new List<Metrics>(1) { Metrics.TakeOff },
                HasState   = true,
                HasRaw     = false,
                StateField = "MetricsState"
            }
        },
        {
            "InventoryPutEvents", new MetricsProperties
            {
                Metrics    = new List<Metrics>(2) { Metrics.PutOn, Metrics.TakeOff },
                HasState   = false,
                HasRaw     = false,
                StateField = ""
            }
        },

        {"InventoryRaw",               new MetricsProperties { Metrics = new List<Metrics>(), HasState = false, HasRaw = false, StateField = "" }},
        {"InventoryState",             new MetricsProperties { Metrics = new List<Metrics>(), HasState = false, HasRaw = false, StateField = "" }},
        {"InventoryStateVCMT",             new MetricsProperties { Metrics = new List<Metrics>(), HasState = false, HasRaw = false, StateField = "" }},
        {
            "InventoryAnalogTimeline", new MetricsProperties
            {
                Metrics = new List<Metrics>(7)
                {
                    Metrics.Active, Metrics.Angle, Metrics.Condition, Metrics.Movement, Metrics.On,
                    Metrics.Online, Metrics.SensorIn
                },
                HasState   = false,
                HasRaw     = false,
                StateField = ""
            }
        },
        {
            "InventoryIncident", new MetricsProperties
            {
                Metrics = new List<Metrics>(13)
                {
                    Metrics.ChargeLow, Metrics.ChargeOff, Metrics.ChargeOn, Metrics.Zone, Metrics.Fall,
                    Metrics.Range, Metrics.Hit, Metrics.Sos, Metrics.System, Metrics.WentOffline,
                    Metrics.WentOnline, Metrics.PutOn, Metrics.TakeOff
                },
                HasState   = false,
                HasRaw     = false,
                StateField = ""
            }
        },
        {
            "InventoryLookupCondition", new MetricsProperties
            {
                Metrics = new List<Metrics>(27)
                {
                    Metrics.Active, Metrics.Angle, Metrics.Battery, Metrics.Bluetooth, Metrics.ChargeLow, Metrics.ChargeOff,
                    Metrics.ChargeOn, Metrics.Condition, Metrics.Zone, Metrics.Distance, Metrics.Fall, Metrics.Movement, Metrics.On,
                    Metrics.Online, Metrics.Range, Metrics.Point, Metrics.Pressure, Metrics.Sat, Metrics.SensorIn,
                    Metrics.Hit, Metrics.Sos, Metrics.System, Metrics.Temperature, Metrics.WentOffline,
                    Metrics.WentOnline, Metrics.PutOn, Metrics.TakeOff,
                },
                HasState   = false,
                HasRaw     = false,
                StateField = ""
            }
        }
    });

    /// <summary>
    /// Returns the metric of every entry whose list holds exactly one value, so groups and empty
    /// entries add nothing. No Distinct is applied: a metric that was the only member under two
    /// keys would appear twice. In the table as it stands, each single metric sits under just one
    /// key.
    /// </summary>
    public static Metrics[] GetAllMetrics()
    {
        // FirstOrDefault here always returns the list's one element, because the Count filter has
        // already kept only one-item lists. Sorting uses the enum name rather than its numeric
        // value. The result therefore starts Active, Angle, Battery, Bluetooth, ChargeLow,
        // ChargeOff, ChargeOn, with ChargeLow ahead of ChargeOff because "L" sorts before "O".
        return Index.Where(x => x.Value.Metrics.Count == 1).Select(x => x.Value.Metrics.FirstOrDefault()).OrderBy(x => x.ToString()).ToArray();
    }
    
    /// <summary>
    /// Gives the same kind of sorted list as GetAllMetrics, restricted to single-metric entries
    /// flagged HasState.
    /// </summary>
    public static Metrics[] GetAllMetricsHasState()
    {
        // Both filters must pass, so the order of the two Where calls does not change the result.
        // For example, InventoryAccelerometer (Impact) and InventoryLocation (Location) have
        // HasState false and are left out, while InventoryActive contributes Active. Every group
        // fails both filters.
        return Index.Where(x => x.Value.HasState).Where(x => x.Value.Metrics.Count == 1).Select(x => x.Value.Metrics.FirstOrDefault()).OrderBy(x => x.ToString()).ToArray();
    }
    
    /// <summary>
    /// Gives the same kind of sorted list as GetAllMetrics, restricted to single-metric entries
    /// flagged HasRaw.
    /// </summary>
    public static Metrics[] GetAllMetricsHasRaw()
    {
        // Works like the state variant but tests HasRaw. The two results therefore differ in both
        // directions. Impact and Location appear here but not in the state list. Active,
        // Condition, On, Point, ChargeOn, ChargeOff, ChargeLow, WentOnline, WentOffline, PutOn and
        // TakeOff appear there but not here.
        return Index.Where(x => x.Value.HasRaw).Where(x => x.Value.Metrics.Count == 1).Select(x => x.Value.Metrics.FirstOrDefault()).OrderBy(x => x.ToString()).ToArray();
    }
    
    /// <summary>
    /// A mutable settings holder, and Index holds each instance by reference. Setting a property on
    /// a value taken from Index therefore changes what later getter calls return, for every caller.
    /// </summary>
    public class MetricsProperties
    {
        /// <summary>
        /// The item count decides how the getters treat the entry: exactly one makes it visible,
        /// and zero or more than one hides it. Adding a second metric to a single-metric list would
        /// drop that metric from all three getter results.
        /// </summary>
        public List<SDK.Enums.Metrics> Metrics    { get; set; }
        /// <summary>
        /// Nothing in this class reads this value; the getters look only at HasState, HasRaw and
        /// Metrics. It is an empty string for the groups and for InventoryAccelerometer. Several
        /// unrelated single metrics share "MetricsState", so the value alone does not identify an
        /// entry.
        /// </summary>
        public string           StateField { get; set; }
        /// <summary>
        /// When true on a single-metric entry, GetAllMetricsHasState includes that metric. The flag
        /// is false for every group and empty entry.
        /// </summary>
        public bool             HasState   { get; set; }
        /// <summary>
        /// When true on a single-metric entry, GetAllMetricsHasRaw includes that metric. This is
        /// independent of HasState, so an entry may set either flag, both, or neither.
        /// </summary>
        public bool             HasRaw     { get; set; }
    }
}
