/*
 * Describes a Modbus device named "EPACK" as six single input-register entries. None of them sets
 * Instances or Offset, so each keeps whatever default Field gives those properties. Device and
 * Fields both return new objects on each access.
 */
using Reviewer.Modbus.Templates;
using System.Collections.Generic;

namespace Evritor.ModbusDevices
{
    public class DeviceEPACK : IModbusDevice
    {
        public ModbusDevice Device
        {
            get
            {
                return new ModbusDevice()
                {
                    Name = "EPACK",
                    Timeout = 250,
                    Retries = 3,
                    BlockSize = 124
                };
            }
        }

        public List<Field> Fields
        {
            get
            {
                // SET_POINT_VALUE and SET_POINT_SET both use address 35772 with identical settings
                // and differ only in name.
                return new List<Field>
                       {
                            new Field
                                {
                                    // These names have no device suffix, so PROCESS_VALUE also
                                    // appears in the Mini8 and Nanodac lists, at other addresses.
                                    // The electrical readings sit six apart: current at 33282,
                                    // voltage at 33288 and power at 33294.
                                    Name = "PROCESS_VALUE",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 34896
                                },
                            new Field
                                {
                                    Name = "SET_POINT_VALUE",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 35772
                                },
                             new Field
                                {
                                    Name = "SET_POINT_SET",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 35772
                                },
                            new Field
                                {
                                    Name = "VOLTAGE",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 33288
                                },
                            new Field
                                {
                                    Name = "CURRENT",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 33282
                                },
                            new Field
                                {
                                    Name = "POWER",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 33294
                                }
                       };
            }
        }
    }
}
