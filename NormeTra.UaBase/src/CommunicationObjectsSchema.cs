using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    #region TranslateBrowsePathsToNodeIdsResponseCollection Class
    #if (!OPCUA_EXCLUDE_TranslateBrowsePathsToNodeIdsResponseCollection)
    /// <summary>
    /// A collection of TranslateBrowsePathsToNodeIdsResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfTranslateBrowsePathsToNodeIdsResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "TranslateBrowsePathsToNodeIdsResponse")]
    public class TranslateBrowsePathsToNodeIdsResponseCollection : List<TranslateBrowsePathsToNodeIdsResponse>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public TranslateBrowsePathsToNodeIdsResponseCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with initial capacity.
        /// </summary>
        public TranslateBrowsePathsToNodeIdsResponseCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        public TranslateBrowsePathsToNodeIdsResponseCollection(IEnumerable<TranslateBrowsePathsToNodeIdsResponse> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator TranslateBrowsePathsToNodeIdsResponseCollection(TranslateBrowsePathsToNodeIdsResponse[] values)
        {
            if (values != null)
            {
                return new TranslateBrowsePathsToNodeIdsResponseCollection(values);
            }

            return new TranslateBrowsePathsToNodeIdsResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator TranslateBrowsePathsToNodeIdsResponse[](TranslateBrowsePathsToNodeIdsResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            TranslateBrowsePathsToNodeIdsResponseCollection clone = new TranslateBrowsePathsToNodeIdsResponseCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((TranslateBrowsePathsToNodeIdsResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region UnregisterNodesRequestCollection Class
    #if (!OPCUA_EXCLUDE_UnregisterNodesRequestCollection)
    /// <summary>
    /// A collection of UnregisterNodesRequest objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUnregisterNodesRequest", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UnregisterNodesRequest")]
    public class UnregisterNodesRequestCollection : List<UnregisterNodesRequest>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public UnregisterNodesRequestCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with initial capacity.
        /// </summary>
        public UnregisterNodesRequestCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        public UnregisterNodesRequestCollection(IEnumerable<UnregisterNodesRequest> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator UnregisterNodesRequestCollection(UnregisterNodesRequest[] values)
        {
            if (values != null)
            {
                return new UnregisterNodesRequestCollection(values);
            }

            return new UnregisterNodesRequestCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator UnregisterNodesRequest[](UnregisterNodesRequestCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            UnregisterNodesRequestCollection clone = new UnregisterNodesRequestCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((UnregisterNodesRequest)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion

    #region UnregisterNodesResponse Class
    #if (!OPCUA_EXCLUDE_UnregisterNodesResponse)
    /// <summary>
    /// Unregisters one or more previously registered nodes.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class UnregisterNodesResponse : IEncodeable, ICloneable
    #if (!OPCUA_EXCLUDE_IServiceResponse)
    , IServiceResponse
    #endif
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public UnregisterNodesResponse()
        {
            Initialize();
        }

        /// <summary>
        /// Called when the object is constructed during deserialization.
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
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Common parameters for all responses.
        /// </summary>
        [DataMember(Name="ResponseHeader", IsRequired=false, Order=1)]
        public ResponseHeader ResponseHeader
        {
            get { return m_responseHeader; }
            set { m_responseHeader = value; }
        }
        #endregion

        #region IEncodeable Members
        /// <summary>
        /// The id of the type encoded in the NodeId format for binary or text.
        /// </summary>
        public virtual ExpandedNodeId TypeId => DataTypeIds.UnregisterNodesResponse;

        /// <summary>
        /// The id used to identify the NodeId the encoder supplied by the serialization layer.
        /// </summary>
        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.UnregisterNodesResponse_Encoding_DefaultBinary;

        /// <summary>
        /// The id of the XML encoding of the object.
        /// </summary>
        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.UnregisterNodesResponse_Encoding_DefaultXml;

        /// <summary>
        /// Encodes the object with the encoder.
        /// </summary>
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));

            encoder.PopNamespace();
        }

        /// <summary>
        /// Decodes the object with the decoder.
        /// </summary>
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");
            ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the specified object is equal.
        /// </summary>
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            UnregisterNodesResponse value = encodeable as UnregisterNodesResponse;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;

            return true;
        }

        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        public virtual object Clone()
        {
            UnregisterNodesResponse clone = (UnregisterNodesResponse)base.MemberwiseClone();
            clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
            return clone;
        }
        #endregion

        #region Private Fields
        private ResponseHeader m_responseHeader;
        #endregion
    }
    #endif
    #endregion

    #region UnregisterNodesResponseCollection Class
    #if (!OPCUA_EXCLUDE_UnregisterNodesResponseCollection)
    /// <summary>
    /// A collection of UnregisterNodesResponse objects.
    /// </summary>
    [CollectionDataContract(Name = "ListOfUnregisterNodesResponse", Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd", ItemName = "UnregisterNodesResponse")]
    public class UnregisterNodesResponseCollection : List<UnregisterNodesResponse>, ICloneable
    {
        #region Public Methods
        /// <summary>
        /// Initializes an empty collection.
        /// </summary>
        public UnregisterNodesResponseCollection() {}
        
        /// <summary>
        /// Initializes an empty collection with initial capacity.
        /// </summary>
        public UnregisterNodesResponseCollection(int capacity) : base(capacity) { }

        /// <summary>
        /// Initializes the collection from another collection.
        /// </summary>
        public UnregisterNodesResponseCollection(IEnumerable<UnregisterNodesResponse> collection) : base(collection) { }

        /// <summary>
        /// Converts an array to a collection.
        /// </summary>
        public static implicit operator UnregisterNodesResponseCollection(UnregisterNodesResponse[] values)
        {
            if (values != null)
            {
                return new UnregisterNodesResponseCollection(values);
            }

            return new UnregisterNodesResponseCollection();
        }

        /// <summary>
        /// Converts a collection to an array.
        /// </summary>
        public static explicit operator UnregisterNodesResponse[](UnregisterNodesResponseCollection values)
        {
            if (values != null)
            {
                return values.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Creates a deep copy of the collection.
        /// </summary>
        public object Clone()
        {
            UnregisterNodesResponseCollection clone = new UnregisterNodesResponseCollection(this.Count);

            for (int ii = 0; ii < Count; ii++)
            {
                clone.Add((UnregisterNodesResponse)TypeUtils.Clone(this[ii]));
            }

            return clone;
        }
        #endregion
    }
    #endif
    #endregion
}
