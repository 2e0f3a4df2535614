/*
 * Describes a Modbus device named "EPCXXX" with eleven field entries. They mix single input and
 * holding registers, three repeated registers, and two values read from holding registers as
 * 32-bit integers. Each access to Device or Fields creates new objects.
 */
using Reviewer.Modbus.Templates;
using System.Collections.Generic;

namespace Evritor.ModbusDevices
{
    public class DeviceEPCXXX : IModbusDevice
    {
        public ModbusDevice Device
        {
            get
            {
                return new ModbusDevice()
                {
                    Name = "EPCXXX",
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
                // LOOP_PV at 32770, WORKING_OP at 32776 and WORKING_SP at 32778 use the same
                // addresses as PROCESS_VALUE_2500, WORKING_OUTPUT_POWER_2500 and
                // WORKING_SETPOINT_2500, but here they set no Instances or Offset. Three entries
                // set repeats: INPUT_PV with 2 instances and Offset 2, INPUT_PV_STATUS with 2 and
                // Offset 0x10 (16), and ALARM_OUTPUT with 6 and Offset 0x18 (24).
                return new List<Field>
                    {
                        new Field
                            {
                                // PROGRAM_TIME_LEFT at 32884 and SEGMENT_TIME_LEFT at 32894 are
                                // the only entries in these device classes typed
                                // HoldingRegistersAs32BitInteger, and their addresses are ten
                                // apart. PROGRAMMER_RUN_MODE at 23 and LOOP_MODE at 1616 are plain
                                // holding registers.
                                Name = "LOOP_PV",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 32770
                            },
                        new Field
                            {
                                Name = "WORKING_SP",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 32778
                            },
                        new Field
                            {
                                Name = "WORKING_OP",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 32776
                            },
                        new Field
                            {
                                Name = "INPUT_PV",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 33346,
                                Instances = 2,
                                Offset = 2
                            },
                        new Field
                            {
                                Name = "INPUT_PV_STATUS",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 1932,
                                Instances = 2,
                                Offset = 0x10
                            },
                        new Field
                            {
                                Name = "ALARM_OUTPUT",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 2125,
                                Instances = 6,
                                Offset = 0x18
                            },
                        new Field
                            {
                                Name = "PROGRAMMER_RUN_MODE",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 23
                            },
                        new Field
                            {
                                Name = "PROGRAM_TIME_LEFT",
                                Type = ModbusDataSourceValueType.HoldingRegistersAs32BitInteger,
                                Address = 32884
                            },
                        new Field
                            {
                                Name = "SEGMENT_TIME_LEFT",
                                Type = ModbusDataSourceValueType.HoldingRegistersAs32BitInteger,
                                Address = 32894
                            },
                        new Field
                            {
                                Name = "REMOTE_INPUT_VALUE",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 33322
                            },
                        new Field
                            {
                                Name = "LOOP_MODE",
                                Type = ModbusDataSourceValueType.HoldingRegister,
                                Address = 1616
                            }
                       };

            }
        }
    }
}
