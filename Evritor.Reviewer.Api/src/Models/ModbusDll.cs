/*
 * Describes one Modbus DLL: its id, name, unique id and timestamp, and whether it is valid and
 * whether it is signed.
 */
using System.ComponentModel.DataAnnotations;
using Evritor.Reviewer.Api.Models.Validation;

namespace Evritor.Reviewer.Api.Models
{
    public class ModbusDll
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsValid { get; set; }
        public bool IsSigned { get; set; }
        public long DllTimestamp { get; set; }
        public string Uid { get; set; }
    }
}
