/*
 * Records a device DLL with validity and signing flags; DLLDateTime reads DllTimestamp as DateTime
 * ticks.
 */
namespace ReviewerServices.Data.Models
{
    public class ModbusDeviceDll
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public long DllTimestamp { get; set; }
        public bool IsValid { get; set; }
        public bool IsSigned { get; set; }
        public DateTime DLLDateTime { get => new DateTime(DllTimestamp); }
    }
}
