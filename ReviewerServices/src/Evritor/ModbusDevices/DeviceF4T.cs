/*
 * Describes a Modbus device named "F4T" as eighteen input-register entries in three families of
 * six slots: universal inputs, thermistor inputs and temperature inputs. The universal and
 * thermistor entries set 4 instances each, while the temperature entries set neither Instances nor
 * Offset. The addresses form one rising run, from 0x6BC2 (27586) up to 0x7EF0 (32496), with a
 * fixed step inside each family. Device and Fields return newly built objects on every read.
 */
using Reviewer.Modbus.Templates;
using System.Collections.Generic;

namespace Evritor.ModbusDevices
{
    public class DeviceF4T : IModbusDevice
    {
        public ModbusDevice Device
        {
            get
            {
                // Timeout 1000 matches the 35XX and Mini8 classes, while the 2500, 6XXX, EPACK,
                // EPCXXX and Nanodac classes use 250.
                return new ModbusDevice()
                {
                    Name = "F4T",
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
                // Universal input slots step by 0x1B8 (440), which equals their 4 instances ×
                // Offset 110. For example, 0x6BC2 + 0x1B8 = 0x6D7A for slot 2, and the steps
                // continue through 0x6F32, 0x70EA and 0x72A2 to 0x745A for slot 6. Slot 6 plus one
                // more step gives 0x7612 (30226), the address of thermistor slot 1.
                return new List<Field>
                    {
                        new Field
                            {
                                // Thermistor slots step by 0x140 (320), which equals 4 instances ×
                                // Offset 80, running from 0x7612 through 0x7C52. One more step
                                // gives 0x7D92 (32146), where the temperature entries begin.
                                // Temperature slots step by 0x46 (70) from 0x7D92 to 0x7EF0.
                                // Changing Instances or Offset in the first two families would
                                // break the equality between the slot step and the instance span
                                // noted here. Unlike the underscore names in the other device
                                // classes, these names contain spaces and parentheses, and they
                                // are used exactly as written.
                                Name = "UNIVERSAL INPUT (SLOT 1)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x6BC2,
                                Instances = 4,
                                Offset = 110
                            },
                        new Field
                            {
                                Name = "UNIVERSAL INPUT (SLOT 2)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x6D7A,
                                Instances = 4,
                                Offset = 110
                            },
                        new Field
                            {
                                Name = "UNIVERSAL INPUT (SLOT 3)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x6F32,
                                Instances = 4,
                                Offset = 110
                            },
                        new Field
                            {
                                Name = "UNIVERSAL INPUT (SLOT 4)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x70EA,
                                Instances = 4,
                                Offset = 110
                            },
                        new Field
                            {
                                Name = "UNIVERSAL INPUT (SLOT 5)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x72A2,
                                Instances = 4,
                                Offset = 110
                            },
                        new Field
                            {
                                Name = "UNIVERSAL INPUT (SLOT 6)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x745A,
                                Instances = 4,
                                Offset = 110
                            },
                        new Field
                            {
                                Name = "THERMISTOR INPUT (SLOT 1)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7612,
                                Instances = 4,
                                Offset = 80
                            },
                        new Field
                            {
                                Name = "THERMISTOR INPUT (SLOT 2)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7752,
                                Instances = 4,
                                Offset = 80
                            },
                        new Field
                            {
                                Name = "THERMISTOR INPUT (SLOT 3)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7892,
                                Instances = 4,
                                Offset = 80
                            },
                        new Field
                            {
                                Name = "THERMISTOR INPUT (SLOT 4)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x79D2,
                                Instances = 4,
                                Offset = 80
                            },
                        new Field
                            {
                                Name = "THERMISTOR INPUT (SLOT 5)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7B12,
                                Instances = 4,
                                Offset = 80
                            },
                        new Field
                            {
                                Name = "THERMISTOR INPUT (SLOT 6)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7C52,
                                Instances = 4,
                                Offset = 80
                            },
                        new Field
                            {
                                Name = "THEMPERATURE INPUT (SLOT 1)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7D92
                            },
                        new Field
                            {
                                Name = "THEMPERATURE INPUT (SLOT 2)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7DD8
                            },
                        new Field
                            {
                                Name = "THEMPERATURE INPUT (SLOT 3)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7E1E
                            },
                        new Field
                            {
                                Name = "THEMPERATURE INPUT (SLOT 4)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7E64
                            },
                        new Field
                            {
                                Name = "THEMPERATURE INPUT (SLOT 5)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7EAA
                            },
                        new Field
                            {
                                Name = "THEMPERATURE INPUT (SLOT 6)",
                                Type = ModbusDataSourceValueType.InputRegister,
                                Address = 0x7EF0
                            }
                    };
            }
        }
    }
}
