/*
 * Describes one file collected from an instrument by directory and name, current size and
 * modification date. It includes the nullable time and size of its last upload and the instrument
 * MAC, group name, FTP server group and server it is tied to.
 */
using System;

namespace ReviewerServices.Data.Models.ViewModels
{
    public class InstrumentFileModel
    {
        public string DirectoryName { get; set; }
        public string Name { get; set; }
        public DateTime? LastUpload { get; set; }
        public long? LastSize { get; set; }
        public long CurrentSize { get; set; }
        public DateTime DateModified { get; set; }
        public string InstrumentMacAddr { get; set; }
        public string GroupName { get; set; }
        public int FtpServerGroupId { get; set; }
        public int ServerId { get; set; }
    }
}
