/*
 * Recalculation item holding, for one Period, the distinct serials and the earliest and latest
 * event time, alongside arrays of serials, event times and received times.
 */
using System;
using Server.Helmets.Query.SDK;
using Server.Helmets.Query.SDK.Abstract;

namespace Server.Helmets.Query.Repository.Models
{
    public class NotInTimeResponse : IRecalculationItem
    {
        public DateTimeOffset Period { get; set; }
        /// <summary>
        /// null! only silences nullable warnings, so a freshly constructed instance still has null
        /// arrays until they are assigned.
        /// </summary>
        public long[] UniqSerials { get; set; } = null!;
        public DateTimeOffset MinEventTime { get; set; }
        public DateTimeOffset MaxEventTime { get; set; }
        public long[] Serials { get; set; } = null!;
        public DateTime[] EventTimes { get; set; } = null!;
        public DateTime[] ReceivedTimes { get; set; } = null!;
    }
}
