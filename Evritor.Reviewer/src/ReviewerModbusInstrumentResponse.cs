using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using NormeTra.UaBase;

namespace Evritor.Reviewer
{
    /// <summary>
    /// Auto-generated class 'ReviewerModbusInstrumentResponse'.
    /// </summary>
    [DataContract(Namespace = "http://vendor.example/reviewer/Types.xsd")]
    public class ReviewerModbusInstrumentResponse : IEncodeable
    {
        #region Private Fields

        private DateTime m_TimeStamp;

        private DateTime m_StartServerDateTime;

        private DateTime m_EndServerDateTime;

        /// <summary>
        /// Kept non-null by the Groups setter and by Initialize, because Encode calls
        /// Groups.ToArray() without a null check.
        /// </summary>
        private ReviewerModbusGroupResponseCollection m_Groups;

        private int m_Id;

        private int m_RecordingTimeSpan;

        private int m_SampleRate;

        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor.
        /// </summary>
        public ReviewerModbusInstrumentResponse()
        {
            // The constructor and the deserialization hook share Initialize, so both paths give
            // the same defaults.
            Initialize();
        }

        /// <summary>
        /// Called when the object is constructed by the .NET framework.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            // DataContract deserialization does not run constructors. This hook keeps Groups
            // non-null and the other fields at their defaults when elements are missing.
            Initialize();
        }

        /// <summary>
        /// Initializes the object before it is deserialized.
        /// </summary>
        private void Initialize()
        {
            // These are the values a member keeps when its element is absent from DataContract
            // input, since no member is required.
            m_TimeStamp = DateTime.MinValue;
            m_StartServerDateTime = DateTime.MinValue;
            m_EndServerDateTime = DateTime.MinValue;
            m_Groups = new ReviewerModbusGroupResponseCollection();
            m_Id = 0;
            m_RecordingTimeSpan = 0;
            m_SampleRate = 0;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the TimeStamp.
        /// </summary>
        /// <value>The TimeStamp.</value>
        [DataMember(Name = "TimeStamp", IsRequired = false, Order = 1)]
        public DateTime TimeStamp
        {
            get { return m_TimeStamp; }
            set { this.m_TimeStamp = value; }
        }

        /// <summary>
        /// Gets or sets the StartServerDateTime.
        /// </summary>
        /// <value>The StartServerDateTime.</value>
        [DataMember(Name = "StartServerDateTime", IsRequired = false, Order = 2)]
        public DateTime StartServerDateTime
        {
            get { return m_StartServerDateTime; }
            set { this.m_StartServerDateTime = value; }
        }

        /// <summary>
        /// Gets or sets the EndServerDateTime.
        /// </summary>
        /// <value>The EndServerDateTime.</value>
        [DataMember(Name = "EndServerDateTime", IsRequired = false, Order = 3)]
        public DateTime EndServerDateTime
        {
            get { return m_EndServerDateTime; }
            set { this.m_EndServerDateTime = value; }
        }

        /// <summary>
        /// Gets or sets the Groups.
        /// </summary>
        /// <value>The Groups.</value>
        [DataMember(Name = "Groups", IsRequired = false, Order = 4)]
        public ReviewerModbusGroupResponseCollection Groups
        {
            get { return m_Groups; }

            set
            {
                // A null assignment becomes an empty collection. Decode relies on this when the
                // decoder returns no array, and Encode relies on it when calling ToArray.
                m_Groups = value;

                if (value == null)
                {
                    m_Groups = new ReviewerModbusGroupResponseCollection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        /// <value>The Id.</value>
        [DataMember(Name = "Id", IsRequired = false, Order = 5)]
        public int Id
        {
            get { return m_Id; }
            set { this.m_Id = value; }
        }

        /// <summary>
        /// Gets or sets the RecordingTimeSpan.
        /// </summary>
        /// <value>The RecordingTimeSpan.</value>
        [DataMember(Name = "RecordingTimeSpan", IsRequired = false, Order = 6)]
        public int RecordingTimeSpan
        {
            get { return m_RecordingTimeSpan; }
            set { this.m_RecordingTimeSpan = value; }
        }

        /// <summary>
        /// Gets or sets the SampleRate.
        /// </summary>
        /// <value>The SampleRate.</value>
        [DataMember(Name = "SampleRate", IsRequired = false, Order = 7)]
        public int SampleRate
        {
            get { return m_SampleRate; }
            set { this.m_SampleRate = value; }
        }

        #endregion

        #region IEncodeable Members

        /// <summary>
        /// Gets the typeId for the binary encoding of the ReviewerModbusInstrumentResponse.
        /// </summary>
        /// <returns> The typeId for binary encoding of the ReviewerModbusInstrumentResponse. </returns> 
        public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ReviewerModbusInstrumentResponse; } }

        /// <summary>
        /// Gets the binary encoded identifier for the ReviewerModbusInstrumentResponse.
        /// </summary>
        /// <returns> The binary encoded identifier for the ReviewerModbusInstrumentResponse. </returns> 
        public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReviewerModbusInstrumentResponse_Encoding_DefaultBinary; } }

        /// <summary>
        /// Gets the xml encoded identifier for the ReviewerModbusInstrumentResponse.
        /// </summary>
        /// <returns> The xml encoded identifier for the ReviewerModbusInstrumentResponse. </returns> 
        public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReviewerModbusInstrumentResponse_Encoding_DefaultXml; } }

        /// <summary>
        /// Encodes the message body using the specified encoder.
        /// </summary>
        /// <param name="encoder"> The encoder to use. </param>
        public virtual void Encode(IEncoder encoder)
        {
            // Binary encoding is positional: the writes must match the read order in Decode and
            // the peer's layout. Moving Id ahead of the dates, for example, would shift every
            // following field. Pop must pair with Push.
            encoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");
            encoder.WriteDateTime("TimeStamp", TimeStamp);
            encoder.WriteDateTime("StartServerDateTime", StartServerDateTime);
            encoder.WriteDateTime("EndServerDateTime", EndServerDateTime);
            // The element type given here must match the type passed to ReadEncodeableArray in
            // Decode.
            encoder.WriteEncodeableArray("Groups", Groups.ToArray(), typeof(ReviewerModbusGroupResponse));
            encoder.WriteInt32("Id", Id);
            encoder.WriteInt32("RecordingTimeSpan", RecordingTimeSpan);
            encoder.WriteInt32("SampleRate", SampleRate);
            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the message body using the specified encoder.
        /// </summary>
        /// <param name="decoder"> The decoder to use. </param> 
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://vendor.example/reviewer/Types.xsd");
            TimeStamp = decoder.ReadDateTime("TimeStamp");
            StartServerDateTime = decoder.ReadDateTime("StartServerDateTime");
            EndServerDateTime = decoder.ReadDateTime("EndServerDateTime");
            // The result is converted to the element array type and then to the collection.
            // Assigning through the property turns a null result into an empty collection.
            Groups = (ReviewerModbusGroupResponseCollection)(ReviewerModbusGroupResponse[])decoder.ReadEncodeableArray("Groups", typeof(ReviewerModbusGroupResponse));
            Id = decoder.ReadInt32("Id");
            RecordingTimeSpan = decoder.ReadInt32("RecordingTimeSpan");
            SampleRate = decoder.ReadInt32("SampleRate");
            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if is equal the specified ReviewerModbusInstrumentResponse.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // "as" yields null for a null argument or another type, so those compare unequal. A
            // subclass is compared on these seven fields only.
            ReviewerModbusInstrumentResponse value = encodeable as ReviewerModbusInstrumentResponse;

            if (value == null)
            {
                return false;
            }

            // Fields are read directly rather than through the properties, so an override of a
            // property cannot change the comparison.
            if (!TypeUtils.IsEqual(m_TimeStamp, value.m_TimeStamp)) { return false; }
            if (!TypeUtils.IsEqual(m_StartServerDateTime, value.m_StartServerDateTime)) { return false; }
            if (!TypeUtils.IsEqual(m_EndServerDateTime, value.m_EndServerDateTime)) { return false; }
            if (!TypeUtils.IsEqual(m_Groups, value.m_Groups)) { return false; }
            if (!TypeUtils.IsEqual(m_Id, value.m_Id)) { return false; }
            if (!TypeUtils.IsEqual(m_RecordingTimeSpan, value.m_RecordingTimeSpan)) { return false; }
            if (!TypeUtils.IsEqual(m_SampleRate, value.m_SampleRate)) { return false; }

            return true;
        }

        /// <summary>
        /// Memberwise clone.
        /// </summary>
        /// <returns> The cloned ReviewerModbusInstrumentResponse object. </returns>
        public virtual Object Clone()
        {
            // MemberwiseClone already copies the DateTime and int fields by value and keeps the
            // runtime type.
            ReviewerModbusInstrumentResponse clone = (ReviewerModbusInstrumentResponse)this.MemberwiseClone();
            clone.m_TimeStamp = (DateTime)TypeUtils.Clone(m_TimeStamp);
            clone.m_StartServerDateTime = (DateTime)TypeUtils.Clone(m_StartServerDateTime);
            clone.m_EndServerDateTime = (DateTime)TypeUtils.Clone(m_EndServerDateTime);
            // Groups is the only reference-typed field here. The other reassignments act on values
            // that MemberwiseClone already copied.
            clone.m_Groups = (ReviewerModbusGroupResponseCollection)TypeUtils.Clone(m_Groups);
            clone.m_Id = (int)TypeUtils.Clone(m_Id);
            clone.m_RecordingTimeSpan = (int)TypeUtils.Clone(m_RecordingTimeSpan);
            clone.m_SampleRate = (int)TypeUtils.Clone(m_SampleRate);
            return clone;
        }

        #endregion
    }
}
