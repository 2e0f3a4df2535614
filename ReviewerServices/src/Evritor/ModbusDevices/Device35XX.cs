/*
 * Describes a Modbus device named "35XX" with eight field entries, each with Instances 2: six
 * input registers and two holding registers. Device and Fields return new objects on every access.
 */
using Reviewer.Modbus.Templates;
using System.Collections.Generic;

namespace Evritor.ModbusDevices
{
    public class Device35XX : IModbusDevice
    {
        public ModbusDevice Device
        {
            get
            {
                // Timeout is 1000 here, against 250 for the 2500, 6XXX, EPACK and EPCXXX classes,
                // while Retries and BlockSize match them.
                return new ModbusDevice()
                {
                    Name = "35XX",
                    Timeout = 1000,
                    Retries = 3,
                    BlockSize = 124
                };
            }
        }

        public List<Field> Fields
        {
            get
            {
                // MANUAL_OUT_VALUE_35XX and MANUAL_OUT_SET_35XX have identical settings at address
                // 22905 and differ only in name. The input registers near 22730 sit two or three
                // apart: process value at 22727, target setpoint at 22730, working setpoint at
                // 22732 and active output at 22734.
                return new List<Field>
                        {
                            new Field
                                {
                                    // Offset 0xF4 is 244 in decimal, and every entry uses it
                                    // except AUTO_MAN_WRITE_35XX, a holding register at 273 with
                                    // 0x400 (1024). ALARM_OUT_35XX uses holding register 10249,
                                    // the same address as ALARM_OUT in the Mini8 class, but with 2
                                    // instances instead of 32 and Offset 0xF4 instead of 16.
                                    Name = "MANUAL_OUT_VALUE_35XX",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 22905,
                                    Instances = 2,
                                    Offset = 0xF4
                                },
                            new Field
                                {
                                    Name = "MANUAL_OUT_SET_35XX",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 22905,
                                    Instances = 2,
                                    Offset = 0xF4
                                },
                            new Field
                                {
                                    Name = "ACTIVE_OUT_VALUE_35XX",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 22734,
                                    Instances = 2,
                                    Offset = 0xF4
                                },
                            new Field
                                {
                                    Name = "TARGET_SETPOINT_35XX",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 22730,
                                    Instances = 2,
                                    Offset = 0xF4
                                },
                            new Field
                                {
                                    Name = "WORKING_SETPOINT_35XX",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 22732,
                                    Instances = 2,
                                    Offset = 0xF4
                                },
                            new Field
                                {
                                    Name = "AUTO_MAN_WRITE_35XX",
                                    Type = ModbusDataSourceValueType.HoldingRegister,
                                    Address = 273,
                                    Instances = 2,
                                    Offset = 0x400
                                },
                            new Field
                                {
                                    Name = "PROCESS_VALUE_35XX",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 22727,
                                    Instances = 2,
                                    Offset = 0xF4
                                },
                            new Field
                                {
                                    Name = "ALARM_OUT_35XX",
                                    Type = ModbusDataSourceValueType.HoldingRegister,
                                    Address = 10249,
                                    Instances = 2,
                                    Offset = 0xF4
                                }
                        };
            }
        }
    }
}
