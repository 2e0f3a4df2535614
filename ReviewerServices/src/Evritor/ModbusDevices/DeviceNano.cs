/*
 * Describes a Modbus device whose ModbusDevice name is "Nanodac", with twenty-three field entries.
 * They cover channel and virtual-channel values, two-instance loop registers, per-channel alarm
 * flags, and single holding registers for summary alarms and steriliser entries. Device and Fields
 * both build new objects on each access, so no instance is shared between callers.
 */
using Reviewer.Modbus.Templates;
using System.Collections.Generic;

namespace Evritor.ModbusDevices
{
    public class DeviceNano : IModbusDevice
    {
        public ModbusDevice Device
        {
            get
            {
                // The Name string differs from the class name. Timeout 250, Retries 3 and
                // BlockSize 124 match the 2500, 6XXX, EPACK and EPCXXX classes.
                return new ModbusDevice()
                {
                    Name = "Nanodac",
                    Timeout = 250,
                    Retries = 3,
                    BlockSize = 124
                };
            }
        }

        /// <summary>
        /// Two pairs in this list have identical settings and differ only in name: MANUAL_OUT_VALUE
        /// with SET_MANUAL_OUT_VALUE at 44288, and TARGET_SETPOINT with SET_TARGET_SETPOINT at
        /// 33796. All four are typed InputRegister.
        /// </summary>
        public List<Field> Fields
        {
            // AUTO_MAN_WRITE at 513 and ALARM_OUT at 527 are holding registers with 2 instances
            // and Offset 0x80 (128). The channel alarm entries come in pairs of adjacent holding
            // registers with Offset 4: CHAN_ALARM_1 and CHAN_ALARM_2 at 258 and 259 with 4
            // instances, and VCHAN_ALARM_1 and VCHAN_ALARM_2 at 290 and 291 with 15 instances.
            // ANY_CHAN_ALARM, ANY_SYSTEM_ALARM and ANY_ALARM are single registers 416 to 418, and
            // the four STERILISER entries are single registers 11801 to 11804. None of these seven
            // sets Instances or Offset.
            get
            {
                // Entries are written as new Field() with empty parentheses, which C# treats the
                // same as the bare object initialiser in the other classes. CHAN_PV starts at
                // 33280 with 4 instances and VCHAN_PV at 33344 with 30, both with Offset 8.
                // MB_INPUT at 47116 has 30 instances with Offset 0x100 (256).
                return new List<Field>
                   {
                        new Field()
                            {
                                // The loop entries share 2 instances and Offset 0x100 (256) and
                                // sit at fixed distances from LOOP_PV at 33792: target setpoint at
                                // +4 (33796), working setpoint at +6 (33798) and active output at
                                // +8 (33800). The manual output pair at 44288 uses Offset 0x200
                                // (512) instead.
                                Name = "CHAN_PV",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 33280,
                                Instances = 4,
                                Offset = 8
                            },
                        new Field()
                            {
                                Name = "VCHAN_PV",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 33344,
                                Instances = 30,
                                Offset = 8
                            },
                        new Field()
                            {
                                Name = "LOOP_PV",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 33792,
                                Instances = 2,
                                Offset = 0x0100
                            },
                        new Field()
                            {
                            Name = "MB_INPUT",
                            Type = ModbusDataSourceValueType.InputRegister,
                            Address = 47116,
                            Instances = 30,
                            Offset = 0x0100
                        },
                        new Field()
                            {
                                Name = "MANUAL_OUT_VALUE",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 44288,
                                Instances = 2,
                                Offset = 0x0200
                            },
                        new Field()
                            {
                                Name = "SET_MANUAL_OUT_VALUE",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 44288,
                                Instances = 2,
                                Offset = 0x0200
                            },
                        new Field()
                            {
                                Name = "TARGET_SETPOINT",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 33796,
                                Instances = 2,
                                Offset = 0x0100
                            },
                        new Field()
                            {
                                Name = "SET_TARGET_SETPOINT",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 33796,
                                Instances = 2,
                                Offset = 0x0100
                            },
                        new Field()
                            {
                                Name = "ACTIVE_OUT_VALUE",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 33800,
                                Instances = 2,
                                Offset = 0x0100
                            },
                        new Field()
                            {
                                Name = "WORKING_SETPOINT",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 33798,
                                Instances = 2,
                                Offset = 0x0100
                            },
                        new Field()
                            {
                                Name = "AUTO_MAN_WRITE",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 513,
                                Instances = 2,
                                Offset = 0x0080
                            },
                        new Field()
                            {
                                Name = "ALARM_OUT",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 527,
                                Instances = 2,
                                Offset = 0x0080
                            },
                        new Field()
                            {
                                Name = "CHAN_ALARM_1",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 258,
                                Instances = 4,
                                Offset = 4
                            },
                        new Field()
                            {
                                Name = "CHAN_ALARM_2",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 259,
                                Instances = 4,
                                Offset = 4
                            },
                        new Field()
                            {
                                Name = "VCHAN_ALARM_1",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 290,
                                Instances = 15,
                                Offset = 4
                            },
                        new Field()
                            {
                                Name = "VCHAN_ALARM_2",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 291,
                                Instances = 15,
                                Offset = 4
                            },
                        new Field()
                            {
                                Name = "ANY_CHAN_ALARM",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 416
                            },
                        new Field()
                            {
                                Name = "ANY_SYSTEM_ALARM",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 417
                            },
                        new Field()
                            {
                                Name = "ANY_ALARM",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 418
                            },
                        new Field()
                            {
                                Name = "STERILISER_START_121",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 11801
                            },
                        new Field()
                            {
                                Name = "STERILISER_START_134",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 11802
                            },
                        new Field()
                            {
                                Name = "STERILISER_RUN_OP",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 11803
                            },
                        new Field()
                            {
                                Name = "STERILISER_PASS_OP",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 11804
                            }
                    };
            }
        }
    }
}
