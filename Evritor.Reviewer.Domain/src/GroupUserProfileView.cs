/*
 * One group row in a user profile view: group id and name, instrument name, and a selection flag.
 */
namespace Evritor.Reviewer.Domain
{
    public class GroupUserProfileView
    {
        public string GroupId { get; set; } = null!;
        public string InstrumentName { get; set; } = null!;
        public string GroupName { get; set; } = null!;
        public bool Selected { get; set; }
    }
}
