/*
 * Groups an instrument's identity (name, id, model, MAC address) with its UHH batch header records
 * and a set of recording statuses, all settable after construction.
 */
using System.Collections.Generic;
using Evritor.Data.Uhh.FileRecord;

namespace ReviewerServices.FtpServices
{
    public class InstrumentInfo
    {
        public InstrumentInfo(string name, int instrumentId, string model, string macAddr,
                                                List<UhhBatchHeaderRecord> uhhBatchHeaderRecords, HashSet<RecordingStatus> recStatus)
        {
            Name = name;
            InstrumentId = instrumentId;
            Model = model;
            MacAddr = macAddr;
            // The list and set are stored by reference, not copied, so later changes by the caller
            // show through here.
            UhhBatchHeaderRecords = uhhBatchHeaderRecords;
            RecStatus = recStatus;
        }

        public string Name { get; set; }
        public int InstrumentId { get; set; }
        public string Model { get; set; }
        public string MacAddr { get; set; }
        public List<UhhBatchHeaderRecord> UhhBatchHeaderRecords { get; set;}
        public HashSet<RecordingStatus> RecStatus { get; set;}
    }
}
