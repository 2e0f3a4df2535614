using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region InstanceNode Class
    /// <summary>
    /// A base class for InstanceNode types.
    /// </summary>
    [DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public class InstanceNode : Node
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public InstanceNode()
        {
            Initialize();
        }
        #endregion

        #region Initialize Functions
        /// <summary>
        /// Sets private members to default values.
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
        }
        #endregion

        #region Public Members
        /// <summary>
        /// An identifier for the type of structure that should be used when encoding this DataType as a Variant.
        /// </summary>
        public override ExpandedNodeId TypeId
        {
            get { return DataTypeIds.InstanceNode; }
        }

        /// <summary>
        /// An identifier for the DataType's binary encoding node.
        /// </summary>
        public override ExpandedNodeId BinaryEncodingId
        {
            get { return ObjectIds.InstanceNode_Encoding_DefaultBinary; }
        }

        /// <summary>
        /// An identifier for the DataType's XML encoding node.
        /// </summary>
        public override ExpandedNodeId XmlEncodingId
        {
            get { return ObjectIds.InstanceNode_Encoding_DefaultXml; }
        }

        /// <summary>
        /// Writes the object to the encoder.
        /// </summary>
        public override void Encode(IEncoder encoder)
        {
            base.Encode(encoder);

            encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            encoder.PopNamespace();
        }

        /// <summary>
        /// Reads the Attributes to the decoder.
        /// </summary>
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

            decoder.PopNamespace();
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            InstanceNode value = encodeable as InstanceNode;

            if (value == null)
            {
                return false;
            }

            if (!base.IsEqual(encodeable))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Deep clones the object.
        /// </summary>
        public override object Clone()
        {
            return (InstanceNode)base.Clone();
        }
        #endregion

        #region Add Other Attributes
        /// <summary>
        /// The ID of the parent node containing this instance.
        /// </summary>
        public NodeId ParentNodeId{
            get;
            set;
        }

        /// <summary>
        /// The ID of the type node.
        /// </summary>
        public NodeId TypeDefinitionId
        {
            get;
            set;
        }

        /// <summary>
        /// The ID of the modelling rule.
        /// </summary>
        public NodeId ModellingRuleId
        {
            get;
            set;
        }
        #endregion
    }
    #endregion
}
