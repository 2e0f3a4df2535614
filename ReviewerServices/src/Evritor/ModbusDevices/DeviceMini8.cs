/*
 * Describes a Modbus device named "Mini8" with twelve field entries: six entries with 16 instances
 * and Offset 0xEE, two banks of 32 instances, and four single fixed-I/O holding registers. The
 * getters return new objects every time they are read.
 */
using Reviewer.Modbus.Templates;
using System.Collections.Generic;

namespace Evritor.ModbusDevices
{
    public class DeviceMini8 : IModbusDevice
    {
        public ModbusDevice Device
        {
            get
            {
                // Timeout is 1000, as in the 35XX and F4T classes, against 250 for the other
                // device classes.
                return new ModbusDevice()
                {
                    Name = "Mini8",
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
                // The six entries with 16 instances share Offset 0xEE (238). Five of them are
                // input registers: process value at 24436, target setpoint at 24439, working
                // setpoint at 24441, active output at 24443 and manual output at 24608.
                // AUTO_MAN_WRITE is a holding register at 10 with the same count and offset.
                return new List<Field>
                    {
                        new Field
                            {
                                // ALARM_OUT at holding register 10249 has 32 instances with Offset
                                // 16, and MOD_1_IO_1 at input register 20505 has 32 instances with
                                // Offset 70. The four FIXED_IO entries are consecutive single
                                // holding registers, 4224 to 4227, with no Instances or Offset.
                                // The trailing comma after the last entry is accepted by C#
                                // collection initialisers.
                                Name = "MANUAL_OUT_VALUE",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 24608,
                                Instances = 16,
                                Offset = 0xEE
                            },
                        new Field
                            {
                                Name = "ACTIVE_OUT_VALUE",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 24443,
                                Instances = 16,
                                Offset = 0xEE
                            },
                        new Field
                            {
                                Name = "TARGET_SETPOINT",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 24439,
                                Instances = 16,
                                Offset = 0xEE
                            },
                        new Field
                            {
                                Name = "WORKING_SETPOINT",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 24441,
                                Instances = 16,
                                Offset = 0xEE
                            },
                        new Field
                            {
                                Name = "AUTO_MAN_WRITE",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 10,
                                Instances = 16,
                                Offset = 0xEE
                            },
                        new Field
                            {
                                Name = "PROCESS_VALUE",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 24436,
                                Instances = 16,
                                Offset = 0xEE
                            },
                        new Field
                            {
                                Name = "ALARM_OUT",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 10249,
                                Instances = 32,
                                Offset = 16
                            },
                        new Field
                            {
                                Name = "FIXED_IO_D1",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 4224
                            },
                        new Field
                            {
                                Name = "FIXED_IO_D2",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 4225
                            },
                        new Field
                            {
                                Name = "FIXED_IO_A",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 4226
                            },
                        new Field
                            {
                                Name = "FIXED_IO_B",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 4227
                            },
                        new Field
                            {
                                Name = "MOD_1_IO_1",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 20505,
                                Instances = 32,
                                Offset = 70
                            },
                    };
            }
        }
    }
}
