/*
 * Instrument identity: its name, MAC address and type string.
 */
namespace Evritor.Reviewer.Domain
{
    public class Instrument
    {
        public string InstrumentName { get; set; } = null!;
        public string MacAddress { get; set; } = null!;
        public string InstrumentType { get; set; } = null!;
    }
}
