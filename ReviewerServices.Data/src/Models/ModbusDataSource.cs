/*
 * Holds a Modbus data source entity that can be built from a ModbusDataSourceModel, copying
 * connection, sampling, recording, UHH group, instrument timestamp and site settings. The port
 * property falls back to 502, the standard Modbus TCP port, whenever no port is stored, so readers
 * always get a number.
 */
using ReviewerServices.Data.Models.ViewModels;

namespace ReviewerServices.Data.Models
{
    public class ModbusDataSource : GenericInstrument
    {
        /// <summary>
        /// Backing field for ModbusPort; null means no port was given.
        /// </summary>
        private int? _netPort;
        public ModbusDataSource()
        {

        }
        /// <summary>
        /// Id and Service keep their defaults. DataSourceValues gets a new empty list, so no values
        /// come across from the model.
        /// </summary>
        public ModbusDataSource(ModbusDataSourceModel dataSource)
        {

            Name = dataSource.Name;
            NetAddress = dataSource.NetAddress;
            ModbusPort = dataSource.NetPort;
            SampleRate = dataSource.SampleRate;
            IsOnline = dataSource.IsOnline;
            Enable = dataSource.Enable;
            DataSourceValues = new List<ModbusDataSourceValue>();
            ModbusSlaveAddr = dataSource.ModbusSlaveAddr;
            RecordingTimespan = dataSource.RecordingTimespan;
            EnableUhhRecording = dataSource.EnableUhhRecording;
            UhhGroupNumber = dataSource.UhhGroupNumber;
            UhhGroupName = dataSource.UhhGroupName;
            EnableInstrumentTimeStamp = dataSource.EnableInstrumentTimeStamp;
            InstrumentTimeStampAddress = dataSource.InstrumentTimeStampAddress;
            ModbusDeviceName = dataSource.ModbusDeviceName;
            SiteId = dataSource.SiteId;

        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string NetAddress { get; set; }
        /// <summary>
        /// Only null triggers the fallback: reading after assigning null gives 502, while assigning
        /// 0 reads back 0.
        /// </summary>
        public int? ModbusPort { get => (_netPort == null ? 502 : (int)_netPort); set => _netPort = value; }
        public int ModbusSlaveAddr { get; set; }
        public int SampleRate { get; set; }
        public bool IsOnline { get; set; }
        public bool Enable { get; set; }
        public int RecordingTimespan { get; set; }
        public bool EnableUhhRecording { get; set; }
        public int UhhGroupNumber { get; set; }
        public string? UhhGroupName { get; set; }
        public bool EnableInstrumentTimeStamp { get; set; }
        public int InstrumentTimeStampAddress { get; set; }
        public ModbusService Service { get; set; }
        public string ModbusDeviceName { get; set; }
        public string SiteId { get; set; }

    }
}
