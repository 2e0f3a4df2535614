/*
 * Describes a Modbus device named "2500". Device returns its link settings, and Fields returns six
 * named input-register entries, each with Instances 8 and Offset 0x400. Both getters build new
 * objects on every read, so a caller can change what it receives without affecting later reads.
 */
using Reviewer.Modbus.Templates;
using System.Collections.Generic;

namespace Evritor.ModbusDevices
{
    public class Device2500 : IModbusDevice
    {
        public ModbusDevice Device
        {
            get
            {
                // Timeout 250, Retries 3 and BlockSize 124 match the 6XXX, EPACK, EPCXXX and
                // Nanodac classes, so only Name sets this one apart from them. The 35XX, F4T and
                // Mini8 classes use Timeout 1000.
                return new ModbusDevice()
                {
                    Name = "2500",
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
                // The first two entries have the same type, address, instance count and offset and
                // differ only in name, so both point at address 32774. The other four addresses
                // step by two from 32770: process value at 32770, target setpoint at 32772,
                // working output power at 32776 and working setpoint at 32778.
                return new List<Field>
                    {
                        new Field
                            {
                                // Offset 0x400 is 1024 in decimal, and every entry in this list
                                // repeats the same Instances and Offset.
                                Name = "MANUAL_OUT_POWER_2500",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 32774,
                                Instances = 8,
                                Offset = 0x400
                            },
                        new Field
                            {
                                Name = "MANUAL_OUT_SET_POWER_2500",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 32774,
                                Instances = 8,
                                Offset = 0x400
                            },
                        new Field
                            {
                                Name = "WORKING_OUTPUT_POWER_2500",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 32776,
                                Instances = 8,
                                Offset = 0x400
                            },
                        new Field
                            {
                                Name = "TARGET_SETPOINT_2500",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 32772,
                                Instances = 8,
                                Offset = 0x400
                            },
                        new Field
                            {
                                Name = "WORKING_SETPOINT_2500",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 32778,
                                Instances = 8,
                                Offset = 0x400
                            },
                        new Field
                            {
                                Name = "PROCESS_VALUE_2500",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 32770,
                                Instances = 8,
                                Offset = 0x400
                            }
                       
                    };
            }
        }
    }
}
