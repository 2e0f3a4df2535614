/*
 * Stores one channel alarm as raw numbers (alarm number, enable status, type, set point); two
 * methods turn the raw status and type into enum names, choosing the enum set by instrument
 * family.
 */
namespace ReviewerServices.Data.Models
{
    public class ModbusAlarm
    {
        public int Id { get; set; }
        public int AlarmNo { get; set; }
        public int EnableStatus { get; set; }
        /// <summary>
        /// The integer is cast to the family's enum, so a value with no named member prints as its
        /// digits. Versadac and any other family give "Unknown" here.
        /// </summary>
        public string ModbusAlarmEnableStatusText(InstrumentFamily instrumentFamily)
        {
            switch (instrumentFamily)
            {
                case InstrumentFamily.Evritor6000Series:
                    return ((ModbusAlarmEnableStatus6000)EnableStatus).ToString();
                case InstrumentFamily.EvritorNanodac:
                    return ((ModbusAlarmEnableStatusNanodac)EnableStatus).ToString();
                default:
                    return "Unknown";
            }
        }
        public int AlarmType { get; set; }
        public float AlarmSetPoint { get; set; }

        /// <summary>
        /// Same pattern as the enable-status text, but Versadac has its own enum here; families
        /// without a case give "Unknown".
        /// </summary>
        public string ModbusAlarmTypeText(InstrumentFamily instrumentFamily)
        {
            switch (instrumentFamily)
            {
                case InstrumentFamily.Evritor6000Series:
                    return ((ModbusAlarmType6000)AlarmType).ToString();
                case InstrumentFamily.EvritorNanodac:
                    return ((ModbusAlarmTypeNanodac)AlarmType).ToString();
                case InstrumentFamily.EvritorVersadac:
                    return ((ModbusAlarmTypeVersadac)AlarmType).ToString();
                default:
                    return "Unknown";
            }
        }
    }
}
