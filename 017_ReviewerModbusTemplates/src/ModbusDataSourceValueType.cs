using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Reviewer.Modbus.Templates
{
    /// <summary>
    /// Members carry explicit, spaced numeric values, so a serialized number keeps its meaning when
    /// members are added or reordered; keep existing values unchanged.
    /// </summary>
    public enum ModbusDataSourceValueType
    {
        IntSigned16 = 10,
        IntSigned32 = 20,
        IntUnsigned16 = 30,
        IntUnsigned32 = 40,
        Float16 = 50,
        Float32 = 60,
        Float64 = 70,
        DateTime_TickFrom19700101 = 80,
        Date_StringDDMMYY_WithSlash = 90,
        Date_StringMMDDYY_WithSlash = 100,
        Date_StringYYMMDD_WithSlash = 110,
        String = 120,
        String16Bit = 121,
        Boolean = 130,
    }
}
