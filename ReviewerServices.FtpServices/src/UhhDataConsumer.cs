/*
 * Collects the instrument identity, recording status and batch headers of a UHH file as its reader
 * calls one handler per record type. HistoryRecord fills the instrument fields and GroupNo,
 * SegmentRecord adds the instrument name, and StartRecord keeps the recording status set.
 * BatchHeaderRecord stamps each batch header with the GroupNo held at that moment and stores it,
 * so headers that arrive before any history record get group 0. Every other handler ignores its
 * record.
 */
using System.Collections.Generic;

using Evritor.Data;
using Evritor.Data.Uhh;
using Evritor.Data.Uhh.FileRecord;



namespace ReviewerServices.FtpServices
{
    public class UhhDataConsumer : IUhhDataConsumer
    {
        public UhhDataConsumer()
        {
            // Created here so BatchHeaderRecord can add without a null check; assigning null
            // through the public setter would make that Add throw.
            UhhBatchHeaderRecords = new List<UhhBatchHeaderRecord>();
        }

        public string FileId { get; set; }

        public string FileName { get; set; }

        public string InstrumentModel { get; set; }

        public string InstrumentName { get; private set; }

        public int InstrumentId { get; private set; }

        public string MacAddr { get; set; }

        public string InstrumentAddress { get; set; }

        public InstrumentModel InstrType { get; set; }

        public int GroupNo { get; set; }

        public string UhhVersion { get; set; }

        public List<UhhBatchHeaderRecord> UhhBatchHeaderRecords { get; set; }

        public Response Response { get; set; }

        public HashSet<RecordingStatus> RecStatus { get; set; }

        public void BatchHeaderRecord(UhhBatchHeaderRecord data)
        {
            // Set group number 
            data.GroupNo = GroupNo;

            UhhBatchHeaderRecords.Add(data);
        }

        public void BatchPhaseRecord(UhhBatchPhaseRecord data)
        {

        }

        public void BatchStartRecord(UhhBatchStartRecord data)
        {

        }

        public void BatchStopRecord(UhhBatchStopRecord data)
        {

        }

        public void ChannelHeader(ChannelHeader data, ChannelHeaderType channelHeaderType)
        {

        }

        public void CloseFile(System.DateTimeOffset closeTime)
        {

        }

        public void EndRecord(UhhEndRecord data)
        {

        }

        public void FullAlarmRecord(UhhFullAlarmRecord data)
        {

        }

        public void HistoryRecord(UhhHistoryRecord data)
        {
            if (data == null) throw new System.ArgumentNullException("Missing argument");

            InstrumentModel = data.InstrumentModel.ToString();
            // Parses InstrumentAddress as hex, or, when it is null, the last six MacAddr
            // characters (the whole string if shorter): MacAddr "00A0B1C2D3E4" gives "C2D3E4",
            // which is 12768228. Non-hex characters make int.Parse throw FormatException.
            InstrumentId = int.Parse(data.InstrumentAddress ?? data.MacAddr.Substring(System.Math.Max(0, data.MacAddr.Length - 6)), System.Globalization.NumberStyles.HexNumber);
            MacAddr = data.MacAddr;
            GroupNo = data.GroupNo;
            InstrType = data.InstrumentModel;
            InstrumentAddress = data.InstrumentAddress;
            UhhVersion = data.UhhVersion;
        }

        public void IntervalDecreaseRecord(UhhIntervalDecreaseRecord data)
        {

        }

        public void IntervalIncreaseRecord(UhhIntervalIncreaseRecord data)
        {

        }

        public void LostDataRecord(UhhLostDataRecord data)
        {

        }

        public void MessageRecord(UhhMessageRecord data)
        {

        }

        public void ReferenceDataRecord(UhhReferenceDataRecord data)
        {

        }

        public void SampleDataRecord(UhhSampleDataRecord data)
        {

        }

        public bool SegmentRecord(UhhSegmentRecord data)
        {
            if (data == null) throw new System.ArgumentNullException("Missing argument");

            this.InstrumentName = data.InstrumentName;

            // Returns true for every non-null record.
            return true;
        }

        public void SingleAlarmRecord(UhhSingleAlarmRecord data)
        {

        }

        public void StartRecord(UhhStartRecord data)
        {
            // Keeps the record's own set and replaces any earlier one; a null record throws
            // NullReferenceException here.
            this.RecStatus = data.RecStatus;
        }
    }
}
