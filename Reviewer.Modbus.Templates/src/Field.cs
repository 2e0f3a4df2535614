using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Reviewer.Modbus.Templates
{
    /// <summary>
    /// One data point of a device template. The real register address is Address plus Offset, for
    /// example Address 100 with Offset 5 reads register 105. Instances sets how many variables are
    /// created from this one field. BitPosition counts the leading bits skipped within the value,
    /// and Type decides how Length is read.
    /// </summary>
    public class Field
    {
        /// <summary>
        /// Variable of data source type that is transmitted between DDS elements (OPC servers, communication drivers, data complex)
        /// and UI application.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Modbus input/holding register or coil address where the data source reads the data from or writes the data to.
        /// </summary>
        public int Address { get; set; }

        /// <summary>
        /// Number of instances of variable of data source type that will be created for the same field.
        /// </summary>
        public int Instances { get; set; }

        /// <summary>
        /// Number added to Address to form real Modbus register address.
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Low-level interpretation of the data type.
        /// </summary>
        public ModbusDataSourceValueType Type { get; set; }

        /// <summary>
        /// Length of the value.
        /// </summary>
        public int Length { get; set; }

        /// <summary>
        /// Skip leading bits up to the BitPosition value
        /// </summary>
        public int BitPosition { get; set; }
    }
}
