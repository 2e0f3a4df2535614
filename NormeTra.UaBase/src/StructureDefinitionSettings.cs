/*
 * Holds the settings of a structure or union data type and turns them into a
 * StructureDefinitionDataType wrapped in an ExtensionObject. Encoding ids and the full field list
 * are derived lazily through DefinitionHelper and cached, and the field list puts the super type's
 * fields first, then the type's own fields. Setting Fields or SuperTypeId drops the cached list,
 * and field flags can promote Type to a variant with optional fields or subtyped values, so Type
 * should be set before Fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A easy to use wrapper class for structure/union definitions of dataTypes to be used in XML definition files.
    /// </summary>
    public class StructureDefinitionSettings : IStructureDefinitionSettings
    {
        #region Protected Fields
        /// <summary>
        /// The node id of the binary encoding.
        /// </summary>
        protected NodeId m_binaryEncodingId;
        /// <summary>
        /// The node id of the XML encoding.
        /// </summary>
        protected NodeId m_xmlEncodingId;
        /// <summary>
        /// The fields declared by this data type.
        /// </summary>
        protected StructureFieldDataSettingsCollection m_ownFields;
        /// <summary>
        /// The fields of the super type followed by the own fields.
        /// </summary>
        protected StructureFieldDataSettingsCollection m_allFields;
        /// <summary>
        /// The node id of the super type.
        /// </summary>
        protected NodeId m_superTypeId;
        #endregion

        #region IDataTypeDefinitionSettings Members
        /// <summary>
        /// <see cref="IDataTypeDefinitionSettings.BinaryEncodingId"/>
        /// </summary>
        public virtual NodeId BinaryEncodingId
        {
            set
            {
                m_binaryEncodingId = value;
            }

            get
            {
                // Derived lazily from the encoding named Default Binary of DataTypeNode, so
                // DataTypeNode must be set whenever DefinitionHelper is; a null lookup result is
                // not cached and is retried on the next read.
                if (m_binaryEncodingId == null && DefinitionHelper != null)
                {
                    m_binaryEncodingId = DefinitionHelper.EncodingId(DataTypeNode.NodeId, new QualifiedName("Default Binary"));
                }

                return m_binaryEncodingId;
            }
        }
        /// <summary>
        /// <see cref="IDataTypeDefinitionSettings.XmlEncodingId"/>
        /// </summary>
        public virtual NodeId XmlEncodingId
        {
            set
            {
                m_xmlEncodingId = value;
            }

            get
            {
                // Same lazy lookup as BinaryEncodingId, using the Default XML encoding name.
                if (m_xmlEncodingId == null && DefinitionHelper != null)
                {
                    m_xmlEncodingId = DefinitionHelper.EncodingId(DataTypeNode.NodeId, new QualifiedName("Default XML"));
                }

                return m_xmlEncodingId;
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the structure type of the data type.
        /// </summary>
        public StructureType Type { get; set; }
        #endregion

        #region Private Methods
        /// <summary>
        /// Checks fields against Type and upgrades a plain Structure or Union when the flags need
        /// it; with silent set, rule breaks are only traced and Type stays unchanged for the
        /// failing case.
        /// </summary>
        private void ChangeTypeIfRequired(StructureFieldDataSettingsCollection fields, bool silent = false)
        {
            bool isOptionalSet = false;
            bool isSubtypeSet = false;

            foreach (var field in fields)
            {
                if (field.IsOptional)
                {
                    isOptionalSet = true;
                }
                if (field.AllowSubtypes)
                {
                    isSubtypeSet = true;
                }
            }

            // Optional fields and AllowSubtypes fields exclude each other; when silent, checking
            // goes on and both branches below still run.
            if (isOptionalSet && isSubtypeSet)
            {
                string msg = "It is not allowed to have optional fields and fields with AllowSubtypes set to true";
                if (TraceBase<TraceStackModuleInfo>.IncludeError) { TraceBase<TraceStackModuleInfo>.Error(msg); }
                if (!silent) { throw new ArgumentException(msg); }
            }

            if (isOptionalSet)
            {
                switch (Type)
                {
                    case StructureType.StructureWithOptionalFields:
                        break;

                    // Example: Type Structure with one optional field becomes
                    // StructureWithOptionalFields, while a Union with an optional field reaches
                    // the default branch and is rejected.
                    case StructureType.Structure:
                        Type = StructureType.StructureWithOptionalFields;
                        break;

                    // Any other Type, such as Union or a subtyped variant, cannot hold optional
                    // fields.
                    default:
                        string msg = "Wrong StructureType for optional fields";
                        if (TraceBase<TraceStackModuleInfo>.IncludeError) { TraceBase<TraceStackModuleInfo>.Error(msg); }
                        if (!silent) { throw new ArgumentException(msg); }
                        break;
                }
            }

            if (isSubtypeSet)
            {
                switch (Type)
                {
                    case StructureType.StructureWithSubtypedValues:
                    case StructureType.UnionWithSubtypedValues:
                        return;

                    case StructureType.Structure:
                        Type = StructureType.StructureWithSubtypedValues;
                        return;

                    case StructureType.Union:
                        Type = StructureType.UnionWithSubtypedValues;
                        return;

                    default:
                        string msg = "Wrong StructureType for fields with AllowSubtypes";
                        if (TraceBase<TraceStackModuleInfo>.IncludeError) { TraceBase<TraceStackModuleInfo>.Error(msg); }
                        if (!silent) { throw new ArgumentException(msg); }
                        break;
                }
            }
        }
        #endregion

        #region IStructureDefinitionSettings Members
        /// <summary>
        /// <see cref="IStructureDefinitionSettings.Fields"/>
        /// </summary>
        public virtual StructureFieldDataSettingsCollection Fields
        {
            set
            {
                // Only the own fields are checked, strictly, against the current Type; the value
                // is enumerated, so null is not accepted.
                ChangeTypeIfRequired(value, false);
                // Clears the cached combined list so the next read rebuilds it with the new own
                // fields.
                m_allFields = null;
                m_ownFields = value;
            }

            get
            {
                if (m_allFields == null)
                {
                    if (DefinitionHelper != null && SuperTypeId != null)
                    {
                        // start with the fields of the super type
                        m_allFields = DefinitionHelper.StructureFields(SuperTypeId);

                        // if fields are specified, they need to be added to the end of the base type fields.
                        if (m_ownFields != null)
                        {
                            // Own fields are appended to the list returned for the super type, so
                            // they follow the inherited fields in order.
                            m_allFields.AddRange(m_ownFields);
                        }
                        // The combined list is checked silently, so inherited flags can still
                        // promote Type without throwing on conflicts.
                        ChangeTypeIfRequired(m_allFields, true);
                    }
                    else
                    {
                        // Without a helper or super type the cache is the same collection as the
                        // own fields, not a copy.
                        m_allFields = m_ownFields;
                    }
                }

                return m_allFields;
            }
        }
        /// <summary>
        /// <see cref="IStructureDefinitionSettings.SuperTypeId"/>
        /// </summary>
        public NodeId SuperTypeId
        {
            set
            {
                // A new super type changes the inherited fields, so the cached list is dropped and
                // rebuilt on the next Fields read.
                m_allFields = null;
                m_superTypeId = value;
            }
            
            get
            {
                return m_superTypeId;
            }
        }
        #endregion

        #region IDefinitionSettings Members
        /// <summary>
        /// <see cref="IDefinitionSettings.DataTypeNode"/>
        /// </summary>
        public DataTypeNode DataTypeNode { get; set; }
        /// <summary>
        /// <see cref="IDefinitionSettings.DefinitionHelper" />
        /// </summary>
        public IDefinitionHelper DefinitionHelper { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Converts the structure definition metadata to an extension object.
        /// </summary>
        /// <param name="messageEncoding">Structure encoding</param>
        /// <returns>Extension object containing structure definitions.</returns>
        public virtual ExtensionObject ToExtensionObject(RequestEncoding messageEncoding)
        {
            // Without SuperTypeId the base type follows Type: Union or UnionWithSubtypedValues
            // gives DataTypeIds.Union, any other value DataTypeIds.Structure; Binary request
            // encoding selects BinaryEncodingId, any other the XML one.
            StructureDefinitionDataType definition = new StructureDefinitionDataType()
            {
                BaseDataType = SuperTypeId != null ? SuperTypeId : 
                                (Type == StructureType.Union || Type == StructureType.UnionWithSubtypedValues) ? DataTypeIds.Union : DataTypeIds.Structure,
                DefaultEncodingId = (messageEncoding == RequestEncoding.Binary) ? BinaryEncodingId : XmlEncodingId,
                StructureType = this.Type
            };

            // Reading Fields can build the combined list and promote Type, which happens after
            // Type was read into the initializer above.
            if (Fields != null)
            {
                definition.Fields = new StructureFieldDataTypeCollection();

                foreach (var field in Fields)
                {
                    definition.Fields.Add(field.ToStructureField());
                }

                // Copies Type again because the Fields read above may have changed it.
                definition.StructureType = Type;
            }

            return new ExtensionObject(definition);
        }
        #endregion
    }
}
