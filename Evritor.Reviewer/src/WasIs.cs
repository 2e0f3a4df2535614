using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
    /// <summary>
    /// Auto-generated class 'WasIs'.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/reviewer/Types.xsd")]
    public class WasIs : IEncodeable
    {
        #region Private Fields

        private string m_Was;

        private string m_Is;

        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public WasIs()
        {
            // The constructor and the deserialization hook share Initialize, so both start with
            // Was and Is null.
            Initialize();
        }

        /// <summary>
        /// Called when the object is constructed by the .NET framework.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            // DataContract deserialization skips constructors. This hook gives a missing Was or Is
            // element a null value rather than leaving it unset, since neither member is required.
            Initialize();
        }

        /// <summary>
        /// Initializes the object before it is deserialized.
        /// </summary>
        private void Initialize()
        {
            // Both strings have no null guard. Either may be null after construction or Decode,
            // and callers must allow for that.
            m_Was = null;
            m_Is = null;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Was.
        /// </summary>
        /// <value>The Was.</value>
        [DataMember(Name = "Was", IsRequired = false, Order = 1)]
        public string Was
        {
            get { return m_Was; }
            set { this.m_Was = value; }
        }

        /// <summary>
        /// Gets or sets the Is.
        /// </summary>
        /// <value>The Is.</value>
        [DataMember(Name = "Is", IsRequired = false, Order = 2)]
        public string Is
        {
            get { return m_Is; }
            set { this.m_Is = value; }
        }

        #endregion

        #region IEncodeable Members

        /// <summary>
        /// Gets the typeId for the binary encoding of the WasIs.
        /// </summary>
        /// <returns> The typeId for binary encoding of the WasIs. </returns> 
        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.WasIs; } }

        /// <summary>
        /// Gets the binary encoded identifier for the WasIs.
        /// </summary>
        /// <returns> The binary encoded identifier for the WasIs. </returns> 
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.WasIs_Encoding_DefaultBinary; } }

        /// <summary>
        /// Gets the xml encoded identifier for the WasIs.
        /// </summary>
        /// <returns> The xml encoded identifier for the WasIs. </returns> 
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.WasIs_Encoding_DefaultXml; } }

        /// <summary>
        /// Encodes the message body using the specified encoder.
        /// </summary>
        /// <param name="encoder"> The encoder to use. </param>
        public virtual void Encode(IEncoder encoder)
        {
            // Binary encoding is positional: Was must be written before Is, matching the reads in
            // Decode and the peer's layout. Swapping them would exchange the two values on the
            // other side. Pop must pair with Push.
            encoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");
            encoder.WriteString("Was", Was);
            encoder.WriteString("Is", Is);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the message body using the specified encoder.
        /// </summary>
        /// <param name="decoder"> The decoder to use. </param> 
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");
            Was = decoder.ReadString("Was");
            Is = decoder.ReadString("Is");
            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if is equal the specified WasIs.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // "as" yields null for a null argument or another type, so those compare unequal. A
            // subclass is compared on Was and Is only.
            WasIs value = encodeable as WasIs;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_Was, value.m_Was)) { return false; }
            if (!TypeUtils.IsEqual(m_Is, value.m_Is)) { return false; }

            return true;
        }

        /// <summary>
        /// Memberwise clone.
        /// </summary>
        /// <returns> The cloned WasIs object. </returns>
        public virtual Object Clone()
        {
            // MemberwiseClone keeps the runtime type. Strings are immutable, so sharing them
            // between the original and the clone cannot leak changes.
            WasIs clone = (WasIs)this.MemberwiseClone();
            clone.m_Was = (string)TypeUtils.Clone(m_Was);
            clone.m_Is = (string)TypeUtils.Clone(m_Is);
            return clone;
        }

        #endregion
    }
}
