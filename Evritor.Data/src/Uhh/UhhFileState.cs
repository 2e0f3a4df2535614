/*
 * Holds the values that one Uhh file read carries from record to record: the start record and its
 * ticks, timing parameters, the sample chain, and per-channel lists filled as channel headers
 * arrive. The importer creates a new instance for every read, so nothing carries over between
 * files.
 */
using Evritor.Data.Uhh.FileRecord;
using System;
using System.Collections.Generic;

namespace Evritor.Data.Uhh
{
    public class UhhFileState
    {
        public DateTimeOffset LastTime { get; set; }

        public UhhStartRecord StartRecord { get; set; } = new UhhStartRecord();
        public InstrumentModel InstrType { get; set; } = InstrumentModel.Nanodac;
        /// <summary>
        /// Stays -1 until a history record supplies the real value; BaseYear behaves the same way.
        /// </summary>
        public int TicksPerSecond { get; set; } = -1;
        public ulong StartTicks { get; set; } = 0;
        public int BaseYear { get; set; } = -1;
        public ulong PrevTicks { get; set; } = 0;
        public ulong Interval { get; set; } = 0;
        /// <summary>
        /// Null until a reference data record or a sample record sets it.
        /// </summary>
        public List<ChannelData> PreviousSampleData { get; set; }
        /// <summary>
        /// Index-aligned with AlarmList and OffsetList, with one entry per channel header.
        /// </summary>
        public List<PvRepresentation> PvrepList { get; set; } = new List<PvRepresentation>();
        public List<int> AlarmList { get; set; } = new List<int>();
        public Dictionary<string, Dictionary<string, List<UhhAlarmType>>> ChannelAlarmTypes { get; set; }
            = new Dictionary<string, Dictionary<string, List<UhhAlarmType>>>();
        public List<double> OffsetList { get; set; } = new List<double>();
        public List<int> SegmentChannelTypes { get; set; } = new List<int>();

    }
}
