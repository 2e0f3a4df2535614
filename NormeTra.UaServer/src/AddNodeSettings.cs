using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The settings required to add a node to the address space.
    /// </summary>
    public class AddNodeSettings
    {
        /// <summary>
        /// A value to use for the BrowseName attribute of the node.
        /// </summary>
        public QualifiedName BrowseName { get; set; }

        /// <summary>
        /// The node parent.
        /// </summary>
        public NodeId ParentNodeId { get; set; }

        /// <summary>
        /// The type of reference between the parent and the node.
        /// </summary>
        public NodeId ReferenceTypeId { get; set; }

        /// <summary>
        /// The type definition for the node.
        /// </summary>
        public NodeId TypeDefinitionId { get; set; }

        /// <summary>
        /// The requested node id.
        /// </summary>
        public NodeId RequestedNodeId { get; set; }

        /// <summary>
        /// The attributes for the node.
        /// </summary>
        public NodeAttributes Attributes { get; set; }

        /// <summary>
        /// The additional nodes that are used when browsing the new node including the ParentNodeId.
        /// </summary>
        public IList<string> OptionalBrowsePaths { get; set; }

        /// <summary>
        /// A collection of subtypes.
        /// </summary>
        public IList<SubtypeOverride> SubtypeOverrides { get; set; }

        /// <summary>
        /// Whether the changes should be persisted.
        /// </summary>
        public bool Persistent { get; set; }
    }

    /// <summary>
    /// Overrides the type definition of a node identified by a browse path.
    /// </summary>
    public readonly struct SubtypeOverride
    {
        /// <summary>
        /// The browse path.
        /// </summary>
        public string BrowsePath { get; }

        /// <summary>
        /// The type for the subtype node.
        /// </summary>
        public NodeId TypeDefinitionId { get; }

        /// <summary>
        /// Create a subtype modifier.
        /// </summary>
        public SubtypeOverride(string browsePath, NodeId typeDefinitionId)
        {
            BrowsePath = browsePath;
            TypeDefinitionId = typeDefinitionId;
        }
    }

    /// <summary>
    /// A base class for settings that specify the minimum required settings for a new node.
    /// </summary>
    public class CreateNodeSettings
    {
        #region Protected Members
        /// <summary>
        /// Initializes the object.
        /// </summary>
        protected CreateNodeSettings()
        {
            // Every property below reads or writes this one AddNodeSettings instance, so the
            // wrappers and Settings stay in step.
            Settings = new AddNodeSettings();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The parent node.
        /// </summary>
        public NodeId ParentNodeId
        {
            get { return Settings.ParentNodeId; }
            set { Settings.ParentNodeId = value; }
        }

        /// <summary>
        /// The type of reference to use between the parent and the node.
        /// </summary>
        public NodeId ReferenceTypeId
        {
            get { return Settings.ReferenceTypeId; }
            set { Settings.ReferenceTypeId = value; }
        }

        /// <summary>
        /// The requested node id.
        /// </summary>
        public NodeId RequestedNodeId
        {
            get { return Settings.RequestedNodeId; }
            set { Settings.RequestedNodeId = value; }
        }

        /// <summary>
        /// The browse name of the node.
        /// </summary>
        public QualifiedName BrowseName
        {
            get { return Settings.BrowseName; }
            set { Settings.BrowseName = value; }
        }

        /// <summary>
        /// The display name of the node.
        /// </summary>
        public LocalizedText DisplayName
        {
            get
            {
                // Each attribute has its own SpecifiedAttributes bit; DisplayName uses 64. The
                // stored value is returned only while its bit is set, otherwise null.
                if ((Attributes.SpecifiedAttributes & 64u) != 0)
                {
                    return Attributes.DisplayName;
                }

                return null;
            }

            set
            {
                // Setting null clears the bit instead of sending a null value, so null means the
                // attribute is left unspecified.
                if (value != null)
                {
                    Attributes.SpecifiedAttributes |= 64u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~64u;
                }

                Attributes.DisplayName = value;
            }
        }

        /// <summary>
        /// The description of the node.
        /// </summary>
        public LocalizedText Description
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 32u) != 0)
                {
                    return Attributes.Description;
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    Attributes.SpecifiedAttributes |= 32u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~32u;
                }

                Attributes.Description = value;
            }
        }

        /// <summary>
        /// The access restrictions for the node.
        /// </summary>
        public AccessRestrictionType? AccessRestrictions
        {
            get
            {
                // AccessRestrictions uses bit 16777216 (0x1000000). A null value leaves the
                // attribute unspecified.
                if ((Attributes.SpecifiedAttributes & 16777216u) != 0)
                {
                    return Attributes.AccessRestrictions;
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    Attributes.SpecifiedAttributes |= 16777216u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~16777216u;
                }

                Attributes.AccessRestrictions = value;
            }
        }

        /// <summary>
        /// The role permissions for the node.
        /// </summary>
        public RolePermissionTypeCollection RolePermissions
        {
            get
            {
                // RolePermissions uses bit 8388608 (0x800000).
                if ((Attributes.SpecifiedAttributes & 8388608u) != 0)
                {
                    return Attributes.RolePermissions;
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    Attributes.SpecifiedAttributes |= 8388608u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~8388608u;
                }

                Attributes.RolePermissions = value;
            }
        }

        /// <summary>
        /// An extension object with a custom encoding that contains additional data for the node.
        /// </summary>
        /// <value>The node data.</value>
        public object NodeData
        {
            get;
            set;
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// The settings collected so far.
        /// </summary>
        internal AddNodeSettings Settings
        {
            get;
            set;
        }
        
        /// <summary>
        /// The attributes for the node.
        /// </summary>
        internal NodeAttributes Attributes
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// An node with a type definition that can be tagged with the parent as an owner.
    /// </summary>
    public class CreateInstanceSettings : CreateNodeSettings
    {
        #region Public Properties
        /// <summary>
        /// The type of the node.
        /// </summary>
        public NodeId TypeDefinitionId
        {
            get { return Settings.TypeDefinitionId; }
            set { Settings.TypeDefinitionId = value; }
        }

        /// <summary>
        /// The modelling rule to apply to the node.
        /// </summary>
        public NodeId ModellingRuleId
        {
            get;
            set;
        }

        /// <summary>
        /// The additional nodes that are used when browsing the new node including the ParentNodeId.
        /// </summary>
        public IList<string> OptionalBrowsePaths
        {
            get { return Settings.OptionalBrowsePaths; }
            set { Settings.OptionalBrowsePaths = value; }
        }

        /// <summary>
        /// A collection of subtype overrides.
        /// </summary>
        public IList<SubtypeOverride> SubtypeOverrides
        {
            get { return Settings.SubtypeOverrides; }
            set { Settings.SubtypeOverrides = value; }
        }

        /// <summary>
        /// Whether the node should have had the parent as the owner.
        /// </summary>
        public bool ParentAsOwner
        {
            get;
            set;
        }
        #endregion
    }

    /// <summary>
    /// The settings required to create a object.
    /// </summary>
    public class CreateObjectSettings : CreateInstanceSettings
    {
        #region Public Members
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public CreateObjectSettings()
        {
            // The same attributes object is assigned to both Settings and the base property, so
            // writes through these wrappers show up in the request settings.
            Settings.Attributes = base.Attributes = new ObjectAttributes();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The parent of the event notifier.
        /// </summary>
        public NodeId NotifierParent
        {
            get;
            set;
        }

        /// <summary>
        /// The bits used to specify a node's event notifier value.
        /// </summary>
        public Byte EventNotifier
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 128u) != 0)
                {
                    return Attributes.EventNotifier;
                }

                return 0;
            }

            set
            {
                // Zero counts as unspecified. Setting EventNotifier to 0 clears bit 128, so a zero
                // value is never sent explicitly.
                if (value != 0)
                {
                    Attributes.SpecifiedAttributes |= 128u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~128u;
                }

                Attributes.EventNotifier = value;
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// The attributes for the node.
        /// </summary>
        internal new ObjectAttributes Attributes => (ObjectAttributes)base.Attributes;
        #endregion
    }

    /// <summary>
    /// The settings required to create a variable.
    /// </summary>
    public class CreateVariableSettings : CreateInstanceSettings
    {
        #region Public Members
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public CreateVariableSettings()
        {
            // VariableAttributesEx is used so AccessLevelEx can be tracked next to the standard
            // variable attributes. The Attributes cast below depends on this type.
            Settings.Attributes = base.Attributes = new VariableAttributesEx();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The data encoding of the value when it is serialized.
        /// </summary>
        public UInt32 ValueType { get; set; }

        /// <summary>
        /// The value for the variable.
        /// </summary>
        public Variant Value
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 2097152u) != 0)
                {
                    return Attributes.Value;
                }

                return Variant.Null;
            }

            set
            {
                // A null Variant clears bit 2097152 (0x200000), so the Value attribute is left
                // unspecified.
                if (!value.IsNull)
                {
                    Attributes.SpecifiedAttributes |= 2097152u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~2097152u;
                }

                Attributes.Value = value;
            }
        }

        /// <summary>
        /// The datatype for the variable.
        /// </summary>
        public NodeId DataType
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 16u) != 0)
                {
                    return Attributes.DataType;
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    Attributes.SpecifiedAttributes |= 16u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~16u;
                }

                Attributes.DataType = value;
            }
        }

        /// <summary>
        /// The valuerank for the variable.
        /// </summary>
        public Int32 ValueRank
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 524288u) != 0)
                {
                    return Attributes.ValueRank;
                }

                // -2 is the value treated as unspecified. Assigning -2 clears bit 524288 (0x80000)
                // instead of sending -2.
                return -2;
            }

            set
            {
                if (value != -2)
                {
                    Attributes.SpecifiedAttributes |= 524288u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~524288u;
                }

                Attributes.ValueRank = value;
            }
        }

        /// <summary>
        /// The array dimensions for the variable.
        /// </summary>
        public UInt32Collection ArrayDimensions
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 2u) != 0)
                {
                    return Attributes.ArrayDimensions;
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    Attributes.SpecifiedAttributes |= 2u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~2u;
                }

                Attributes.ArrayDimensions = value;
            }
        }

        /// <summary>
        /// The access level for the variable.
        /// </summary>
        public Byte AccessLevel
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 1u) != 0)
                {
                    return Attributes.AccessLevel;
                }

                // An access level of 3 is treated as the default. Assigning 3 clears bit 1, so
                // only other values are sent explicitly.
                return 3;
            }

            set
            {
                if (value != 3)
                {
                    Attributes.SpecifiedAttributes |= 1u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~1u;
                }

                Attributes.AccessLevel = value;
            }
        }

        /// <summary>
        /// An extended access level.
        /// </summary>
        public UInt32 AccessLevelEx
        {
            get
            {
                // This flag lives in VariableAttributesEx, not in SpecifiedAttributes, so
                // assigning 0 still counts as set.
                if (Attributes.AccessLevelExSet)
                {
                    return Attributes.AccessLevelEx;
                }

                return 0;
            }

            set
            {
                Attributes.AccessLevelEx = value;
            }
        }

        /// <summary>
        /// The MinimumSamplingInterval of the node.
        /// </summary>
        public double MinimumSamplingInterval
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 4096u) != 0)
                {
                    return Attributes.MinimumSamplingInterval;
                }

                // -1 is the unspecified value. Assigning exactly -1 clears bit 4096 (0x1000).
                return -1;
            }

            set
            {
                if (value != -1)
                {
                    Attributes.SpecifiedAttributes |= 4096u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~4096u;
                }

                Attributes.MinimumSamplingInterval = value;
            }
        }

        /// <summary>
        /// Whether the node collects historical data.
        /// </summary>
        public Boolean Historizing
        {
            get
            {
                // Any assignment, including false, sets bit 512, so an explicit false is sent.
                // Before any assignment, the getter reports false.
                return (Attributes.SpecifiedAttributes & 512u) != 0 && Attributes.Historizing;
            }

            set
            {
                Attributes.SpecifiedAttributes |= 512u;
                Attributes.Historizing = value;
            }
        }

        /// <summary>
        /// The data encoding of the value when it is serialized.
        /// </summary>
        public object ValueData { get; set; }
        #endregion

        #region Internal Properties
        /// <summary>
        /// The attributes for the node.
        /// </summary>
        internal new VariableAttributesEx Attributes => (VariableAttributesEx)base.Attributes;
        #endregion
    }

    /// <summary>
    /// The settings required to create a method.
    /// </summary>
    public class CreateMethodSettings : CreateInstanceSettings
    {
        #region Public Members
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public CreateMethodSettings()
        {
            Settings.Attributes = base.Attributes = new MethodAttributes();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The input arguments for the method.
        /// </summary>
        public IList<Argument> InputArguments { get; set; }

        /// <summary>
        /// The output arguments for the method.
        /// </summary>
        public IList<Argument> OutputArguments { get; set; }

        /// <summary>
        /// Whether the method can be called.
        /// </summary>
        public Boolean Executable
        {
            get
            {
                // Like Historizing, an explicit false sets bit 256; reading before any assignment
                // gives false.
                return (Attributes.SpecifiedAttributes & 256u) != 0 && Attributes.Executable;
            }

            set
            {
                Attributes.SpecifiedAttributes |= 256u;
                Attributes.Executable = value;
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// The attributes for the node.
        /// </summary>
        internal new MethodAttributes Attributes => (MethodAttributes)base.Attributes;
        #endregion
    }

    /// <summary>
    /// The settings required to create a view.
    /// </summary>
    public class CreateViewSettings : CreateInstanceSettings
    {
        #region Public Members
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public CreateViewSettings()
        {
            Settings.Attributes = base.Attributes = new ViewAttributes();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether the view contains no loops when tranversing references.
        /// </summary>
        public Boolean ContainsNoLoops
        {
            get
            {
                return (Attributes.SpecifiedAttributes & 8u) != 0 && Attributes.ContainsNoLoops;
            }

            set
            {
                // Unlike the other booleans, false clears bit 8, so an explicit false is never
                // sent and is indistinguishable from unset.
                if (value)
                {
                    Attributes.SpecifiedAttributes |= 8u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~8u;
                }

                Attributes.ContainsNoLoops = value;
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// The attributes for the node.
        /// </summary>
        internal new ViewAttributes Attributes => (ViewAttributes)base.Attributes;
        #endregion
    }

    /// <summary>
    /// A base class for settings that specify the parameters for a new type.
    /// </summary>
    public class CreateTypeSettings : CreateNodeSettings
    {
        #region Public Members
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public CreateTypeSettings()
        {
            // A type is linked to its super type through HasSubtype. The super type is stored as
            // the parent node.
            ReferenceTypeId = ReferenceTypeIds.HasSubtype;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The super type of the new type.
        /// </summary>
        public NodeId SuperTypeId
        {
            // This is an alias for ParentNodeId, so setting either one changes both.
            get { return ParentNodeId; }
            set { ParentNodeId = value; }
        }
        #endregion
    }

    /// <summary>
    /// The settings required to create an object type.
    /// </summary>
    public class CreateObjectTypeSettings : CreateTypeSettings
    {
        #region Public Members
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public CreateObjectTypeSettings()
        {
            Settings.Attributes = base.Attributes = new ObjectTypeAttributes();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether only subtypes can be instantiated from the object type.
        /// </summary>
        public Boolean IsAbstract
        {
            get
            {
                // Any assignment sets bit 2048 (0x800), so an explicit false is sent.
                return (Attributes.SpecifiedAttributes & 2048u) != 0 && Attributes.IsAbstract;
            }

            set
            {
                Attributes.SpecifiedAttributes |= 2048u;
                Attributes.IsAbstract = value;
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// The attributes for the node.
        /// </summary>
        internal new ObjectTypeAttributes Attributes => (ObjectTypeAttributes)base.Attributes;
        #endregion
    }

    /// <summary>
    /// The settings required to create a variable type.
    /// </summary>
    public class CreateVariableTypeSettings : CreateTypeSettings
    {
        #region Public Members
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public CreateVariableTypeSettings()
        {
            Settings.Attributes = base.Attributes = new VariableTypeAttributes();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether only subtypes can be instantiated from the variable type.
        /// </summary>
        public Boolean IsAbstract
        {
            get
            {
                return (Attributes.SpecifiedAttributes & 2048u) != 0 && Attributes.IsAbstract;
            }

            set
            {
                Attributes.SpecifiedAttributes |= 2048u;
                Attributes.IsAbstract = value;
            }
        }

        /// <summary>
        /// The default value for instances of the type.
        /// </summary>
        public Variant Value
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 2097152u) != 0)
                {
                    return Attributes.Value;
                }

                return Variant.Null;
            }

            set
            {
                if (!value.IsNull)
                {
                    Attributes.SpecifiedAttributes |= 2097152u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~2097152u;
                }

                Attributes.Value = value;
            }
        }

        /// <summary>
        /// The type of data acceptable for instances of the type.
        /// </summary>
        public NodeId DataType
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 16u) != 0)
                {
                    return Attributes.DataType;
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    Attributes.SpecifiedAttributes |= 16u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~16u;
                }

                Attributes.DataType = value;
            }
        }

        /// <summary>
        /// The valueRank for instaces of the type.
        /// </summary>
        public Int32 ValueRank
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 524288u) != 0)
                {
                    return Attributes.ValueRank;
                }

                return -2;
            }

            set
            {
                if (value != -2)
                {
                    Attributes.SpecifiedAttributes |= 524288u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~524288u;
                }

                Attributes.ValueRank = value;
            }
        }

        /// <summary>
        /// The array dimensions for instaces of the type.
        /// </summary>
        public UInt32Collection ArrayDimensions
        {
            get
            {
                if ((Attributes.SpecifiedAttributes & 2u) != 0)
                {
                    return Attributes.ArrayDimensions;
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    Attributes.SpecifiedAttributes |= 2u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~2u;
                }

                Attributes.ArrayDimensions = value;
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// The attributes for the node.
        /// </summary>
        internal new VariableTypeAttributes Attributes => (VariableTypeAttributes)base.Attributes;
        #endregion
    }

    /// <summary>
    /// The settings required to create a data type.
    /// </summary>
    public class CreateDataTypeSettings : CreateTypeSettings
    {
        #region Public Members
        /// <summary>
        /// Initializes the object.
        /// </summary>
        public CreateDataTypeSettings()
        {
            Settings.Attributes = base.Attributes = new DataTypeAttributes();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Whether only subtypes can be instantiated from the data type.
        /// </summary>
        public Boolean IsAbstract
        {
            get
            {
                return (Attributes.SpecifiedAttributes & 2048u) != 0 && Attributes.IsAbstract;
            }

            set
            {
                Attributes.SpecifiedAttributes |= 2048u;
                Attributes.IsAbstract = value;
            }
        }

        /// <summary>
        /// The definition of the datatype.
        /// </summary>
        public IDataTypeDefinitionSettings DataTypeDefinition
        {
            get
            {
                // The definition is returned only while bit 4194304 (0x400000) is set. It is kept
                // in a private field rather than in the attributes object.
                if ((Attributes.SpecifiedAttributes & 4194304u) != 0 && m_dataTypeDefinition != null)
                {
                    return m_dataTypeDefinition;
                }

                return null;
            }

            set
            {
                if (value != null)
                {
                    Attributes.SpecifiedAttributes |= 4194304u;
                }
                else
                {
                    Attributes.SpecifiedAttributes &= ~4194304u;
                }

                m_dataTypeDefinition = value;
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// The attributes for the node.
        /// </summary>
        internal new DataTypeAttributes Attributes => (DataTypeAttributes)base.Attributes;
        #endregion

        #region Private Fields
        private IDataTypeDefinitionSettings m_dataTypeDefinition;
        #endregion
    }
}
