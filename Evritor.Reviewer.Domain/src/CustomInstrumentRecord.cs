/*
 * Plain record pairing a group's id and name with an instrument name and MAC address.
 */
namespace Evritor.Reviewer.Domain
{
    public class CustomInstrumentRecord
    {
        public string GroupId { get; set; } = null!;
        public string GroupName { get; set; } = null!;
        public string InstrumentName { get; set; } = null!;
        public string MacAddr { get; set; } = null!;
    }
}
