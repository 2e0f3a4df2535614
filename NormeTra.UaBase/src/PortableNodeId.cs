using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region PortableNodeId Class
    #if (!OPCUA_EXCLUDE_PortableNodeId)
    /// <summary>
    /// A structure that contains a portable NodeId.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class PortableNodeId : IEncodeable, ICloneable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public PortableNodeId()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes the object during deserialization.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }
        
        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {            
            m_namespaceUri = null;
            m_identifier = null;
        }
        #endregion

        #region IEncodeable Members
        /// <remarks />
        public virtual ExpandedNodeId TypeId
        {
            get { return DataTypeIds.PortableNodeId; }
        }

        /// <remarks />
        public virtual ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.PortableNodeId_Encoding_DefaultBinary; }
        }

        /// <remarks />
        public virtual ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.PortableNodeId_Encoding_DefaultXml; }
        }

        /// <remarks />
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteString("NamespaceUri", NamespaceUri);
            encoder.WriteNodeId("Identifier", Identifier);

            encoder.PopNamespace();
        }

        /// <remarks />
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            NamespaceUri = decoder.ReadString("NamespaceUri");
            Identifier = decoder.ReadNodeId("Identifier");

            decoder.PopNamespace();
        }

        /// <remarks />
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            PortableNodeId value = encodeable as PortableNodeId;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_namespaceUri, value.m_namespaceUri)) return false;
            if (!TypeUtils.IsEqual(m_identifier, value.m_identifier)) return false;

            return true;
        }
        #endregion


        #region ICloneable Members
        /// <summary>
        /// Creates a deep copy of the object.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public virtual object Clone()
        {
            PortableNodeId clone = (PortableNodeId)this.MemberwiseClone();

            clone.m_namespaceUri = (string)TypeUtils.Clone(this.m_namespaceUri);
            clone.m_identifier = (NodeId)TypeUtils.Clone(this.m_identifier);

            return clone;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// If the node id refers to a portable entity this attribute specifies the namespace uri.
        /// </summary>
        [DataMember(Name="NamespaceUri", IsRequired=false, Order=1)]
        public string NamespaceUri
        {
            get { return m_namespaceUri;  }
            set { m_namespaceUri= value;  }
        }
        
        /// <summary>
        /// If the node id identifies an entity inside a portable collection a node id which uniquely identifies the entity within a collection.
        /// </summary>
        [DataMember(Name="Identifier", IsRequired=false, Order=2)]
        public NodeId Identifier
        {
            get { return m_identifier;  }
            set { m_identifier= value;  }
        }
        #endregion
        
        #region Private Fields
        private string m_namespaceUri;
        private NodeId m_identifier;
        #endregion
    }

    #endif
    #endregion
}
