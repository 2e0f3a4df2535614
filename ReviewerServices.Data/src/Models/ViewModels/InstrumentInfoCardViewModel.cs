/*
 * Summarizes one instrument for a card by Id, type, name, MAC and Uid. It lists the files queued
 * for forced collection, its server and groups, and recording statuses held in a HashSet so each
 * status appears once.
 */
using Evritor.Data.Uhh.FileRecord;
using Evritor.Reviewer.Domain;
using System.Collections.Generic;

namespace ReviewerServices.Data.Models.ViewModels
{
    public class InstrumentInfoCardViewModel
    {
        public int Id { get; set; }
        public int InstrumentId { get; set; }
        public string DirectoryName { get; set; }
        public string InstrumentType { get; set; }
        public string InstrumentName { get; set; }
        public string MacAddr { get; set; }
        public string Uid { get; set; }
        public List<InstrumentFileModel> ForceFileCollect { get; set; }
        public int ServerId { get; set; }
        public List<Group> Groups { get; set; }
        public HashSet<RecordingStatus> RecStatus { get; set; }
    }
}
