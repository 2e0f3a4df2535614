/*
 * Pairs a numeric Id with a Name; both are set by the constructor and remain writable afterwards.
 */
namespace Evritor.Reviewer.OpcUa.Models
{
    public class Scope
    {
        public Scope(uint i, string name)
        {
            Id = i;
            Name = name;
        }

        public uint Id { get; set; }
        public string Name { get; set; }
    }
}
