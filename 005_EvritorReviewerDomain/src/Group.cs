using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    /// <summary>
    /// A recording group with its channels; custom groups are built from OriginalGroups and
    /// OriginalInstruments.
    /// </summary>
    public class Group : GroupDescription
    {
        public List<ChannelDescription> Channels { get; set; } = null!;
        public List<string> MessageTypes { get; set; } = null!;
        public bool Deleted { get; set; }
        public bool IsCustomGroup { get; set; }
        public string SiteId { get; set; } = null!;
        public List<string> OriginalGroups { get; set; } = null!;
        public List<CustomInstrumentRecord> OriginalInstruments { get; set; } = null!;
        public bool HasScheduledReports { get; set; }
        public bool MissedScheduledReports { get; set; }
        /// <summary>
        /// Sample interval estimated from the raw data.
        /// </summary>
        public int EstimatedRawDataSampleInterval { get; set; }
        public BatchScope BatchScope { get; set; }
        /// <summary>
        /// Modbus fields apply only to groups fed over Modbus.
        /// </summary>
        public bool ModbusOnly { get; set; }
        public int ModbusInstrumentId { get; set; }
        public int ModbusRecordingTimespan { get; set; }
        public int ModbusSampleRate { get; set; }
        public bool ModbusIsOnline { get; set; }
    }
}
