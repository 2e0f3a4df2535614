/*
 * Models a Modbus group holding numbered channels, batch settings and numbered batch field
 * descriptions, each ModbusBatchField being a number with its text. The constructor starts both
 * lists empty so a new group can take entries at once.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace ReviewerServices.Data.Models
{
    public class ModbusGroupInfo
    {
        public ModbusGroupInfo()
        {
            ModbusChannels = new List<ModbusChannel>();
            ModbusBatchFields = new List<ModbusBatchField>();
        }
        public int Id { get; set; }
        public int GroupNo { get; set; }
        public string GroupName { get; set; }

        public virtual List<ModbusChannel> ModbusChannels { get; set; }
        public bool BatchActive { get; set; }
        public int BatchMode { get; set; }
        public int BatchField1Type { get; set; }
        public List<ModbusBatchField> ModbusBatchFields { get; set; }
    }
    public class ModbusBatchField
    {
        public int Id { get; set; }
        public int FieldNo { get; set; }
        public string Description { get; set; }
    }
}
