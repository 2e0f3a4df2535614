/*
 * Mirrors one Modbus data source value, such as its register address, length, type, bit position,
 * precision, OPC namespace and node, scaling range, color and unit, in a form without entity
 * references. The copying constructor is what ModbusDataSourceModel calls for each value of a
 * source.
 */
using Reviewer.Modbus.Templates;

namespace ReviewerServices.Data.Models.ViewModels
{
    public class ModbusDataSourceValueModel
    {
        #region constructors
        public ModbusDataSourceValueModel()
        {
        }
        /// <summary>
        /// Sets every property of this class from the entity. DataSourceId is read through the
        /// DataSource navigation, so that reference must be loaded or the call throws a
        /// NullReferenceException.
        /// </summary>
        public ModbusDataSourceValueModel(ModbusDataSourceValue dataSourceValue)
        {
            Id = dataSourceValue.Id;
            DataSourceId = dataSourceValue.DataSource.Id;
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
        #endregion
        #region properties
        public int Id { get; set; }
        public int DataSourceId { get; set; }
        public string Name { get; set; }
        public  int Address { get; set; }
        public string Namespace { get; set; }
        public string NodeId { get; set; }
        public bool WithHistory { get; set; }
        public ModbusDataSourceValueType DataSourceValueType { get; set; }
        public int Length { get; set; }
        public int BitPosition { get; set; }
        public int DigitalPrecision { get; set; }
        public int FieldNo { get; set; }
        public int InstanceNo { get; set; }
        /// <summary>
        /// ScaleLow and ScaleHigh are copied as given; nothing here checks that low is below high.
        /// </summary>
        public float ScaleLow { get; set; }
        public float ScaleHigh { get; set; }
        public string Color { get; set; }
        public string Unit { get; set; }
        #endregion
    }
}
