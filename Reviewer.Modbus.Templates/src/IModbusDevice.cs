/*
 * Exposes a device definition together with its list of field definitions.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Reviewer.Modbus.Templates
{
    public interface IModbusDevice
    {
        ModbusDevice Device { get; }
        List<Field> Fields { get; }
    }
}
