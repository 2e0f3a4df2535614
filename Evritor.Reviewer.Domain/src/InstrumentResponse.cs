using System.Collections.Generic;

namespace Evritor.Reviewer.Domain
{
    /// <summary>
    /// Top-level response listing instruments; the list starts out empty, never null.
    /// </summary>
    public class InstrumentGroupResponse
    {
        public InstrumentGroupResponse()
        {
            this.Instruments = new List<InstrumentResponse>();
        }

        public List<InstrumentResponse> Instruments { get; set; } = null!;
    }

    /// <summary>
    /// An instrument with its groups; both lists start out empty so callers can add to them at
    /// once.
    /// </summary>
    public class InstrumentResponse
    {
        public InstrumentResponse()
        {
            this.Groups = new List<GroupResponse>();
            this.GroupsWithChannels = new List<Group>();
        }

        public string MacAddr { get; set; } = null!;
        public string Name { get; set; } = null!;

        public List<GroupResponse> Groups { get; set; } = null!;

        public List<Group> GroupsWithChannels { get; set; } = null!;

        public bool Selected { get; set; }

        /// <summary>
        /// Set when another instrument in the same response has the same identity.
        /// </summary>
        public bool IsDuplicated { get; set; } = false;

        /// <summary>
        /// The instrument (or, without one, the uploader) that recorded the groups, the user
        /// they belong to, and each group name with its recorded-by value, as the group filter
        /// lists and reads them.
        /// </summary>
        public string RecordedBy { get; set; } = null!;

        public string UserName { get; set; } = null!;

        public Dictionary<string, string> GroupNameInstrument { get; set; } = null!;
    }

    public class GroupResponse
    {
        public string GroupName { get; set; } = null!;

        public bool Selected { get; set; }
    }
}
