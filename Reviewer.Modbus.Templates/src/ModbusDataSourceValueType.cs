/*
 * Lists the numeric codes that say how a field's raw Modbus data is read, from integer and float
 * widths to date, string, register-access and device-specific list formats, then adds alias names
 * that reuse those codes.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Reviewer.Modbus.Templates
{
    public enum ModbusDataSourceValueType
    {
        /// <summary>
        /// Codes rise in steps of ten, so each named kind has its own value and gaps remain between
        /// neighbours.
        /// </summary>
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
        /// <summary>
        /// String16Bit takes 121, the one code off the step of ten, which places it right after
        /// String.
        /// </summary>
        String16Bit = 121,
        Boolean = 130,
        ReadInputRegisters = 140,
        ReadHoldingRegisters = 150,
        HoldingRegistersAs32BitInteger = 160,
        HoldingRegistry_UInt16Swap = 170,
        ReadDiscreteInputs = 180,
        SIngleFloat = 190,
        Time = 200,
        PTBTime = 210,
        IRIGTime = 220,
        NTPTime = 230,
        ANALOGUECURRENTLOOPLIST = 240,
        ANALOGUECURRENTLOOPLISTDBASE = 250,
        ANALOGUECURRENTLOOPLISTSEXT = 260,
        ANALOGUECURRENTLOOPLISTSINTERVAL = 270,
        ANALOGUECURRENTLOOPLISTPERCENT = 280,
        DIGITALENTITYDIGITALINPUTS = 290,
        ENTITYDIGITALINPUTSNOTTIMED = 300,

        /// <summary>
        /// Other names the Modbus client, the device templates and the OPC UA configuration use
        /// for the types above; each carries the value of the type it names.
        /// </summary>
        Int16 = IntUnsigned16,
        /// <summary>
        /// Because each alias shares a value, parsing either name gives the same value, while
        /// formatting that value may produce either name.
        /// </summary>
        SignedInt16 = IntSigned16,
        Int32 = IntUnsigned32,
        SignedInt32 = IntSigned32,
        Long = IntSigned32,
        ULong = IntUnsigned32,
        Float = Float16,
        Real4 = Float32,
        Real8 = Float64,
        DateTimeInt64 = DateTime_TickFrom19700101,
        DateTimeDDMMYY = Date_StringDDMMYY_WithSlash,
        DateTimeMMDDYY = Date_StringMMDDYY_WithSlash,
        DateTimeYYMMDD = Date_StringYYMMDD_WithSlash,
        StringHex = String16Bit,
        InputRegister = ReadInputRegisters,
        HoldingRegister = ReadHoldingRegisters,
    }
}
