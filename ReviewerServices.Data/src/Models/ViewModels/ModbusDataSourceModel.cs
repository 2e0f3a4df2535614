/*
 * Flattens a ModbusDataSource into a view model for display and editing. The constructor copies
 * the scalar settings and wraps each stored value in a ModbusDataSourceValueModel. It replaces the
 * owning service object with its Id, and fills in the standard Modbus TCP port when none is
 * stored.
 */
using System.Collections.Generic;
using System.Linq;

namespace ReviewerServices.Data.Models.ViewModels
{
    public class ModbusDataSourceModel
    {
        #region constructors
        public ModbusDataSourceModel()
        {
        }
        /// <summary>
        /// The source's DataSourceValues and Service must be loaded: a null collection makes Select
        /// throw, and a null Service throws when its Id is read. OffsetCount, Status, Uid and
        /// TestedValue are not set here and keep their defaults.
        /// </summary>
        public ModbusDataSourceModel(ModbusDataSource source)
        {
            Id = source.Id;
            Name = source.Name;
            NetAddress = source.NetAddress;
            // A null ModbusPort becomes 502; a stored port such as 1502 is kept as is.
            NetPort = source.ModbusPort == null ? 502 : source.ModbusPort.Value;
            SampleRate = source.SampleRate;
            DataSourceValues = source.DataSourceValues
                .Select(x => new ModbusDataSourceValueModel(x))
                .ToList();
            ServiceId = source.Service.Id;
            IsOnline = source.IsOnline;
            Enable = source.Enable;
            ModbusSlaveAddr = source.ModbusSlaveAddr;
            RecordingTimespan = source.RecordingTimespan;
            EnableUhhRecording = source.EnableUhhRecording;
            UhhGroupNumber = source.UhhGroupNumber;
            UhhGroupName = source.UhhGroupName;
            EnableInstrumentTimeStamp = source.EnableInstrumentTimeStamp;
            InstrumentTimeStampAddress = source.InstrumentTimeStampAddress;
            ModbusDeviceName = source.ModbusDeviceName;
            SiteId = source.SiteId;
        }
        #endregion
        #region properties
        public int Id { get; set; }
        public string Name { get; set; }
        public string NetAddress { get; set; }
        public int NetPort { get; set; }
        public int ModbusSlaveAddr { get; set; }
        public int SampleRate { get; set; }
        public bool IsOnline { get; set; }
        public bool Enable { get; set; }
        public int OffsetCount { get; set; }
        public List<ModbusDataSourceValueModel> DataSourceValues { get; set; }
        public int ServiceId { get; set; }
        public string Status { get; set; }
        public int RecordingTimespan { get; set; }
        public bool EnableUhhRecording { get; set; }
        public int UhhGroupNumber { get; set; }
        public string UhhGroupName { get; set; }
        public bool EnableInstrumentTimeStamp { get; set; }
        public int InstrumentTimeStampAddress { get; set; }
        public string ModbusDeviceName { get; set; }
        public string Uid { get; set; }
        public int TestedValue { get; set; }
        public string SiteId { get; set; }
        #endregion
    }
}
