using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
    /// <summary>
    /// Auto-generated class 'ReviewerModbusDataValue'.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/reviewer/Types.xsd")]
    public class ReviewerModbusDataValue : IEncodeable
    {
        #region Private Fields

        private string m_ChannelUniqueId;

        private StringCollection m_DataPoints;

        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ReviewerModbusDataValue()
        {
            // The constructor and the deserialization hook both call Initialize, so every instance
            // starts with a null ChannelUniqueId and an empty, non-null DataPoints.
            Initialize();
        }

        /// <summary>
        /// Called when the object is constructed by the .NET framework.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            // DataContract deserialization does not run constructors. Without this hook,
            // DataPoints would stay null whenever its element is absent, because IsRequired is
            // false.
            Initialize();
        }

        /// <summary>
        /// Initializes the object before it is deserialized.
        /// </summary>
        private void Initialize()
        {
            m_ChannelUniqueId = null;
            m_DataPoints = new StringCollection();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the ChannelUniqueId.
        /// </summary>
        /// <value>The ChannelUniqueId.</value>
        [DataMember(Name = "ChannelUniqueId", IsRequired = false, Order = 1)]
        public string ChannelUniqueId
        {
            get { return m_ChannelUniqueId; }
            set { this.m_ChannelUniqueId = value; }
        }

        /// <summary>
        /// Gets or sets the DataPoints.
        /// </summary>
        /// <value>The DataPoints.</value>
        [DataMember(Name = "DataPoints", IsRequired = false, Order = 2)]
        public StringCollection DataPoints
        {
            get { return m_DataPoints; }

            set
            {
                // A null assignment is swapped for an empty collection. This lets Encode, IsEqual
                // and Clone rely on DataPoints never being null.
                m_DataPoints = value;

                if (value == null)
                {
                    m_DataPoints = new StringCollection();
                }
            }
        }

        #endregion

        #region IEncodeable Members

        /// <summary>
        /// Gets the typeId for the binary encoding of the ReviewerModbusDataValue.
        /// </summary>
        /// <returns> The typeId for binary encoding of the ReviewerModbusDataValue. </returns> 
        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ReviewerModbusDataValue; } }

        /// <summary>
        /// Gets the binary encoded identifier for the ReviewerModbusDataValue.
        /// </summary>
        /// <returns> The binary encoded identifier for the ReviewerModbusDataValue. </returns> 
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReviewerModbusDataValue_Encoding_DefaultBinary; } }

        /// <summary>
        /// Gets the xml encoded identifier for the ReviewerModbusDataValue.
        /// </summary>
        /// <returns> The xml encoded identifier for the ReviewerModbusDataValue. </returns> 
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReviewerModbusDataValue_Encoding_DefaultXml; } }

        /// <summary>
        /// Encodes the message body using the specified encoder.
        /// </summary>
        /// <param name="encoder"> The encoder to use. </param>
        public virtual void Encode(IEncoder encoder)
        {
            // Binary encoding is positional, so these writes must stay in the same order as the
            // reads in Decode and as the peer expects. The field names only matter for XML. The
            // namespace literal matches the DataContract namespace, and Pop must pair with Push.
            encoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");
            encoder.WriteString("ChannelUniqueId", ChannelUniqueId);
            encoder.WriteStringArray("DataPoints", DataPoints);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the message body using the specified encoder.
        /// </summary>
        /// <param name="decoder"> The decoder to use. </param> 
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");
            ChannelUniqueId = decoder.ReadString("ChannelUniqueId");
            // The assignment goes through the property setter, so a null array from the decoder
            // becomes an empty collection.
            DataPoints = decoder.ReadStringArray("DataPoints");
            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if is equal the specified ReviewerModbusDataValue.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // "as" yields null for a null argument or another type, and those compare unequal. A
            // subclass instance passes this check and is compared on these two fields only.
            ReviewerModbusDataValue value = encodeable as ReviewerModbusDataValue;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_ChannelUniqueId, value.m_ChannelUniqueId)) { return false; }
            if (!TypeUtils.IsEqual(m_DataPoints, value.m_DataPoints)) { return false; }

            return true;
        }

        /// <summary>
        /// Memberwise clone.
        /// </summary>
        /// <returns> The cloned ReviewerModbusDataValue object. </returns>
        public virtual Object Clone()
        {
            // MemberwiseClone keeps the runtime type, so a subclass clones as itself before the
            // fields are reassigned.
            ReviewerModbusDataValue clone = (ReviewerModbusDataValue)this.MemberwiseClone();
            clone.m_ChannelUniqueId = (string)TypeUtils.Clone(m_ChannelUniqueId);
            clone.m_DataPoints = (StringCollection)TypeUtils.Clone(m_DataPoints);
            return clone;
        }

        #endregion
    }
}
