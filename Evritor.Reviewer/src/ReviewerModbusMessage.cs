using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
    /// <summary>
    /// Auto-generated class 'ReviewerModbusMessage'.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/reviewer/Types.xsd")]
    public class ReviewerModbusMessage : IEncodeable
    {
        #region Private Fields

        private DateTime m_Timestamp;

        private string m_Message;

        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ReviewerModbusMessage()
        {
            // The constructor and the deserialization hook share Initialize, so both start from
            // the same defaults.
            Initialize();
        }

        /// <summary>
        /// Called when the object is constructed by the .NET framework.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            // DataContract deserialization skips constructors. This hook sets the defaults that
            // remain when an element is missing, since neither member is required.
            Initialize();
        }

        /// <summary>
        /// Initializes the object before it is deserialized.
        /// </summary>
        private void Initialize()
        {
            // Message has no null guard in its setter, unlike the collection properties of the
            // other types. It may be null after construction or Decode, and it is written as such.
            m_Timestamp = DateTime.MinValue;
            m_Message = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Timestamp.
        /// </summary>
        /// <value>The Timestamp.</value>
        [DataMember(Name = "Timestamp", IsRequired = false, Order = 1)]
        public DateTime Timestamp
        {
            get { return m_Timestamp; }
            set { this.m_Timestamp = value; }
        }

        /// <summary>
        /// Gets or sets the Message.
        /// </summary>
        /// <value>The Message.</value>
        [DataMember(Name = "Message", IsRequired = false, Order = 2)]
        public string Message
        {
            get { return m_Message; }
            set { this.m_Message = value; }
        }

        #endregion

        #region IEncodeable Members

        /// <summary>
        /// Gets the typeId for the binary encoding of the ReviewerModbusMessage.
        /// </summary>
        /// <returns> The typeId for binary encoding of the ReviewerModbusMessage. </returns> 
        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ReviewerModbusMessage; } }

        /// <summary>
        /// Gets the binary encoded identifier for the ReviewerModbusMessage.
        /// </summary>
        /// <returns> The binary encoded identifier for the ReviewerModbusMessage. </returns> 
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReviewerModbusMessage_Encoding_DefaultBinary; } }

        /// <summary>
        /// Gets the xml encoded identifier for the ReviewerModbusMessage.
        /// </summary>
        /// <returns> The xml encoded identifier for the ReviewerModbusMessage. </returns> 
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReviewerModbusMessage_Encoding_DefaultXml; } }

        /// <summary>
        /// Encodes the message body using the specified encoder.
        /// </summary>
        /// <param name="encoder"> The encoder to use. </param>
        public virtual void Encode(IEncoder encoder)
        {
            // Binary encoding is positional: Timestamp must be written before Message, as Decode
            // reads them. The names only matter for XML. Pop must pair with Push.
            encoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");
            encoder.WriteDateTime("Timestamp", Timestamp);
            encoder.WriteString("Message", Message);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the message body using the specified encoder.
        /// </summary>
        /// <param name="decoder"> The decoder to use. </param> 
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");
            Timestamp = decoder.ReadDateTime("Timestamp");
            Message = decoder.ReadString("Message");
            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if is equal the specified ReviewerModbusMessage.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // "as" yields null for a null argument or another type, so those compare unequal. A
            // subclass is compared on these two fields only.
            ReviewerModbusMessage value = encodeable as ReviewerModbusMessage;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_Timestamp, value.m_Timestamp)) { return false; }
            if (!TypeUtils.IsEqual(m_Message, value.m_Message)) { return false; }

            return true;
        }

        /// <summary>
        /// Memberwise clone.
        /// </summary>
        /// <returns> The cloned ReviewerModbusMessage object. </returns>
        public virtual Object Clone()
        {
            // MemberwiseClone keeps the runtime type and already copies the DateTime value.
            // Strings are immutable, so sharing Message would be harmless either way.
            ReviewerModbusMessage clone = (ReviewerModbusMessage)this.MemberwiseClone();
            clone.m_Timestamp = (DateTime)TypeUtils.Clone(m_Timestamp);
            clone.m_Message = (string)TypeUtils.Clone(m_Message);
            return clone;
        }

        #endregion
    }
}
