/*
 * Plain property bag with no behaviour, grouping an instrument's directory, identity fields,
 * UhhBatchHeaderRecord entries and recording statuses.
 */
namespace ReviewerServices.FtpServices
{
    using System.Collections.Generic;
    using Evritor.Data.Uhh;
    using Evritor.Data.Uhh.FileRecord;

    public class FtpInstrument
    {
        public string Directory { get; set; }
        public int InstId { get; set; }

        public string Model { get; set; }
        public string InstrumentName { get; set; }
        public string MacAddr { get; set; }

        public List<UhhBatchHeaderRecord> UhhBatchHeaderRecords { get; set; }

        /// <summary>
        /// Both collection properties stay null until assigned; the HashSet keeps each
        /// RecordingStatus at most once.
        /// </summary>
        public HashSet<RecordingStatus> RecStatus { get; set; }
    }
}
