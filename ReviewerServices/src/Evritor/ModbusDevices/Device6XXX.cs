/*
 * Describes a Modbus device named "6XXX" with seven field entries covering large banks: process
 * values and math values, two alarm setpoints for each of them, and one batch holding-register
 * block. The getters build fresh objects on each read.
 */
using Reviewer.Modbus.Templates;
using System.Collections.Generic;

namespace Evritor.ModbusDevices
{
    public class Device6XXX : IModbusDevice
    {
        public ModbusDevice Device
        {
            get
            {
                return new ModbusDevice()
                {
                    Name = "6XXX",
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
                // The addresses line up arithmetically. 0xF8C3 (63683) plus 75 × 4 is 63983, which
                // is 0xF9EF, where READ_MATH_PV_6000 starts. Likewise, 0xD4EF (54511) plus 75 ×
                // 0x24 (36) is 57211, which is 0xDF7B, where READ_MATH_ALM_SP1_6000 starts.
                return new List<Field>
                        {
                            new Field
                                {
                                    // Each SP2 entry sits two addresses after its SP1 entry, with
                                    // the same count and offset: 0xD4F1 follows 0xD4EF and 0xDF7D
                                    // follows 0xDF7B. READ_BATCH_6000 is the only holding-register
                                    // entry here, at 0xA57E (42366), with 12 instances and Offset
                                    // 0x275 (629).
                                    Name = "READ_PV_6000",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 0xF8C3,
                                    Instances = 75,
                                    Offset = 4
                                },
                            new Field
                                {
                                    Name = "READ_MATH_PV_6000",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 0xF9EF,
                                    Instances = 100,
                                    Offset = 4
                                },
                            new Field
                                {
                                    Name = "READ_ALM_SP1_6000",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 0xD4EF,
                                    Instances = 75,
                                    Offset = 0x24
                                },
                            new Field
                                {
                                    Name = "READ_ALM_SP2_6000",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 0xD4F1,
                                    Instances = 75,
                                    Offset = 0x24
                                },
                            new Field
                                {
                                    Name = "READ_MATH_ALM_SP1_6000",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 0xDF7B,
                                    Instances = 100,
                                    Offset = 0x24
                                },
                            new Field
                                {
                                    Name = "READ_MATH_ALM_SP2_6000",
                                    Type = ModbusDataSourceValueType.InputRegister,
                                    Address = 0xDF7D,
                                    Instances = 100,
                                    Offset = 0x24
                                },
                            new Field
                                {
                                    Name = "READ_BATCH_6000",
                                    Type = ModbusDataSourceValueType.HoldingRegister,
                                    Address = 0xA57E,
                                    Instances = 12,
                                    Offset = 0x275
                                }
                        };
            }
        }
    }
}
