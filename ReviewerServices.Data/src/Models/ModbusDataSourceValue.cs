/*
 * Describes one Modbus value to read: address, length, value type, precision, bit position,
 * namespace and node id, history flag, field and instance numbers, scale range, colour and unit.
 * It can be built from a ModbusDataSourceValueModel, and two optional foreign keys link it to a
 * ModbusInstrumentInfo or a ModbusDataSource.
 */
using Reviewer.Modbus.Templates;
using ReviewerServices.Data.Models.ViewModels;
using System.ComponentModel.DataAnnotations.Schema;

namespace ReviewerServices.Data.Models
{
    public class ModbusDataSourceValue
    {
        /// <summary>
        /// Backing field for Length; null until a length is assigned.
        /// </summary>
        private int? _length;
        public ModbusDataSourceValue()
        {

        }
        /// <summary>
        /// Copies every data field including Id, but neither foreign key nor navigation property,
        /// so the owner link is set afterwards by whoever adds it to a collection.
        /// </summary>
        public ModbusDataSourceValue(ModbusDataSourceValueModel dataSourceValue)
        {
            Id = dataSourceValue.Id;
            Name = dataSourceValue.Name;
            Address = dataSourceValue.Address;
            Length = dataSourceValue.Length;
            DataSourceValueType = dataSourceValue.DataSourceValueType;
            DigitalPrecision = dataSourceValue.DigitalPrecision;
            BitPosition = dataSourceValue.BitPosition;
            Namespace = dataSourceValue.Namespace;
            NodeId = dataSourceValue.NodeId;
            WithHistory = dataSourceValue.WithHistory;
            FieldNo = dataSourceValue.FieldNo;
            InstanceNo = dataSourceValue.InstanceNo;
            ScaleLow = dataSourceValue.ScaleLow;
            ScaleHigh = dataSourceValue.ScaleHigh;
            Color = dataSourceValue.Color;
            Unit = dataSourceValue.Unit;

        }

        public int Id { get; set; }
        /// <summary>
        /// Both keys are nullable, so a value can hang off an instrument, a data source, or
        /// neither.
        /// </summary>
        public int? ModbusInstrumentInfoId { get; set; }
        [ForeignKey("ModbusInstrumentInfoId")]
        public ModbusInstrumentInfo InstrumentInfo { get; set; }
        public int? DataSourceId { get; set; }
        [ForeignKey("DataSourceId")]
        public ModbusDataSource DataSource { get; set; }
        public string Name { get; set; }
        public int Address { get; set; }
        /// <summary>
        /// Reads 1 until assigned. The setter takes an int, so once set, the field cannot return to
        /// null through this property.
        /// </summary>
        public int Length { get => (int)(_length == null ? 1 : _length); set => _length = value; }
        public ModbusDataSourceValueType DataSourceValueType { get; set; }
        public int DigitalPrecision { get; set; }
        public int BitPosition { get; set; }
        public bool WithHistory { get; set; }
        public string? Namespace { get; set; }
        public string? NodeId { get; set; }
        public int FieldNo { get; set; }
        public int InstanceNo { get; set; }

        public float ScaleLow { get; set; }
        public float ScaleHigh { get; set; }
        public string Color { get; set; }
        public string Unit { get; set; }
    }
}
