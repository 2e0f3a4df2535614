using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;

namespace NormeTra.UaBase
{
    #region Node Class
    /// <summary>
    /// A node in an address space with the attributes that all node classes share and its
    /// references. Subclasses add the attributes of their node class.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public class Node : IEncodeable, IFormattable
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public Node()
        {
            Initialize();
        }

        [OnDeserializing]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        private void Initialize()
        {
            m_nodeId = null;
            m_nodeClass = NodeClass.Unspecified;
            m_browseName = null;
            m_displayName = null;
            m_description = null;
            m_writeMask = 0;
            m_userWriteMask = 0;
            m_rolePermissions = null;
            m_userRolePermissions = null;
            m_accessRestrictions = 0;
            m_accessRestrictionsSet = false;
            m_referenceTable = new ReferenceTable();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The id of the node.
        /// </summary>
        [DataMember(Name = "NodeId", IsRequired = false, Order = 1)]
        public NodeId NodeId
        {
            get { return m_nodeId; }
            set { m_nodeId = value; }
        }

        /// <summary>
        /// The node class.
        /// </summary>
        [DataMember(Name = "NodeClass", IsRequired = false, Order = 2)]
        public NodeClass NodeClass
        {
            get { return m_nodeClass; }
            set { m_nodeClass = value; }
        }

        /// <summary>
        /// The browse name.
        /// </summary>
        [DataMember(Name = "BrowseName", IsRequired = false, Order = 3)]
        public QualifiedName BrowseName
        {
            get { return m_browseName; }
            set { m_browseName = value; }
        }

        /// <summary>
        /// The display name.
        /// </summary>
        [DataMember(Name = "DisplayName", IsRequired = false, Order = 4)]
        public LocalizedText DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        /// <summary>
        /// The description.
        /// </summary>
        [DataMember(Name = "Description", IsRequired = false, Order = 5)]
        public LocalizedText Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// The attributes that may be written.
        /// </summary>
        [DataMember(Name = "WriteMask", IsRequired = false, Order = 6)]
        public uint WriteMask
        {
            get { return m_writeMask; }
            set { m_writeMask = value; }
        }

        /// <summary>
        /// The attributes that the current user may write.
        /// </summary>
        [DataMember(Name = "UserWriteMask", IsRequired = false, Order = 7)]
        public uint UserWriteMask
        {
            get { return m_userWriteMask; }
            set { m_userWriteMask = value; }
        }

        /// <summary>
        /// The permissions of the roles on the node (null when not set).
        /// </summary>
        [DataMember(Name = "RolePermissions", IsRequired = false, Order = 8)]
        public RolePermissionTypeCollection RolePermissions
        {
            get { return m_rolePermissions; }
            set { m_rolePermissions = value; }
        }

        /// <summary>
        /// True if the role permissions are set on the node.
        /// </summary>
        public bool IsRolePermissionsSet => m_rolePermissions != null;

        /// <summary>
        /// The permissions of the current user's roles on the node.
        /// </summary>
        [DataMember(Name = "UserRolePermissions", IsRequired = false, Order = 9)]
        public RolePermissionTypeCollection UserRolePermissions
        {
            get { return m_userRolePermissions; }
            set { m_userRolePermissions = value; }
        }

        /// <summary>
        /// The access restrictions of the node.
        /// </summary>
        [DataMember(Name = "AccessRestrictions", IsRequired = false, Order = 10)]
        public ushort AccessRestrictions
        {
            get
            {
                return m_accessRestrictions;
            }

            set
            {
                m_accessRestrictions = value;
                m_accessRestrictionsSet = true;
            }
        }

        /// <summary>
        /// True if the access restrictions are set on the node.
        /// </summary>
        public bool IsAccessRestrictionsSet => m_accessRestrictionsSet;

        /// <summary>
        /// Removes the access restrictions from the node.
        /// </summary>
        public void UnsetAccessRestriction()
        {
            m_accessRestrictions = 0;
            m_accessRestrictionsSet = false;
        }

        /// <summary>
        /// The references of the node.
        /// </summary>
        [DataMember(Name = "References", IsRequired = false, Order = 11)]
        public ReferenceNodeCollection References
        {
            get { return new ReferenceNodeCollection(m_referenceTable.FindAll()); }
            set { m_referenceTable.Initialize(value); }
        }

        /// <summary>
        /// The table that holds the references of the node.
        /// </summary>
        public ReferenceTable ReferenceTable => m_referenceTable;

        /// <summary>
        /// The evaluated role permissions a server checks access with.
        /// </summary>
        public IRolePermissions IRolePermissions { get; set; }

        /// <summary>
        /// The access information an application attached to the node.
        /// </summary>
        public INodeAccessInfo Permissions { get; set; }

        /// <summary>
        /// The display name in other locales.
        /// </summary>
        public List<LocalizedText> DisplayNameTranslations { get; set; }

        /// <summary>
        /// The description in other locales.
        /// </summary>
        public List<LocalizedText> DescriptionTranslations { get; set; }

        /// <summary>
        /// XML extensions of the node that an address space file carried.
        /// </summary>
        public List<XmlElement> Extensions { get; set; }

        /// <summary>
        /// Data that the application (e.g. a node manager) attaches to the node; not encoded.
        /// </summary>
        public object UserData { get; set; }
        #endregion

        #region References
        /// <summary>
        /// Adds a reference; returns false if the same reference exists (or throws when duplicates
        /// are to be reported).
        /// </summary>
        public bool AddReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId, bool checkForDuplicates)
        {
            return m_referenceTable.Add(referenceTypeId, isInverse, targetId, checkForDuplicates);
        }

        /// <summary>
        /// Removes a reference; returns false if it did not exist.
        /// </summary>
        public bool RemoveReference(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            return m_referenceTable.Remove(referenceTypeId, isInverse, targetId);
        }

        /// <summary>
        /// Returns true if the reference exists.
        /// </summary>
        public bool ReferenceExists(NodeId referenceTypeId, bool isInverse, ExpandedNodeId targetId)
        {
            return m_referenceTable.ReferenceExists(referenceTypeId, isInverse, targetId);
        }

        /// <summary>
        /// Returns the references of a type (and its subtypes if the type table is given).
        /// </summary>
        public List<ReferenceNode> FindReferences(NodeId referenceTypeId, bool isInverse, bool includeSubtypes, ITypeTable typeTree)
        {
            return m_referenceTable.Find(referenceTypeId, isInverse, includeSubtypes, typeTree);
        }

        /// <summary>
        /// Returns all references of the node.
        /// </summary>
        public List<ReferenceNode> FindAllReferences()
        {
            return m_referenceTable.FindAll();
        }

        /// <summary>
        /// Returns the reference of the type at a position among the references of that type and
        /// direction (null if there are not so many).
        /// </summary>
        public ReferenceNode FindSingleReference(NodeId referenceTypeId, bool isInverse, int index)
        {
            List<ReferenceNode> references = m_referenceTable.Find(referenceTypeId, isInverse, false, null);

            if (index < 0 || index >= references.Count)
            {
                return null;
            }

            return references[index];
        }
        #endregion

        #region Attribute Access
        /// <summary>
        /// Returns true if the node has the attribute.
        /// </summary>
        public virtual bool HasAttribute(uint attributeId)
        {
            switch (attributeId)
            {
                case Attributes.NodeId:
                case Attributes.NodeClass:
                case Attributes.BrowseName:
                case Attributes.DisplayName:
                case Attributes.Description:
                case Attributes.WriteMask:
                case Attributes.UserWriteMask:
                case Attributes.RolePermissions:
                case Attributes.UserRolePermissions:
                case Attributes.AccessRestrictions:
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Reads an attribute shared by all node classes; the display name and the description are
        /// returned in the first requested locale they have a translation for.
        /// </summary>
        public virtual StatusCode Read(IList<string> locales, uint attributeId, RequestEncoding messageEncoding, out Variant value)
        {
            value = Variant.Null;

            switch (attributeId)
            {
                case Attributes.NodeId: value = new Variant(NodeId); break;
                case Attributes.NodeClass: value = new Variant((int)NodeClass, TypeInfo.Scalars.Int32); break;
                case Attributes.BrowseName: value = new Variant(BrowseName); break;
                case Attributes.DisplayName: value = new Variant(Translate(locales, DisplayName, DisplayNameTranslations)); break;
                case Attributes.Description: value = new Variant(Translate(locales, Description, DescriptionTranslations)); break;
                case Attributes.WriteMask: value = new Variant(WriteMask); break;
                case Attributes.UserWriteMask: value = new Variant(UserWriteMask); break;

                case Attributes.RolePermissions:
                case Attributes.UserRolePermissions:
                {
                    RolePermissionTypeCollection permissions = (attributeId == Attributes.RolePermissions) ? RolePermissions : UserRolePermissions;

                    if (permissions == null)
                    {
                        return StatusCodes.BadAttributeIdInvalid;
                    }

                    value = new Variant(permissions.ToArray());
                    break;
                }

                case Attributes.AccessRestrictions:
                {
                    if (!m_accessRestrictionsSet)
                    {
                        return StatusCodes.BadAttributeIdInvalid;
                    }

                    value = new Variant(AccessRestrictions);
                    break;
                }

                default:
                {
                    return StatusCodes.BadAttributeIdInvalid;
                }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Writes an attribute shared by all node classes. The type of the value is checked by the
        /// caller; an attribute of a subclass is accepted here once the subclass has stored it.
        /// </summary>
        public virtual StatusCode Write(uint attributeId, object value)
        {
            if (value is Variant variant)
            {
                value = variant.Value;
            }

            switch (attributeId)
            {
                case Attributes.NodeId:
                {
                    if (!(value is NodeId nodeId)) return StatusCodes.BadTypeMismatch;
                    NodeId = nodeId;
                    break;
                }

                case Attributes.NodeClass:
                {
                    if (!(value is int) && !(value is NodeClass)) return StatusCodes.BadTypeMismatch;
                    NodeClass = (NodeClass)Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture);
                    break;
                }

                case Attributes.BrowseName:
                {
                    if (!(value is QualifiedName browseName)) return StatusCodes.BadTypeMismatch;
                    BrowseName = browseName;
                    break;
                }

                case Attributes.DisplayName:
                {
                    if (!(value is LocalizedText displayName)) return StatusCodes.BadTypeMismatch;
                    DisplayName = displayName;
                    DisplayNameTranslations = null;
                    break;
                }

                case Attributes.Description:
                {
                    if (!(value is LocalizedText description)) return StatusCodes.BadTypeMismatch;
                    Description = description;
                    DescriptionTranslations = null;
                    break;
                }

                case Attributes.WriteMask:
                {
                    if (!(value is uint writeMask)) return StatusCodes.BadTypeMismatch;
                    WriteMask = writeMask;
                    break;
                }

                case Attributes.UserWriteMask:
                {
                    if (!(value is uint userWriteMask)) return StatusCodes.BadTypeMismatch;
                    UserWriteMask = userWriteMask;
                    break;
                }

                case Attributes.RolePermissions:
                {
                    RolePermissionTypeCollection permissions = ToRolePermissions(value);
                    if (permissions == null && value != null) return StatusCodes.BadTypeMismatch;
                    RolePermissions = permissions;
                    break;
                }

                case Attributes.UserRolePermissions:
                {
                    return StatusCodes.BadNotWritable;
                }

                case Attributes.AccessRestrictions:
                {
                    if (!(value is ushort accessRestrictions)) return StatusCodes.BadTypeMismatch;
                    AccessRestrictions = accessRestrictions;
                    break;
                }

                default:
                {
                    // the attributes of the subclasses have been stored by them.
                    return HasAttribute(attributeId) ? StatusCodes.Good : StatusCodes.BadAttributeIdInvalid;
                }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Returns the attributes of the node (the shared ones here).
        /// </summary>
        public virtual NodeAttributes GetAttributes()
        {
            NodeAttributes attributes = new NodeAttributes();
            GetNodeAttributes(attributes);
            return attributes;
        }

        /// <summary>
        /// Copies the shared attributes into attributes of any node class.
        /// </summary>
        protected void GetNodeAttributes(NodeAttributes attributes)
        {
            attributes.DisplayName = DisplayName;
            attributes.Description = Description;
            attributes.WriteMask = WriteMask;
            attributes.UserWriteMask = UserWriteMask;

            attributes.SpecifiedAttributes |= (uint)(NodeAttributesMask.DisplayName | NodeAttributesMask.Description | NodeAttributesMask.WriteMask | NodeAttributesMask.UserWriteMask);
        }

        private static LocalizedText Translate(IList<string> locales, LocalizedText defaultText, List<LocalizedText> translations)
        {
            if (locales == null || translations == null || translations.Count == 0)
            {
                return defaultText;
            }

            foreach (string locale in locales)
            {
                if (String.IsNullOrEmpty(locale))
                {
                    continue;
                }

                // an exact match first, then the language without the region.
                foreach (LocalizedText translation in translations)
                {
                    if (translation != null && String.Equals(translation.Locale, locale, StringComparison.OrdinalIgnoreCase))
                    {
                        return translation;
                    }
                }

                string language = locale.Split('-')[0];

                foreach (LocalizedText translation in translations)
                {
                    if (translation != null && translation.Locale != null && String.Equals(translation.Locale.Split('-')[0], language, StringComparison.OrdinalIgnoreCase))
                    {
                        return translation;
                    }
                }
            }

            return defaultText;
        }

        private static RolePermissionTypeCollection ToRolePermissions(object value)
        {
            if (value is RolePermissionTypeCollection collection)
            {
                return collection;
            }

            if (value is RolePermissionType[] array)
            {
                return new RolePermissionTypeCollection(array);
            }

            if (value is ExtensionObject[] extensions)
            {
                RolePermissionTypeCollection permissions = new RolePermissionTypeCollection();

                foreach (ExtensionObject extension in extensions)
                {
                    RolePermissionType permission = (extension != null) ? extension.Body as RolePermissionType : null;

                    if (permission == null)
                    {
                        return null;
                    }

                    permissions.Add(permission);
                }

                return permissions;
            }

            return null;
        }
        #endregion

        #region IEncodeable Members
        /// <summary cref="IEncodeable.TypeId" />
        public virtual ExpandedNodeId TypeId => DataTypeIds.Node;

        /// <summary cref="IEncodeable.BinaryEncodingId" />
        public virtual ExpandedNodeId BinaryEncodingId => ObjectIds.Node_Encoding_DefaultBinary;

        /// <summary cref="IEncodeable.XmlEncodingId" />
        public virtual ExpandedNodeId XmlEncodingId => ObjectIds.Node_Encoding_DefaultXml;

        /// <summary cref="IEncodeable.Encode" />
        public virtual void Encode(IEncoder encoder)
        {
            encoder.PushNamespace(Namespaces.OpcUaXsd);

            encoder.WriteNodeId("NodeId", NodeId);
            encoder.WriteEnumerated("NodeClass", NodeClass);
            encoder.WriteQualifiedName("BrowseName", BrowseName);
            encoder.WriteLocalizedText("DisplayName", DisplayName);
            encoder.WriteLocalizedText("Description", Description);
            encoder.WriteUInt32("WriteMask", WriteMask);
            encoder.WriteUInt32("UserWriteMask", UserWriteMask);
            encoder.WriteEncodeableArray("RolePermissions", (RolePermissions != null) ? RolePermissions.ToArray() : null, typeof(RolePermissionType));
            encoder.WriteEncodeableArray("UserRolePermissions", (UserRolePermissions != null) ? UserRolePermissions.ToArray() : null, typeof(RolePermissionType));
            encoder.WriteUInt16("AccessRestrictions", AccessRestrictions);
            encoder.WriteEncodeableArray("References", References.ToArray(), typeof(ReferenceNode));

            encoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.Decode" />
        public virtual void Decode(IDecoder decoder)
        {
            decoder.PushNamespace(Namespaces.OpcUaXsd);

            NodeId = decoder.ReadNodeId("NodeId");
            NodeClass = (NodeClass)decoder.ReadEnumerated("NodeClass", typeof(NodeClass));
            BrowseName = decoder.ReadQualifiedName("BrowseName");
            DisplayName = decoder.ReadLocalizedText("DisplayName");
            Description = decoder.ReadLocalizedText("Description");
            WriteMask = decoder.ReadUInt32("WriteMask");
            UserWriteMask = decoder.ReadUInt32("UserWriteMask");
            RolePermissions = new RolePermissionTypeCollection((RolePermissionType[])decoder.ReadEncodeableArray("RolePermissions", typeof(RolePermissionType)));
            UserRolePermissions = new RolePermissionTypeCollection((RolePermissionType[])decoder.ReadEncodeableArray("UserRolePermissions", typeof(RolePermissionType)));
            AccessRestrictions = decoder.ReadUInt16("AccessRestrictions");
            References = new ReferenceNodeCollection((ReferenceNode[])decoder.ReadEncodeableArray("References", typeof(ReferenceNode)));

            decoder.PopNamespace();
        }

        /// <summary cref="IEncodeable.IsEqual" />
        public virtual bool IsEqual(IEncodeable encodeable)
        {
            if (Object.ReferenceEquals(this, encodeable))
            {
                return true;
            }

            Node value = encodeable as Node;

            if (value == null)
            {
                return false;
            }

            if (!TypeUtils.IsEqual(m_nodeId, value.m_nodeId)) return false;
            if (m_nodeClass != value.m_nodeClass) return false;
            if (!TypeUtils.IsEqual(m_browseName, value.m_browseName)) return false;
            if (!TypeUtils.IsEqual(m_displayName, value.m_displayName)) return false;
            if (!TypeUtils.IsEqual(m_description, value.m_description)) return false;
            if (m_writeMask != value.m_writeMask) return false;
            if (m_userWriteMask != value.m_userWriteMask) return false;
            if (!TypeUtils.IsEqual(m_rolePermissions, value.m_rolePermissions)) return false;
            if (!TypeUtils.IsEqual(m_userRolePermissions, value.m_userRolePermissions)) return false;
            if (m_accessRestrictions != value.m_accessRestrictions) return false;
            if (!TypeUtils.IsEqual(References, value.References)) return false;

            return true;
        }

        /// <summary cref="ICloneable.Clone" />
        public virtual object Clone()
        {
            Node clone = (Node)MemberwiseClone();

            clone.m_nodeId = (NodeId)TypeUtils.Clone(m_nodeId);
            clone.m_browseName = (QualifiedName)TypeUtils.Clone(m_browseName);
            clone.m_displayName = (LocalizedText)TypeUtils.Clone(m_displayName);
            clone.m_description = (LocalizedText)TypeUtils.Clone(m_description);
            clone.m_rolePermissions = (RolePermissionTypeCollection)TypeUtils.Clone(m_rolePermissions);
            clone.m_userRolePermissions = (RolePermissionTypeCollection)TypeUtils.Clone(m_userRolePermissions);
            clone.m_referenceTable = new ReferenceTable();
            clone.m_referenceTable.Initialize(m_referenceTable.FindAll());

            return clone;
        }
        #endregion

        #region IFormattable Members
        /// <inheritdoc/>
        public override string ToString()
        {
            return ToString(null, null);
        }

        /// <summary>
        /// Formats the node as its display name (or browse name, or node id).
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            if (format != null)
            {
                throw new FormatException(String.Format("Invalid format string: '{0}'.", format));
            }

            if (!LocalizedText.IsNullOrEmpty(m_displayName))
            {
                return m_displayName.ToString();
            }

            if (!QualifiedName.IsNull(m_browseName))
            {
                return m_browseName.ToString();
            }

            return String.Format(formatProvider, "{0}", m_nodeId);
        }
        #endregion

        #region Private Fields
        private NodeId m_nodeId;
        private NodeClass m_nodeClass;
        private QualifiedName m_browseName;
        private LocalizedText m_displayName;
        private LocalizedText m_description;
        private uint m_writeMask;
        private uint m_userWriteMask;
        private RolePermissionTypeCollection m_rolePermissions;
        private RolePermissionTypeCollection m_userRolePermissions;
        private ushort m_accessRestrictions;
        private bool m_accessRestrictionsSet;
        private ReferenceTable m_referenceTable;
        #endregion
    }
    #endregion
}
