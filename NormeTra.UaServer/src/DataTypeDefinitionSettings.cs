using System;
using System.Xml;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A structured data type definition that provides the settings used to create the type.
    /// </summary>
    public class GenericStructuredDataTypeDefinitionSettings : GenericStructuredDataTypeDefinition, IStructureDefinitionSettings, IDataTypeDefinitionSettings
    {
        /// <summary>
        /// Creates a new structured data type based on a specified type.
        /// </summary>
        public GenericStructuredDataTypeDefinitionSettings CreateSubtype(
            string name,
            NodeId dataTypeId)
        {
            // Both arguments are required; the subtype gets no default name or id, so a missing
            // value fails here rather than later during encoding.
            if (name == null) throw new ArgumentNullException(nameof(name));
            if (dataTypeId == null) throw new ArgumentNullException(nameof(dataTypeId));

            GenericStructuredDataTypeDefinitionSettings subtype = new GenericStructuredDataTypeDefinitionSettings();

            subtype.Name = name;
            subtype.DataTypeId = dataTypeId;
            // The subtype keeps a reference to this definition, so SuperTypeId on the subtype
            // reports this type's DataTypeId rather than Structure or Union.
            subtype.SuperType = this;
            // The subtype inherits the structure kind, so a union stays a union and its
            // SuperTypeId fallback matches the parent's.
            subtype.StructureType = StructureType;

            // The parent's fields are copied first, in their order, so fields added to the subtype
            // later come after the inherited ones.
            foreach (GenericStructureField field in Fields)
            {
                subtype.AddField(field);
            }

            return subtype;
        }

        #region IStructureDefinitionSettings Members

        /// <summary>
        /// The structure type.
        /// </summary>
        public StructureType Type => StructureType;

        /// <summary>
        /// The type id of the super structure.
        /// </summary>
        public NodeId SuperTypeId
        {
            get
            {
                // An explicit super type takes precedence; the fallback below applies only to a
                // root definition.
                if (SuperType != null)
                {
                    return SuperType.DataTypeId;
                }

                // With no super type, unions derive from Union and every other structure kind
                // derives from Structure.
                switch (StructureType)
                {
                    case StructureType.Union:
                    case StructureType.UnionWithSubtypedValues:
                        {
                            return DataTypeIds.Union;
                        }
                    default:
                        {
                            return DataTypeIds.Structure;
                        }
                }
            }
            set
            {
                // The id follows SuperType and can't be stored, so the setter only checks it. A
                // matching value is accepted, and without a super type any value is ignored.
                if (SuperType != null)
                {
                    if (SuperType.DataTypeId != value)
                    {
                        throw new ArgumentException("SuperTypeId not correct");
                    }
                }
            }
        }

        /// <summary>
        /// The DataType node with the details of the type.
        /// </summary>
        public DataTypeNode DataTypeNode
        {
            get;
            set;
        }
        
        /// <summary>
        /// The fields in the structure/union.
        /// </summary>
        StructureFieldDataSettingsCollection IStructureDefinitionSettings.Fields
        {
            get
            {
                // A new collection is built on every read, so adding to the returned collection
                // does not change this definition's fields.
                StructureFieldDataSettingsCollection fields = new StructureFieldDataSettingsCollection();

                foreach (GenericStructureField field in Fields)
                {
                    fields.Add(field);
                }

                return fields;
            }
        }

        /// <summary>
        /// The id used to identify the binary encoding of the instance.
        /// </summary>
        NodeId IStructureDefinitionSettings.BinaryEncodingId
        {
            get { return BinaryEncodingId; }
        }
        
        /// <summary>
        /// The id used to identify the XML encoding of the instance.
        /// </summary>
        NodeId IStructureDefinitionSettings.XmlEncodingId
        {
            get { return XmlEncodingId; }
        }
        
        /// <summary>
        /// Creates an instance of an extension object to encode the settings.
        /// </summary>
        public ExtensionObject ToExtensionObject(RequestEncoding messageEncoding)
        {
            #region Convert Field Definitions

            var fields = new StructureFieldDataTypeCollection();

            foreach (GenericStructureField field in Fields)
            {
                fields.Add(field);
            }

            #endregion

            // The binary encoding id is the default. It is replaced only for XML or JSON requests,
            // so any other encoding value falls back to binary.
            NodeId defaultEncodingId = BinaryEncodingId;

            if (messageEncoding == RequestEncoding.Xml)
            {
                defaultEncodingId = XmlEncodingId;
            }
            else if (messageEncoding == RequestEncoding.Json)
            {
                defaultEncodingId = JsonEncodingId;
            }

            // BaseDataType comes from SuperTypeId, so a root definition encodes Structure or Union
            // as its base.
            return new ExtensionObject(
                new StructureDefinitionDataType()
                {
                    BaseDataType = SuperTypeId,
                    StructureType = StructureType,
                    Fields = fields,
                    DefaultEncodingId = defaultEncodingId,
                });
        }
        #endregion
    }

    /// <summary>
    /// Variable attributes with additional attributes.
    /// </summary>
    internal class VariableAttributesEx : VariableAttributes
    {
        #region AdditionalAttribues Enumeration
        /// <summary>
        /// This is a separate flag set because the extended access level is tracked apart from the
        /// SpecifiedAttributes mask used for the standard attributes.
        /// </summary>
        [Flags()]
        enum AdditionalAttribues
        {
            AccessLevelEx = 0x1,
        }
        #endregion
        
        #region Public Members
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public VariableAttributesEx()
        {
        }
        
        /// <summary>
        /// An extended access level.
        /// </summary>
        public UInt32 AccessLevelEx
        {
            get { return m_accessLevelEx; }

            set
            {
                m_accessLevelEx = value;
                // Any assignment marks the value as set, including zero, and nothing here clears
                // the flag again.
                m_additionalAttributes |= AdditionalAttribues.AccessLevelEx;
            }
        }

        /// <summary>
        /// Whether the access level is set.
        /// </summary>
        public bool AccessLevelExSet => (m_additionalAttributes & AdditionalAttribues.AccessLevelEx) != 0;
        #endregion

        #region Private Fields
        private UInt32 m_accessLevelEx;
        private AdditionalAttribues m_additionalAttributes;
        #endregion
    }
}
