/*
 * Carries only a virtual, overridable list of ModbusDataSourceValue items.
 */
using System.Collections.Generic;

namespace ReviewerServices.Data.Models
{
    public class GenericInstrument
    {
        public virtual List<ModbusDataSourceValue> DataSourceValues { get; set; }
    }
}
