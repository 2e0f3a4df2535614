/*
 * Holds the three parts of a subscription-transfer reply (a response header, a collection of
 * transfer results and a collection of diagnostic infos) and moves them to and from an encoder or
 * decoder in a fixed order. The constructor and the OnDeserializing hook both call Initialize, so
 * every field starts non-null. The Results and DiagnosticInfos setters keep that rule by swapping
 * null for an empty collection, while ResponseHeader accepts null as given. Encode and Decode must
 * visit the fields in the same order under the same namespace. IsEqual and Clone work field by
 * field.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.Diagnostics.CodeAnalysis;
using NormeTra.UaBase;

namespace NormeTra.UaBase
{
	#region TransferSubscriptionsResponse Class
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
	public class TransferSubscriptionsResponse : IEncodeable, ICloneable, IServiceResponse
	{
        #region Private Fields
        private ResponseHeader m_responseHeader;
        private TransferResultCollection m_results;
        private DiagnosticInfoCollection m_diagnosticInfos;
        #endregion

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public TransferSubscriptionsResponse()
        {
            Initialize();
        }

        /// <summary>
        /// The data contract serializer does not run constructors, so this hook sets the defaults
        /// before any member is read in.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
			m_responseHeader = new ResponseHeader();
			m_results = new TransferResultCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
        }
        #endregion

        #region Public Properties

		[DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
		public ResponseHeader ResponseHeader
        {
			get { return m_responseHeader; }
            set { m_responseHeader = value; }
        }

		[DataMember(Name = "Results", IsRequired = false, Order = 2)]
		public TransferResultCollection Results
        {
			get { return m_results; }
            // Null is replaced by an empty collection, so Encode's Results.ToArray() and any
            // caller can rely on a non-null value.
            set { m_results = value; if (value == null){m_results = new TransferResultCollection();} }
        }

		[DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 3)]
		public DiagnosticInfoCollection DiagnosticInfos
        {
			get { return m_diagnosticInfos; }
            set { m_diagnosticInfos = value; if (value == null){m_diagnosticInfos = new DiagnosticInfoCollection();} }
        }
        #endregion
        #region IEncodeable Members

        /// <summary>
        /// Gets the data type id.
        /// </summary>
        public virtual ExpandedNodeId TypeId => DataTypeIds.TransferSubscriptionsResponse;

        /// <summary>
        /// Gets the binary encoding id for the instance.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.TransferSubscriptionsResponse_Encoding_DefaultBinary;

        /// <summary>
        /// Gets the XML encoding id for the instance.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.TransferSubscriptionsResponse_Encoding_DefaultXml;

        /// <summary>
        /// Encodes the object.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
		{
            // Every field name below is written under this namespace, and the matching
            // PopNamespace must follow once all three fields are written.
            encoder.PushNamespace(Namespaces.OpcUaXsd);
			encoder.WriteEncodeable("ResponseHeader", this.ResponseHeader, typeof(ResponseHeader));
			// The collection is copied to an array because WriteEncodeableArray takes an array,
			// and an empty collection writes an empty array.
			encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(TransferResult));
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
		{
            decoder.PushNamespace(Namespaces.OpcUaXsd);
			this.ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			// The result goes through the Results setter, so a null coming back from the decoder
			// still leaves an empty collection.
			Results = (TransferResultCollection)(TransferResult[])decoder.ReadEncodeableArray("Results", typeof(TransferResult));
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

            // This must pair with the push above so the decoder's namespace stack is balanced for
            // whatever is read next.
            decoder.PopNamespace();
        }

        /// <summary>
        /// Returns true if the objects is equal to the encodeable.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            // The same reference is equal at once, which skips comparing the three fields.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            TransferSubscriptionsResponse value = encodeable as TransferSubscriptionsResponse;
            if (value == null)
            {
                return false;
            }
			// The fields are compared in order, and the first one that differs returns false.
			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) { return false; }
			if (!TypeUtils.IsEqual(m_results, value.m_results)) { return false; }
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) { return false; }

            return true;
        }

        /// <summary>
        /// Deep clones the object.
        /// </summary>
        public virtual object Clone()
        {
			// MemberwiseClone gives a shallow copy of the whole object, including any fields a
			// subclass adds. The three fields are then replaced with deep copies, so the clone
			// shares no header or collection with the original.
			TransferSubscriptionsResponse clone = (TransferSubscriptionsResponse)base.MemberwiseClone();
			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_results = (TransferResultCollection)TypeUtils.Clone(m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);

            return clone;
        }
        #endregion
	}
	#endregion
}
