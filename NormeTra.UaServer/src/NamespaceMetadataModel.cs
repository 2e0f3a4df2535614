/*
 * Holds the values of a namespace metadata object's child variables and changes how one of them is
 * read. GetModelHandle takes the handle from ModelMapper and binds the DefaultUserRolePermissions
 * mapping to a getter that runs on each read. That getter filters the stored
 * DefaultRolePermissions down to the entries for the caller's roles, using the server's effective
 * role configurations. The server reference is set only by the ServerManager constructor; objects
 * built with the default or copy constructor have none, so their per-user value is left empty. The
 * copy constructor duplicates arrays and rebuilds NamespaceFile, and every other property except
 * NamespaceFile is stored through SetField.
 */
#region Using Directives

using System;
using System.Collections.Generic;

using NormeTra.UaBase;
using NormeTra.UaServer;

#endregion

namespace NormeTra.UaServer
{
    #region NamespaceMetadataModel Class
    /// <summary>
    /// Stores an instance of the NamespaceMetadataType ObjectType.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 11616)]
    public class NamespaceMetadataModel : BaseObjectModel
    {
        #region Fields
        /// <summary>
        /// Source of EffectiveRoleConfigurations for the per-user getter; stays null when the
        /// object is built with the parameterless or copy constructor.
        /// </summary>
        private readonly ServerManager m_server;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public NamespaceMetadataModel(ServerManager server)
            : this()
        {
            // this() ends up in the copy constructor with a null template, so every property keeps
            // its default and only the server reference is set here.
            m_server = server;
        }
        #endregion

        /// <summary>
        /// Returns null for an instance of any other type. The delegate captures the passed
        /// instance for its role list, but GetDefaultUserRolePermissions reads m_server from the
        /// object this method is called on, so that object must have been built with a server.
        /// </summary>
        public override ModelHandle GetModelHandle(StringTable namespaceUris, object instance)
        {
            NamespaceMetadataModel model = instance as NamespaceMetadataModel;
            if (model == null)
            {
                return null;
            }

            ModelHandle handle = ModelMapper.GetModelHandle(namespaceUris, model);
            // A null handle or one with no mappings is returned unchanged.
            if (handle != null && handle.Mappings.Count > 0)
            {
                foreach (ModelMapping modelMapping in handle.Mappings)
                {
                    // Only a one-element path matches, so a component of the same name deeper in
                    // the tree keeps its normal mapping.
                    if (modelMapping.BrowsePath.Length == 1 && modelMapping.BrowsePath[0] == "DefaultUserRolePermissions")
                    {
                        // Replaces MappingData outright with a single value-get handler, so the
                        // stored DefaultUserRolePermissions array is not what this mapping
                        // reports.
                        modelMapping.MappingData = new Delegate[] { new ModelMappingGetValueHandler(context => GetDefaultUserRolePermissions(context, model)) };
                    }
                }
            }

            return handle;
        }

        /// <summary>
        /// Returns a DataValue with only timestamps and no value when the context is not a
        /// RequestContext, the model has no DefaultRolePermissions, or there is no server.
        /// Otherwise, for each of the caller's role ids in order, it adds the first entry whose
        /// RoleId resolves in EffectiveRoleConfigurations to a RoleModel with that Id. For example,
        /// with caller roles {3, 5} and entries A→5, B→3, C→5, the result is [B, A], and C is never
        /// reached.
        /// </summary>
        private DataValue GetDefaultUserRolePermissions(IMapperContext context, NamespaceMetadataModel model)
        {
            if (context is not RequestContext requestContext || model.DefaultRolePermissions == null || m_server == null)
            {
                return new DataValue { SourceTimestamp = DateTime.UtcNow, ServerTimestamp = DateTime.UtcNow };
            }

            // Starts empty, so a caller with no matching roles gets an empty array rather than a
            // missing value.
            List<RolePermissionType> rolePermissionTypes = [];

            foreach (uint roleId in requestContext.RoleIds)
            {
                foreach (RolePermissionType rolePermissionType in model.DefaultRolePermissions)
                {
                    // Entries whose RoleId is not in EffectiveRoleConfigurations are skipped. The
                    // same role id listed twice in RoleIds adds its entry twice.
                    if (m_server.EffectiveRoleConfigurations.TryGetValue(rolePermissionType.RoleId, out RoleModel roleModel) && roleModel.Id == roleId)
                    {
                        rolePermissionTypes.Add(rolePermissionType);
                        // Stops at the first match, so each caller role contributes at most one
                        // entry.
                        break;
                    }
                }
            }

            // The list is wrapped as an ExtensionObject array variant with both timestamps set to
            // the current UTC time.
            return new DataValue
            {
                WrappedValue = new Variant(rolePermissionTypes, TypeInfo.Arrays.ExtensionObject),
                SourceTimestamp = DateTime.UtcNow,
                ServerTimestamp = DateTime.UtcNow
            };
        }

        #region Initialization
        /// <summary>
        /// Creates a new instance with default values.
        /// </summary>
        public NamespaceMetadataModel()
            : this(null, null)
        {
            /* empty */
        }

        /// <summary>
        /// Creates a new instance as a copy of an existing instance.
        /// </summary>
        public NamespaceMetadataModel(NamespaceMetadataModel template, DummyArgument dummy = null)
            : base(template)
        {
            // A null template, as passed by the default constructor, leaves every property at its
            // default.
            if (template != null)
            {
                if (template.ConfigurationVersion != null)
                {
                    this.ConfigurationVersion = template.ConfigurationVersion;
                }

                if (template.DefaultAccessRestrictions != null)
                {
                    // The nullable enum is a value type, so this assignment is a full copy.
                    this.DefaultAccessRestrictions = template.DefaultAccessRestrictions;
                }

                if (template.DefaultRolePermissions != null)
                {
                    // Array Clone is shallow: the copy is a new array, but it holds the same
                    // RolePermissionType elements as the template.
                    this.DefaultRolePermissions = (template.DefaultRolePermissions.Clone() as RolePermissionType[]);
                }

                if (template.DefaultUserRolePermissions != null)
                {
                    this.DefaultUserRolePermissions = (template.DefaultUserRolePermissions.Clone() as RolePermissionType[]);
                }

                // Copied without a null check because bool cannot be null.
                this.IsNamespaceSubset = template.IsNamespaceSubset;

                if (template.ModelVersion != null)
                {
                    // String Clone returns the same instance, which is harmless because strings
                    // are immutable.
                    this.ModelVersion = template.ModelVersion.Clone() as string;
                }

                if (template.NamespaceFile != null)
                {
                    // Builds a new AddressSpaceFileModel from the template's file model instead of
                    // sharing the template's object.
                    this.NamespaceFile = new AddressSpaceFileModel(template.NamespaceFile);
                }

                this.NamespacePublicationDate = template.NamespacePublicationDate;
                // The conditional forms copy a null as null. The result is the same as the skipped
                // assignments above, because the fields start out null.
                this.NamespaceUri = (string)((template.NamespaceUri == null) ? (null) : template.NamespaceUri.Clone());
                this.NamespaceVersion = (string)((template.NamespaceVersion == null) ? (null) : template.NamespaceVersion.Clone());
                this.StaticNodeIdTypes = (IdType[])((template.StaticNodeIdTypes == null) ? (null) : template.StaticNodeIdTypes.Clone());
                this.StaticNumericNodeIdRange = (string[])((template.StaticNumericNodeIdRange == null) ? (null) : template.StaticNumericNodeIdRange.Clone());
                this.StaticStringNodeIdPattern = (string)((template.StaticStringNodeIdPattern == null) ? (null) : template.StaticStringNodeIdPattern.Clone());
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Stores the value of the ConfigurationVersionVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint? ConfigurationVersion
        {
            get
            {
                return this.m_ConfigurationVersion;
            }

            // Writes go through the base SetField with the property name, unlike NamespaceFile,
            // which is a plain auto-property.
            set
            {
                SetField(ref this.m_ConfigurationVersion, value, "ConfigurationVersion");
            }
        }

        /// <summary>
        /// Stores the value of the DefaultAccessRestrictionsVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public AccessRestrictionType? DefaultAccessRestrictions
        {
            get
            {
                return this.m_DefaultAccessRestrictions;
            }

            set
            {
                SetField(ref this.m_DefaultAccessRestrictions, value, "DefaultAccessRestrictions");
            }
        }

        /// <summary>
        /// Stores the value of the DefaultRolePermissionsVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public RolePermissionType[] DefaultRolePermissions
        {
            get
            {
                return this.m_DefaultRolePermissions;
            }

            set
            {
                // This is the list GetDefaultUserRolePermissions filters per caller, so changing
                // it changes what later reads of the per-user variable return.
                SetField(ref this.m_DefaultRolePermissions, value, "DefaultRolePermissions");
            }
        }

        /// <summary>
        /// Stores the value of the DefaultUserRolePermissionsVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public RolePermissionType[] DefaultUserRolePermissions
        {
            get
            {
                return this.m_DefaultUserRolePermissions;
            }

            set
            {
                // Once GetModelHandle has rebound this component's mapping, reads through that
                // handle come from GetDefaultUserRolePermissions and not from this stored array.
                SetField(ref this.m_DefaultUserRolePermissions, value, "DefaultUserRolePermissions");
            }
        }

        /// <summary>
        /// Stores the value of the IsNamespaceSubsetVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool IsNamespaceSubset
        {
            get
            {
                return this.m_IsNamespaceSubset;
            }

            set
            {
                SetField(ref this.m_IsNamespaceSubset, value, "IsNamespaceSubset");
            }
        }

        /// <summary>
        /// Stores the value of the ModelVersionVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string ModelVersion
        {
            get
            {
                return this.m_ModelVersion;
            }

            set
            {
                SetField(ref this.m_ModelVersion, value, "ModelVersion");
            }
        }

        /// <summary>
        /// Stores the value of the NamespaceFileVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public AddressSpaceFileModel NamespaceFile { get; set; }
        /// <summary>
        /// Stores the value of the NamespacePublicationDateVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DateTime NamespacePublicationDate
        {
            get
            {
                return this.m_NamespacePublicationDate;
            }

            set
            {
                SetField(ref this.m_NamespacePublicationDate, value, "NamespacePublicationDate");
            }
        }

        /// <summary>
        /// Stores the value of the NamespaceUriVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string NamespaceUri
        {
            get
            {
                return this.m_NamespaceUri;
            }

            set
            {
                SetField(ref this.m_NamespaceUri, value, "NamespaceUri");
            }
        }

        /// <summary>
        /// Stores the value of the NamespaceVersionVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string NamespaceVersion
        {
            get
            {
                return this.m_NamespaceVersion;
            }

            set
            {
                SetField(ref this.m_NamespaceVersion, value, "NamespaceVersion");
            }
        }

        /// <summary>
        /// Stores the value of the StaticNodeIdTypesVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public IdType[] StaticNodeIdTypes
        {
            get
            {
                return this.m_StaticNodeIdTypes;
            }

            set
            {
                SetField(ref this.m_StaticNodeIdTypes, value, "StaticNodeIdTypes");
            }
        }

        /// <summary>
        /// Stores the value of the StaticNumericNodeIdRangeVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string[] StaticNumericNodeIdRange
        {
            get
            {
                return this.m_StaticNumericNodeIdRange;
            }

            set
            {
                SetField(ref this.m_StaticNumericNodeIdRange, value, "StaticNumericNodeIdRange");
            }
        }

        /// <summary>
        /// Stores the value of the StaticStringNodeIdPatternVariable component.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string StaticStringNodeIdPattern
        {
            get
            {
                return this.m_StaticStringNodeIdPattern;
            }

            set
            {
                SetField(ref this.m_StaticStringNodeIdPattern, value, "StaticStringNodeIdPattern");
            }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// Nullable, so null means no configuration version has been set.
        /// </summary>
        private Nullable<uint> m_ConfigurationVersion;

        private Nullable<AccessRestrictionType> m_DefaultAccessRestrictions;

        private RolePermissionType[] m_DefaultRolePermissions;

        private RolePermissionType[] m_DefaultUserRolePermissions;

        private bool m_IsNamespaceSubset;

        private string m_ModelVersion;

        private DateTime m_NamespacePublicationDate;

        private string m_NamespaceUri;

        private string m_NamespaceVersion;

        private IdType[] m_StaticNodeIdTypes;

        private string[] m_StaticNumericNodeIdRange;

        private string m_StaticStringNodeIdPattern;
        #endregion
    }
    #endregion
}
