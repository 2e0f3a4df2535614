using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.CompilerServices;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Identifies a SubscribedDataSet defined in the context of a Subscriber.
    /// </summary>
    [DataContract(Namespace =Namespaces.OpcUaXsd)]
    public class StandaloneSubscribedDataSetRefDataType : SubscribedDataSetDataType
    {
        #region Fields
        private string m_dataSetName;
        #endregion
        
        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        public StandaloneSubscribedDataSetRefDataType()
        {
            Initialize();
        }

        /// <summary>
        /// Called when the object is created during serialization/deserialization.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            // The data contract serializer skips constructors, so this resets the field before
            // members are read in.
            Initialize();
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        private void Initialize()
        {
            // A null name is the default state for both construction and deserialization.
            m_dataSetName = null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the DataSetName.
        /// </summary>
        [DataMember(Name="DataSetName", IsRequired=false, Order=1)]
        public string DataSetName
        {
            get { return m_dataSetName;  }
            set { m_dataSetName = value; }
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Gets the TypeId.
        /// </summary>
        public override ExpandedNodeId TypeId { get { return (ExpandedNodeId)DataTypeIds.StandaloneSubscribedDataSetRefDataType; } }
        
        /// <summary>
        /// Gets the BinaryEncodyingId.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId { get { return (ExpandedNodeId)ObjectIds.StandaloneSubscribedDataSetRefDataType_Encoding_DefaultBinary; } }

        /// <summary>
        /// Gets the XmlEncodyingId.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId { get { return (ExpandedNodeId)ObjectIds.StandaloneSubscribedDataSetRefDataType_Encoding_DefaultXml; } }

        /// <summary>
        /// Encodes the object in the encoder.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
            // The base fields are written first so that Decode can read them back in the same
            // order.
            base.Encode(encoder);
            // The field name is scoped to the OPC UA namespace and must be popped again to leave
            // the encoder stack balanced.
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("DataSetName", DataSetName);
            
            encoder.PopNamespace();
        }
        
        /// <summary>
        /// Decodes the object from the decoder.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
            // The order must mirror Encode: base fields, then DataSetName, within the same
            // namespace push and pop.
            base.Decode(decoder);
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            DataSetName = decoder.ReadString("DataSetName");
            
            decoder.PopNamespace();
        }

        /// <summary>
        /// An non-destructive comparison between objects.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // An object of another type, or null, fails this cast and compares unequal.
            StandaloneSubscribedDataSetRefDataType value = encodeable as StandaloneSubscribedDataSetRefDataType;

            if (value == null)
            {
                return false;
            }

            // Base fields are compared before the name, so both levels must match.
            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            if (!UaBase.TypeUtils.IsEqual(m_dataSetName, value.m_dataSetName)) return false;
            
            return true;
        }

        /// <summary>
        /// Used to create a deep copy of the object.
        /// </summary>
        public override object Clone()
        {
            // The base clone creates the object with this type, which makes the cast valid; only
            // the field added here is copied afterwards.
            StandaloneSubscribedDataSetRefDataType clone = (StandaloneSubscribedDataSetRefDataType)base.Clone();

            clone.m_dataSetName = (string)UaBase.TypeUtils.Clone(m_dataSetName);

            return clone;
        }
        #endregion
    }
}
