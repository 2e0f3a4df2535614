using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    #region ReferenceTypeNode Class
    /// <summary>
    /// A reference type node in the address space.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class ReferenceTypeNode : TypeNode
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public ReferenceTypeNode()
        {
            Initialize();
        }

        /// <summary>
        /// DataContract deserialization creates the object without running a constructor. This hook
        /// sets NodeClass and the defaults before any member is read.
        /// </summary>
        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            NodeClass = NodeClass.ReferenceType;
            m_isAbstract = false;
            m_symmetric = false;
            // InverseName may stay null, and Read then returns null unless a translation matches.
            m_inverseName = null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether the type is abstract.
        /// </summary>
        [DataMember(Name = "IsAbstract", IsRequired = false, Order = 1)]
        public bool IsAbstract
        {
            get { return m_isAbstract; }
            set { m_isAbstract = value; }
        }

        /// <summary>
        /// Whether the reference means the same in both directions.
        /// </summary>
        [DataMember(Name = "Symmetric", IsRequired = false, Order = 2)]
        public bool Symmetric
        {
            get { return m_symmetric; }
            set { m_symmetric = value; }
        }

        /// <summary>
        /// The name of the reference seen from the target.
        /// </summary>
        [DataMember(Name = "InverseName", IsRequired = false, Order = 3)]
        public LocalizedText InverseName
        {
            get { return m_inverseName; }
            set { m_inverseName = value; }
        }


        /// <summary>
        /// The inverse name in other locales.
        /// </summary>
        public List<LocalizedText> InverseNameTranslations { get; set; }

        /// <summary cref="IEncodeable.TypeId" />
        public override ExpandedNodeId TypeId => DataTypeIds.ReferenceTypeNode;

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public override ExpandedNodeId BinaryEncodingId => ObjectIds.ReferenceTypeNode_Encoding_DefaultBinary;

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public override ExpandedNodeId XmlEncodingId => ObjectIds.ReferenceTypeNode_Encoding_DefaultXml;
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.Encode" />
        public override void Encode(IEncoder encoder)
        {
            // Base fields are written first. Decode must read IsAbstract, Symmetric and
            // InverseName in this same order, because a binary stream carries no field names.
            base.Encode(encoder);

            // Field names resolve in the OpcUaXsd namespace. Each push needs its matching pop so
            // the caller's namespace is restored.
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteBoolean("IsAbstract", IsAbstract);
            encoder.WriteBoolean("Symmetric", Symmetric);
            encoder.WriteLocalizedText("InverseName", InverseName);

            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public override void Decode(IDecoder decoder)
        {
            base.Decode(decoder);

            decoder.PushNamespace(Namespaces.OpcUaXsd);

            IsAbstract = decoder.ReadBoolean("IsAbstract");
            Symmetric = decoder.ReadBoolean("Symmetric");
            InverseName = decoder.ReadLocalizedText("InverseName");

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public override bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            // A null argument or one that is not a ReferenceTypeNode gives null here and so false.
            // An instance of a subclass still passes.
            ReferenceTypeNode value = encodeable as ReferenceTypeNode;

            if (value == null || !base.IsEqual(encodeable))
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_isAbstract, value.m_isAbstract)) return false;
            if (!TypeUtils.IsEqual(m_symmetric, value.m_symmetric)) return false;
            if (!TypeUtils.IsEqual(m_inverseName, value.m_inverseName)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public override object Clone()
        {
            ReferenceTypeNode clone = (ReferenceTypeNode)base.Clone();

            clone.m_inverseName = (LocalizedText)TypeUtils.Clone(m_inverseName);

            return clone;
        }
        #endregion

        #region Attribute Access
        /// <summary>
        /// Returns true if the node has the attribute.
        /// </summary>
        public override bool HasAttribute(uint attributeId)
        {
            switch (attributeId)
            {
                case Attributes.IsAbstract:
                case Attributes.Symmetric:
                case Attributes.InverseName:
                    return true;
            }

            return base.HasAttribute(attributeId);
        }

        /// <summary>
        /// Reads an attribute of the node.
        /// </summary>
        public override StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
        {
            value = Variant.Null;

            switch (attributeId)
            {
                case Attributes.IsAbstract: { value = new Variant(IsAbstract, TypeInfo.Scalars.Boolean); break; }
                case Attributes.Symmetric: { value = new Variant(Symmetric, TypeInfo.Scalars.Boolean); break; }
                // The requested locales choose a translation. Without a match the stored
                // InverseName is returned.
                case Attributes.InverseName: { value = new Variant(TranslateInverseName(locales), TypeInfo.Scalars.LocalizedText); break; }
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
                case Attributes.IsAbstract:
                {
                    // The check is on the exact boxed type, so an int 1 is refused with
                    // BadTypeMismatch rather than converted.
                    if (!(value is bool)) return StatusCodes.BadTypeMismatch;
                    IsAbstract = (bool)value;
                    break;
                }

                case Attributes.Symmetric:
                {
                    if (!(value is bool)) return StatusCodes.BadTypeMismatch;
                    Symmetric = (bool)value;
                    break;
                }

                case Attributes.InverseName:
                {
                    // Null is accepted and clears the inverse name. Any value that is not a
                    // LocalizedText is refused.
                    if (value != null && !(value is LocalizedText)) return StatusCodes.BadTypeMismatch;
                    InverseName = (LocalizedText)value;
                    // The old translations belong to the previous name. Dropping them keeps Read
                    // from returning a translation of a name that was replaced.
                    InverseNameTranslations = null;
                    break;
                }

            }

            return base.Write(attributeId, value);
        }

        /// <summary>
        /// Returns the inverse name in the first requested locale that has a translation.
        /// </summary>
        private LocalizedText TranslateInverseName(IList<string> locales)
        {
            // With no requested locales or no translations, the plain InverseName is returned.
            if (locales != null && InverseNameTranslations != null)
            {
                // Requested locales are tried in the caller's order, so that order wins over the
                // list order. For example, locales ["fr", "de"] with translations [de, fr] return
                // the fr translation.
                foreach (string locale in locales)
                {
                    foreach (LocalizedText translation in InverseNameTranslations)
                    {
                        // The match is whole and case-insensitive, so "DE" matches "de" but "de"
                        // does not match "de-DE". Null translations and null or empty requested
                        // locales are skipped.
                        if (translation != null && !String.IsNullOrEmpty(locale) && String.Equals(translation.Locale, locale, StringComparison.OrdinalIgnoreCase))
                        {
                            return translation;
                        }
                    }
                }
            }

            // This may be null when no inverse name was set.
            return InverseName;
        }
        #endregion

        #region Private Fields
        private bool m_isAbstract;
        private bool m_symmetric;
        private LocalizedText m_inverseName;
        #endregion
    }
    #endregion
}
