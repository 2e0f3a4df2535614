using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region MethodNode Class
    /// <summary>
    /// A method node in the address space.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class MethodNode : InstanceNode
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public MethodNode()
        {
            // NodeClass is fixed to Method here and again during DataContract deserialization,
            // which skips constructors.
            Initialize();
        }

        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Without this, a deserialized MethodNode would carry whatever NodeClass the base
            // default is.
            NodeClass = NodeClass.Method;
            m_executable = false;
            m_userExecutable = false;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether the method can be called.
        /// </summary>
        [DataMember(Name = "Executable", IsRequired = false, Order = 1)]
        public bool Executable
        {
            get { return m_executable; }
            set { m_executable = value; }
        }

        /// <summary>
        /// Whether the current user can call the method.
        /// </summary>
        [DataMember(Name = "UserExecutable", IsRequired = false, Order = 2)]
        public bool UserExecutable
        {
            get { return m_userExecutable; }
            set { m_userExecutable = value; }
        }


        /// <summary>
        /// The method declared by the type definition that this method implements.
        /// </summary>
        public NodeId MethodDeclarationId { get; set; }

        /// <summary cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId => DataTypeIds.MethodNode;

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.MethodNode_Encoding_DefaultBinary;

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.MethodNode_Encoding_DefaultXml;
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.Encode" />
        public override void Encode(IEncoder encoder)
        {
            // Base node fields are written first. Decode reads in the same order and must stay
            // aligned with this.
            base.Encode(encoder);

            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteBoolean("Executable", Executable);
            encoder.WriteBoolean("UserExecutable", UserExecutable);

            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace(Namespaces.OpcUaXsd);

            Executable = decoder.ReadBoolean("Executable");
            UserExecutable = decoder.ReadBoolean("UserExecutable");

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            MethodNode value = encodeable as MethodNode;

            // A different type, or a mismatch in any base field, ends the comparison before the
            // method flags are checked.
            if (value == null || !base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_executable, value.m_executable)) return false;
            if (!TypeUtils.IsEqual(m_userExecutable, value.m_userExecutable)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public override object Clone()
        {
            MethodNode clone = (MethodNode)base.Clone();


            return clone;
        }
        #endregion

        #region Attribute Access
        /// <summary>
        /// Returns true if the node has the attribute.
        /// </summary>
        public override bool HasAttribute(uint attributeId)
        {
            // Only Executable and UserExecutable are added here. Every other attribute id is
            // answered by the base node.
            switch (attributeId)
            {
                case Attributes.Executable:
                case Attributes.UserExecutable:
                    return true;
            }

            return base.HasAttribute(attributeId);
        }

        /// <summary>
        /// Reads an attribute of the node.
        /// </summary>
        public override StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
        {
            // The value starts as Null, so callers see an empty Variant unless a case or the base
            // assigns one.
            value = Variant.Null;

            switch (attributeId)
            {
                // Both flags are returned as Boolean scalars with explicit type info.
                case Attributes.Executable: { value = new Variant(Executable, TypeInfo.Scalars.Boolean); break; }
                case Attributes.UserExecutable: { value = new Variant(UserExecutable, TypeInfo.Scalars.Boolean); break; }
                default: { return base.Read(locales, attributeId, messageEncoding, out value); }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Writes an attribute of the node; a value of the wrong type is refused with
        /// BadTypeMismatch.
        /// </summary>
        public override StatusCode Write(uint attributeId, object value)
        {
            switch (attributeId)
            {
                case Attributes.Executable:
                {
                    // The type is checked before the cast, because unboxing a non-bool would throw
                    // InvalidCastException instead of returning a status.
                    if (!(value is bool)) return StatusCodes.BadTypeMismatch;
                    Executable = (bool)value;
                    break;
                }

                case Attributes.UserExecutable:
                {
                    if (!(value is bool)) return StatusCodes.BadTypeMismatch;
                    UserExecutable = (bool)value;
                    break;
                }

            }

            // Attribute ids not handled above are passed to the base node unchanged.
            return base.Write(attributeId, value);
        }
        #endregion

        #region Private Fields
        private bool m_executable;
        private bool m_userExecutable;
        #endregion
    }
    #endregion
}
