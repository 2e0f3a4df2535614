/*
 * Holds one recording group as a plain data object. Group adds to GroupDescription its channels,
 * message types, deletion and custom-group flags, scheduled-report state, Modbus settings and the
 * card fields the group filter fills in. It has no methods or checks, so any rule about which
 * fields belong together is up to the code that sets them. Each string and list property is marked
 * null!, so it starts out null at runtime despite its non-nullable type.
 */
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Domain.Channels;
using Evritor.Reviewer.Domain.Enumerations;
using System;
using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    /// <summary>
    /// A recording group with its channels; custom groups are built from OriginalGroups and
    /// OriginalInstruments.
    /// </summary>
    public class Group : GroupDescription
    {
        /// <summary>
        /// A new Group holds null here, not an empty list, so callers must assign Channels before
        /// adding channels to it.
        /// </summary>
        public List<ChannelDescription> Channels { get; set; } = null!;
        public List<string> MessageTypes { get; set; } = null!;
        public bool Deleted { get; set; }
        public bool IsCustomGroup { get; set; }
        public string SiteId { get; set; } = null!;
        /// <summary>
        /// OriginalGroups and OriginalInstruments also start null, so a custom group needs both
        /// lists assigned before its sources can be read.
        /// </summary>
        public List<string> OriginalGroups { get; set; } = null!;
        public List<CustomInstrumentRecord> OriginalInstruments { get; set; } = null!;
        public bool HasScheduledReports { get; set; }
        /// <summary>
        /// Nothing here ties MissedScheduledReports to HasScheduledReports, so either can be set
        /// without the other.
        /// </summary>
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
        /// <summary>
        /// These values are plain ints that default to 0 and are stored whether or not ModbusOnly
        /// is true, since the class never clears them.
        /// </summary>
        public int ModbusInstrumentId { get; set; }
        public int ModbusRecordingTimespan { get; set; }
        public int ModbusSampleRate { get; set; }
        public bool ModbusIsOnline { get; set; }

        /// <summary>
        /// Card fields the group filter (GetGroupsWithFilters) passes on from the group record.
        /// </summary>
        public string OriginalName { get; set; } = null!;
        public string OriginalUsername { get; set; } = null!;
        public string Username { get; set; } = null!;
        public string Title { get; set; } = null!;
        public string UploadedBy { get; set; } = null!;
        public string Description { get; set; } = null!;
        public bool EcgExists { get; set; }
        public string EcgThumbnail { get; set; } = null!;
        public bool EndTimeDefined { get; set; }
        public string EquationDescription { get; set; } = null!;
        public int EventsConfigId { get; set; }
        public bool EventsExist { get; set; }
        public string ExternalIdentifier { get; set; } = null!;
        public string ExternalReference { get; set; } = null!;
        public bool GroupHasAlarms { get; set; }
        public bool IsRealtime { get; set; }
        /// <summary>
        /// LiveEndTime may be null, and EndTimeDefined is a separate flag that the class does not
        /// keep in step with it.
        /// </summary>
        public DateTime? LiveEndTime { get; set; }
        public string Notes { get; set; } = null!;
        public bool OpCompleteEvents { get; set; }
        public bool OpCompleteRecipes { get; set; }
        public bool OpCompleteCustomEvents { get; set; }
        public bool OpCompleteTotalizers { get; set; }
        public bool OpCompleteAlarms { get; set; }
        public List<NeTable> NeTables { get; set; } = null!;
        public string GroupSoftwareVersion { get; set; } = null!;
        public bool RawExists { get; set; }
        public string Thumbnail { get; set; } = null!;
        public CardTimeMode TimeMode { get; set; }
        public int NumberOfPages { get; set; }
        public string ReviewerGroupType { get; set; } = null!;
        public string ChannelViewData { get; set; } = null!;
    }
}
