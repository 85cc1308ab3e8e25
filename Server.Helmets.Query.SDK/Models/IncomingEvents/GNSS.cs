// GNSS messages: location data points and satellite info (the SDK's incoming device messages, written here with what src/ uses).
using Server.Helmets.Query.SDK.Enums;

namespace Server.Helmets.Query.SDK.Models.IncomingEvents;

public class GNSS
{
    public static class Types
    {
        public class DataPoint
        {
            public ulong EventTime { get; set; }
            public int Lon { get; set; }
            public int Lat { get; set; }
            public uint Speed { get; set; }
            public uint Course { get; set; }
        }

        public class SatInfo
        {
            public ulong EventTime { get; set; }
            public GnssFixMode FixMode { get; set; }
            public uint SatsInView { get; set; }
            public uint SatsUsed { get; set; }
            public uint SatNum { get; set; }
            public int SatSignal { get; set; }
            public uint SatAzimuth { get; set; }
            public uint SatElevation { get; set; }
        }
    }
}
