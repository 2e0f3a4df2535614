/*
 * Holds one channel of a Modbus group: number, name, type, colour index, unit, decimal places and
 * alarms. ChannelType becomes an enum name per instrument family, and the stored colour goes
 * through ChannelColorData to a CSS-style rgb string.
 */
using ReviewerServices.Data.Models;
using System.Drawing;
using Evritor.Reviewer.Data;

namespace ReviewerServices.Data.Models
{
    public class ModbusChannel
    {
        /// <summary>
        /// The alarm list starts empty so callers can add alarms without a null check.
        /// </summary>
        public ModbusChannel()
        {
            Alarms = new List<ModbusAlarm>();
        }
        public int Id { get; set; }
        public int ChannelNo { get; set; }
        public string ChannelName { get; set; }
        public int ChannelType { get; set; }

        /// <summary>
        /// Only the 6000 series and Nanodac have channel-type enums; other families give "Unknown".
        /// </summary>
        public string ModbusChannelTypeText(InstrumentFamily instrumentFamily)
        {
            switch (instrumentFamily)
            {
                case InstrumentFamily.Evritor6000Series:
                    return ((ModbusChannelType6000) ChannelType).ToString();
                case InstrumentFamily.EvritorNanodac:
                    return ((ModbusChannelTypeNanodac) ChannelType).ToString();
                default:
                    return "Unknown";

            }
        }
        public int Color { get; set; }

        public string RgbColor
        {
            get
            {
                // The result is read as 0xRRGGBB: bits 16–23 red, 8–15 green, 0–7 blue, higher
                // bits dropped. For 0x123456 the output is rgb(18,52,86).
                int rgbColor = ChannelColorData.GetRgbColor(this.Color);
                int blue = rgbColor & 255;
                int green = (rgbColor >> 8) & 255;
                System.Drawing.Color color = System.Drawing.Color.FromArgb((rgbColor >> 16) & 255, green, blue);
                return $"rgb({color.R},{color.G},{color.B})";
            }
        }
        public string Unit { get; set; }
        public int DP { get; set; }

        public virtual List<ModbusAlarm> Alarms { get; set; }
    }
}
