using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Reviewer.Modbus.Templates
{
    /// <summary>
    /// Represents a Modbus device definition within DDS (Dynamic Data System).
    /// In clusters, each instance of this device has quite similar model,
    /// while addressing and timing can be changed by user.
    /// </summary>
    public class ModbusDevice
    {
        /// <summary>
        /// The service name that connects and communicates with this device by reading and writing Modbus registers.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Response timeout between the computer and Modbus device. 
        /// In this period the device is expected to respond to Modbus query.
        /// </summary>
        public int Timeout { get; set; }
        
        /// <summary>
        /// The number of retries if Modbus device doesn't respond to the query in the given timeout period.
        /// </summary>
        public int Retries { get; set; }

        /// <summary>
        /// The size of query block in Modbus registers. Higher numbers reduce the query frequency, and can be beneficial for the 
        /// performance of the computer communicating with the Modbus device. 
        /// Lower numbers can be beneficial for Modbus device performance.
        /// </summary>
        public int BlockSize { get; set; }
        
        /// <summary>
        /// Definition of fields that are read and written from and to Modbus device.
        /// </summary>
        public List<Field> Fields { get; set; }
    }
}
