using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region CallResponse Class
    /// <summary>
    /// A response to a Call service.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class CallResponse : IEncodeable, ICloneable, IServiceResponse
    {
        #region Constructors
        /// <summary>
        /// The defalt constructor.
        /// </summary>
        public CallResponse() 
        {
            Initialize();
        }

        /// <summary>
        /// The data contract serializer skips constructors, so this hook restores the defaults;
        /// members missing from the payload (none is required) then stay empty rather than null.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }
        
        /// <summary>
        /// Shared by the constructor and deserialization so both start from the same state: a fresh
        /// header and two empty collections.
        /// </summary>
        private void Initialize()
        {
            m_responseHeader = new ResponseHeader();
            m_results = new CallMethodResultCollection();
            m_diagnosticInfos = new DiagnosticInfoCollection();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the ResponseHeader for the CallResponse
        /// </summary>
        [DataMember(Name = "ResponseHeader", IsRequired=false, Order = 1)]
        public ResponseHeader ResponseHeader
        {
            get { return m_responseHeader;  }
            // Unlike the collections, the header may be set to null; nothing here replaces it.
            set { m_responseHeader = value; }
        }

        /// <summary>
        /// Gets or sets the Results for the CallResponse
        /// </summary>
        [DataMember(Name = "Results", IsRequired=false, Order = 2)]
        public CallMethodResultCollection Results
        {
            get { return m_results;  }
            set 
            { 
                // Null is replaced with an empty collection, so Results is never null; Encode
                // relies on this when it calls ToArray without a check.
                m_results = value;

                if (value == null)
                {
                    m_results = new CallMethodResultCollection();
                }
            }
        }

        /// <summary>
        /// Gets or sets the DiagnosticInfos for the CallResponse
        /// </summary>
        [DataMember(Name = "DiagnosticInfos", IsRequired=false, Order = 3)]
        public DiagnosticInfoCollection DiagnosticInfos
        {
            get { return m_diagnosticInfos;  }
            set 
            { 
                // Same rule as Results: DiagnosticInfos is never null after any assignment.
                m_diagnosticInfos = value;

                if (value == null)
                {
                    m_diagnosticInfos = new DiagnosticInfoCollection();
                }
            }
        }
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// Gets or sets the type id for the encodeable.
        /// </summary>
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.CallResponse; }
        }

        /// <summary>
        /// Gets or sets the binary encoding id for the encoadbles.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.CallResponse_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// Gets or sets the XML encoding id for the encodeable.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.CallResponse_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Encodes the encodeable object in a stream.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        public virtual void Encode(IEncoder encoder)
        {
            // Fields are written in the same order Decode reads them, matching the data member
            // Order values 1 to 3; the binary form carries no names, so reordering either side
            // breaks decoding.
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
            // ToArray hands over a snapshot of the element references; the results themselves are
            // not copied.
            encoder.WriteEncodeableArray("Results", Results.ToArray(), typeof(CallMethodResult));
            encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the encodeable object from a stream.
        /// </summary>
        /// <param name="decoder">The decoder.</param>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
            // The returned array is cast and then converted implicitly, so a null array arrives as
            // an empty collection.
            Results = (CallMethodResult[])decoder.ReadEncodeableArray("Results", typeof(CallMethodResult));
            DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Checks if the encodeable object is equal.
        /// </summary>
        /// <param name="encodeable">The encodeable object.</param>
        /// <returns>True, if the object is equal.</returns>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            // The same instance is equal without comparing members; a null or a different type
            // then yields false.
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            CallResponse value = encodeable as CallResponse;

            if (value == null)
            {
                return false;
            }

            // Members are compared in field order, and the first mismatch returns false.
            if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
            if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
            if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;

            return true;
        }

        /// <summary>
        /// Creates a copy of the encodeable.
        /// </summary>
        public virtual object Clone()
        {
            // MemberwiseClone keeps the runtime type and copies any fields a derived class adds;
            // the three fields below are then replaced so the copy shares no header or collection
            // with the original.
            CallResponse clone = (CallResponse)base.MemberwiseClone();
			
            clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(this.m_responseHeader);
            clone.m_results = (CallMethodResultCollection)TypeUtils.Clone(this.m_results);
            clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(this.m_diagnosticInfos);

			return clone;
        }
        #endregion

        /// <summary>
        /// IsEqual and Clone use these fields directly, bypassing the null-replacing setters.
        /// </summary>
        private ResponseHeader m_responseHeader;
        private CallMethodResultCollection m_results;
        private DiagnosticInfoCollection m_diagnosticInfos;
    }
    #endregion

    #region CallResponseCollection Class
    /// <summary>
    /// A collection of CallResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfCallResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "CallResponse")]
    public class CallResponseCollection : System.Collections.Generic.List<CallResponse>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public CallResponseCollection() { }

        /// <summary>
        /// Initializes an empty collection with the specified capacity.
        /// </summary>
        /// <param name="capacity">The initial capacity of the collection.</param>
        public CallResponseCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        /// <param name="collection">The collection to copy into this collection.</param>
        public CallResponseCollection(System.Collections.Generic.IEnumerable<CallResponse> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        /// <param name="values">The array to convert.</param>
        /// <returns>The collection.</returns>
        public static implicit operator CallResponseCollection(CallResponse[] values)
        {
            // A null array yields an empty collection, matching how CallResponse keeps its own
            // collections non-null.
            if (values != null)
            {
                return new CallResponseCollection(values);
            }

            return new CallResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        /// <param name="values">The collection to convert.</param>
        /// <returns>The array.</returns>
        public static explicit operator CallResponse[](CallResponseCollection values)
        {
            // A null collection converts to a null array, so null only survives in this direction.
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        /// <returns>A deep copy of the collection.</returns>
        public object Clone()
        {
            CallResponseCollection clone = new CallResponseCollection(this.Count);

            for (int ii = 0; ii < this.Count; ii++)
            {                
                // Elements are cloned one by one rather than sharing references, preserving order.
                clone.Add((CallResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endregion
}
