/*
 * Holds an instrument's identity, its FTP server group link, disabled/deleted flags, a pull
 * counter, a directory and its UhhFile records; the DefaultValue attributes state false and 0,
 * which match C#'s own defaults.
 */
using System.ComponentModel;

namespace ReviewerServices.Data.Models
{
    public class Instrument
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string MacAddr { get; set; }
        public int InstrumentId { get; set; }
        public int FtpServerGroupId { get; set; }
        public FtpServerGroup FtpServerGroup { get; set; }
        [DefaultValue(false)] public bool Disabled { get; set; }
        [DefaultValue(0)] public int PullCount { get; set; }
        [DefaultValue(false)] public bool Deleted { get; set; }
        public string Directory { get; set; }
        public List<UhhFile> UhhFiles { get; set; }
        public string RecStatus { get; set; }
    }
}
