/*
 * Tracks one file belonging to an instrument, by directory and name. It records upload failures,
 * flags that force an FTP pull or a push, the time and size of the last pull and push, whether it
 * was deleted in the server, and its detail rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ReviewerServices.Data.Models
{
    public class UhhFile
    {
        public int Id { get; set; }
        public int InstrumentId { get; set; }
        public Instrument Instrument { get; set; }
        public bool RedundantInstrument { get; set; }
        public string Directory { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// DefaultValue attributes here are metadata only; the properties start at C#'s own
        /// defaults of 0 and false, which happen to match.
        /// </summary>
        [DefaultValue(0)]
        public int ConsecutiveUploadFailureCount { get; set; }
        [DefaultValue(false)]
        public bool ForceFtpPull { get; set; }
        [DefaultValue(false)]
        public bool ForcePush { get; set; }
        public DateTime LastFtpPull { get; set; }
        public int LastFtpPullSize { get; set; }
        public DateTime LastPush { get; set; }
        public int LastPushSize { get; set; }
        [DefaultValue(false)]
        public bool DeletedInServer { get; set; }
        public List<UhhFileDetail> UhhFileDetails { get; set; }   
    }
}
