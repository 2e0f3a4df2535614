/*
 * Holds the reply to an AddNodes call: a response header, a collection of AddNodesResult values
 * and a collection of diagnostic infos. Both the constructor and data contract deserialization run
 * Initialize, so the three fields start non-null. Encode and Decode handle the fields in the same
 * fixed order within the Types.xsd namespace, so any change to one must be matched in the other.
 * IsEqual and Clone work field by field through TypeUtils.
 */
using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <remarks/>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class AddNodesResponse : IEncodeable, ICloneable, IServiceResponse
    {
        #region Constructors

        /// <remarks/>
        public AddNodesResponse()
        {
            Initialize();
        }

        /// <remarks/>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            // The data contract serializer does not run the constructor, so this hook gives the
            // fields their defaults before members are read in.
            Initialize();
        }

        /// <remarks/>
        private void Initialize()
        {
            m_responseHeader = new ResponseHeader();
            m_results = new AddNodesResultCollection();
            m_diagnosticInfos = new DiagnosticInfoCollection();
        }
        #endregion

        #region Public Properties

        /// <remarks/>
        [DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
        public ResponseHeader ResponseHeader
        {
            get { return m_responseHeader; }
            set { m_responseHeader = value; }
        }
        
        /// <remarks/>
        [DataMember(Name = "Results", IsRequired = false, Order = 2)]
        public AddNodesResultCollection Results
        {
            get { return m_results; }

            set 
            {
                m_results = value;

                // Assigning null stores a new empty collection instead, so readers of Results and
                // Encode never see null here; the ResponseHeader setter has no such substitution.
                if (value == null)
                {
                    m_results = new AddNodesResultCollection();
                }
            }
        }
        
        /// <remarks/>
        [DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 3)]
        public DiagnosticInfoCollection DiagnosticInfos
        {
            get { return m_diagnosticInfos; }

            set 
            {
                m_diagnosticInfos = value;

                // Same null-to-empty rule as Results.
                if (value == null)
                {
                    m_diagnosticInfos = new DiagnosticInfoCollection();
                }
            }
        }
        
        #endregion

        #region IEncodeable Members

        /// <remarks/>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.AddNodesResponse; }
        }

        /// <remarks/>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.AddNodesResponse_Encoding_DefaultBinary; }
        }

        /// <remarks/>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.AddNodesResponse_Encoding_DefaultXml; }
        }

        /// <remarks/>
        public virtual void Encode(IEncoder encoder)
        {
            // Field names are written relative to this namespace; the PopNamespace after the last
            // field restores the encoder's previous one.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            // The collection is passed as an array together with AddNodesResult as the element
            // type the encoder writes each item as.
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(AddNodesResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

            encoder.PopNamespace();
        }

        /// <remarks/>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            // Reads follow the order Encode writes: header, then Results, then DiagnosticInfos.
            ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
            // The decoded array is cast to AddNodesResult[] and then converted to the collection
            // type; if that yields null, the Results setter substitutes an empty collection.
            Results = (AddNodesResultCollection)(AddNodesResult[])decoder.ReadEncodeableArray("Results", typeof(AddNodesResult));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

            decoder.PopNamespace();
        }

        /// <remarks/>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // The as cast makes null or any other type unequal; an instance of a subclass still
            // passes this check.
            AddNodesResponse value = encodeable as AddNodesResponse;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
            if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
            if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;

            return true;
        }

        /// <remarks/>
        public virtual object Clone()
        {
            // MemberwiseClone copies the field references, and the next lines replace each one, so
            // the copy's fields come from TypeUtils.Clone rather than from the original's
            // references.
            AddNodesResponse clone = (AddNodesResponse)this.MemberwiseClone();

            clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
            clone.m_results = (AddNodesResultCollection)TypeUtils.Clone(m_results);
            clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);
            
            return clone;
        }
        #endregion

        #region Private Fields
        private ResponseHeader m_responseHeader;
        private AddNodesResultCollection m_results;
        private DiagnosticInfoCollection m_diagnosticInfos;
        #endregion
    }
}
