/*
 * Holds the parts of a data file name as strings, filled by UhhFilename.Parse from named regular
 * expression groups.
 */
namespace ReviewerServices.FtpServices
{
    /// <summary>
    /// Each property holds the text of the like-named group. A group that did not take part in the
    /// match gives an empty string, not null, except InstId, which Parse may set to "ffffff".
    /// </summary>
    public class UhhFileNameComponents
    {
        public string Group { get; set; }
        public string Batch { get; set; }
        public string Review { get; set; }
        public string Year { get; set; }
        public string Month { get; set; }
        public string Day { get; set; }
        public string InstId { get; set; }
        public string Lr { get; set; }
        public string Ps { get; set; }
        public string UhhSeq { get; set; }
        public string GroupNo { get; set; }
        public string SeqNo { get; set; }
    }
}
