/*
 * Builds and caches generic descriptions of OPA-style data types and creates new data type nodes
 * from such descriptions. GetGenericDataTypeDefinition resolves a data type id in stages. It first
 * checks m_genericDataTypeDefinitions, then reads the DataTypeDefinition and BrowseName attributes
 * through the server's internal client, and builds a simple, enumeration, option set or structured
 * definition; for structures it recurses into field and base types. The Create methods work the
 * other way round: they validate the settings with CheckGenericDataTypeArguments, create the
 * DataType node and its properties or encoding nodes, and only then add the settings object to the
 * same cache, so later lookups of that id never touch the address space. Both directions share
 * that one cache keyed by data type id.
 */
#region Using Directives
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;
using NormeTra.UaServer;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A base node manager implementation.
    /// </summary>
    public partial class BaseNodeManager : IDisposable
    , IObjectMappingManager
    , IUserAccessManager
    , IAdvancedNodeManager
    , IEventManagerEx
    , IEventManager
    , INotifierManagerCallback
    , IConditionMethods
    , IAlarmConditionMethods
    , IAcknowledgeableConditionMethods
    , IShelvedStateMachineMethods
    , IHistoryReadDataManager
    , IHistoryUpdateDataManager
    , IHistoryReadEventManager
    , IHistoryUpdateEventManager
    , IIOManager
    , IMethodManager
    , IModelManager
    , INodeAccessInfoFactory
    , INodeManagementManager
    , IDefinitionHelper
    , INodeManagerEx
    , INodeManager
    {
        #region Custom DataType handling Members

        /// <summary>
        /// Gets the generic definition of the specified data type.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataTypeId">The data type identifier.</param>
        public GenericDataTypeDefinition GetGenericDataTypeDefinition(RequestContext context, NodeId dataTypeId)
        {
            // Tracing is guarded by IncludeInterfaceCall so the message is only formatted when
            // that level is on; the matching exit trace sits in the finally block, so it is
            // written on every return path and when an exception leaves the method.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> BaseNodeManager.{0}({1})", "GetGenericDataTypeDefinition", dataTypeId);
            }

            try
            {
                // check cache.
                GenericDataTypeDefinition dataTypeDefinition;

                // A hit returns the cached instance itself. During recursion into a structure this
                // can be a structured definition whose fields are still being added, because
                // structures are cached before their fields are resolved.
                if (m_genericDataTypeDefinitions.TryGetValue(dataTypeId, out dataTypeDefinition))
                {
                    if (TraceBase<TraceServerModuleInfo>.IncludeData)
                    {
                        TraceBase<TraceServerModuleInfo>.Data("Found " + dataTypeDefinition.Name + " in cache.");
                    }

                    return dataTypeDefinition;
                }

                // read from address space.
                var definition = Server.InternalClient.ReadAttribute<DataTypeDefinitionDataType>(context, dataTypeId, Attributes.DataTypeDefinition);
                // Only the Name part of the BrowseName is kept as the definition name; its
                // namespace index is not carried over. Both attributes are read before any
                // branching, so every uncached lookup costs two attribute reads.
                string name = Server.InternalClient.ReadAttribute<QualifiedName>(context, dataTypeId, Attributes.BrowseName).Name;

                // handle normal case - a type with no DataTypeDefinition. 
                if (definition == null)
                {
                    // determine the built-in data type matching the data type.

                    BuiltInType builtInType = NormeTra.UaBase.TypeUtils.GetBuiltInType(dataTypeId, Server.TypeManager);

                    // With no DataTypeDefinition attribute the type is described only by its
                    // built-in type, which TypeUtils derives from the data type id using the
                    // server's type manager.
                    var genericDef = new NormeTra.UaBase.GenericSimpleDataTypeDefinition(
                        name,
                        dataTypeId,
                        builtInType);

                    // Cached so the next lookup of this id returns at the cache check; field types
                    // of structures that end in this branch are cached here too.
                    m_genericDataTypeDefinitions.Add(dataTypeId, genericDef);

                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Info("Created simple type " + genericDef.Name + " from addressspace.");
                    }

                    return genericDef;
                }

                // The runtime type of the definition picks the branch: an EnumDefinitionDataType
                // covers both enumerations and option sets, and the built-in type decides between
                // them; a StructureDefinitionDataType goes to the structure branch.
                var enumDefinition = definition as EnumDefinitionDataType;

                // handle defintions for enumerations and option sets.
                if (enumDefinition != null)
                {
                    // determine the built-in data type matching the data type.
                    BuiltInType builtInType = NormeTra.UaBase.TypeUtils.GetBuiltInType(dataTypeId, Server.TypeManager);

                    // Declared as the shared base type so the field copy, caching and return below
                    // serve both the enumeration and the option set case.
                    GenericNumberDescriptionDataTypeDefinition genericDef = null;

                    // Only a built-in type of Enumeration yields an enumeration definition; every
                    // other built-in type found for an enum-style definition is treated as an
                    // option set.
                    if (builtInType == BuiltInType.Enumeration)
                    {
                        genericDef = new GenericEnumerationDataTypeDefinition
                        {
                            DataTypeId = dataTypeId,
                            Name = name
                        };
                    }

                    // determine the valid length.
                    else
                    {
                        // Bits_32 stays in place for any built-in type not listed below.
                        GenericOptionSetDataTypeDefinition.Length length = GenericOptionSetDataTypeDefinition.Length.Bits_32;

                        // Example: an option set whose built-in type is UInt16 gets Bits_16, one
                        // that is UInt64 gets Bits_64. The explicit UInt32 case gives the same
                        // value as the starting one.
                        switch (builtInType)
                        {
                            case BuiltInType.Byte: length = GenericOptionSetDataTypeDefinition.Length.Bits_8; break;
                            case BuiltInType.UInt16: length = GenericOptionSetDataTypeDefinition.Length.Bits_16; break;
                            case BuiltInType.UInt32: length = GenericOptionSetDataTypeDefinition.Length.Bits_32; break;
                            case BuiltInType.UInt64: length = GenericOptionSetDataTypeDefinition.Length.Bits_64; break;
                            // An OptionSet derived as an ExtensionObject has no fixed bit width,
                            // so it is marked Dynamic.
                            case BuiltInType.ExtensionObject: length = GenericOptionSetDataTypeDefinition.Length.Dynamic; break;
                        }

                        // The bit width is fixed through the constructor, while DataTypeId and
                        // Name are set by the initializer afterwards.
                        var optionSetDef = new GenericOptionSetDataTypeDefinition(length)
                        {
                            DataTypeId = dataTypeId,
                            Name = name
                        };

                        genericDef = optionSetDef;
                    }

                    // copy the fields.
                    foreach (var field in enumDefinition.Fields)
                    {
                        // Fields are added in the order the address space definition lists them;
                        // AddField is called on the base type, so enumerations and option sets
                        // share this loop.
                        genericDef.AddField(field);
                    }

                    // Unlike structures, enumerations and option sets are cached only after they
                    // are complete, because building them triggers no recursive lookups.
                    m_genericDataTypeDefinitions.Add(dataTypeId, genericDef);

                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Info("Created enumerated type " + genericDef.Name + " from addressspace.");
                    }

                    return genericDef;
                }

                // Reached only when the definition is neither null nor an enum-style definition.
                var structDef = definition as StructureDefinitionDataType;

                // not an enumeration or option set so must be a structure.
                if (structDef != null)
                {
                    // StructureType is copied unchanged from the address space definition, so the
                    // kind of structure read there is kept on the generic definition.
                    GenericStructuredDataTypeDefinition genericDef = new GenericStructuredDataTypeDefinition
                    {
                        DataTypeId = dataTypeId,
                        Name = name,
                        StructureType = structDef.StructureType
                    };

                    // cached before the field types are resolved, so a field of this type (or a
                    // cycle back to it) finds it instead of recursing without end. It is taken out
                    // again if resolving fails.
                    m_genericDataTypeDefinitions.Add(dataTypeId, genericDef);

                    // Wraps the recursive part so the early cache entry can be withdrawn if any
                    // nested lookup or AddField throws.
                    try
                    {
                        // copy the fields.
                        foreach (StructureFieldDataType field in structDef.Fields)
                        {
                            // Each field's data type is resolved by a recursive call, which may
                            // hit the cache, build a simple type, or build another structure.
                            // Example: a structure A with a field of type A finds A already cached
                            // here and returns the partly built instance instead of recursing
                            // again.
                            GenericDataTypeDefinition dataType = GetGenericDataTypeDefinition(context, field.DataType);
                            genericDef.AddField(field, dataType);
                        }

                        // A missing base type leaves SuperType unset.
                        if (structDef.BaseDataType != null)
                        {
                            // The root Structure and Union types are not looked up, so they never
                            // become a SuperType; only a user-level base structure is linked.
                            if (structDef.BaseDataType != DataTypeIds.Structure && structDef.BaseDataType != DataTypeIds.Union)
                            {
                                // The as cast gives null when the base type resolves to a
                                // non-structured definition, so SuperType stays null in that case
                                // rather than failing.
                                genericDef.SuperType = GetGenericDataTypeDefinition(context, structDef.BaseDataType) as NormeTra.UaBase.GenericStructuredDataTypeDefinition;
                            }
                        }
                    }
                    catch
                    {
                        // Withdraws this structure's entry so a later call retries from the
                        // address space instead of returning a half-filled definition; entries
                        // added for field types during the failed attempt stay cached. The bare
                        // throw keeps the original exception and stack trace.
                        m_genericDataTypeDefinitions.Remove(dataTypeId);
                        throw;
                    }

                    if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                    {
                        TraceBase<TraceServerModuleInfo>.Info("Created structured type " + genericDef.Name + " from addressspace.");
                    }

                    return genericDef;
                }

                // this point should  not be reached but if it does the definition is not
                // a valid definition for the type.
                return null;
            }
            finally
            {
                // Exit trace for every path out of the method, including the null return and
                // exceptions.
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= BaseNodeManager.GetGenericDataTypeDefinition");
                }
            }
        }

        /// <summary>
        /// Checks if the supplied parameters to create custom data types are valid.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataType">The data type.</param>
        private void CheckGenericDataTypeArguments(RequestContext context, NormeTra.UaBase.GenericDataTypeDefinition dataType)
        {
            // Called first by each Create method, so invalid settings throw before any node is
            // created or any cache entry is added.
            if (context == null)
            {
                throw new System.ArgumentNullException("context");
            }

            if (dataType == null)
            {
                throw new System.ArgumentNullException("dataType");
            }

            // DataTypeId is required because the Create methods use it as the requested node id,
            // the cache key and the source of the BrowseName namespace index.
            if (dataType.DataTypeId == null)
            {
                throw new System.ArgumentException("dataType.DataType must not be null");
            }

            // The name becomes the BrowseName of the new node, so an empty name is rejected
            // together with a null one.
            if (String.IsNullOrEmpty(dataType.Name))
            {
                throw new System.ArgumentException("dataType.Name  must not be null or empty");
            }
        }

        /// <summary>
        /// Creates a simple non-numberic data type in the Server's AddressSpace.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataType">The data type.</param>
        public void CreateGenericSimpleDataType(RequestContext context, GenericSimpleDataTypeDefinitionSettings dataType)
        {
            // Creates the node under SuperTypeId as both parent and super type, linked with
            // HasSubtype, and passes no DataTypeDefinition. This matches the lookup path, where a
            // type without a definition is read back as a simple type. SuperTypeId is not checked
            // here.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> BaseNodeManager.CreateGenericSimpleDataType");
            }

            try
            {
                // Validation runs before CreateDataTypeNode; the cache entry is added only after
                // the node exists, so a failed node creation leaves the cache unchanged.
                CheckGenericDataTypeArguments(context, dataType);

                // create the node.
                DataTypeNode dataTypeNode = CreateDataTypeNode(context, new CreateDataTypeSettings
                {
                    RequestedNodeId = dataType.DataTypeId,
                    BrowseName = new QualifiedName(dataType.Name, dataType.DataTypeId.NamespaceIndex),
                    ParentNodeId = dataType.SuperTypeId,
                    SuperTypeId = dataType.SuperTypeId,
                    ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                    IsAbstract = dataType.IsAbstract
                });

                // add to caches.
                m_genericDataTypeDefinitions.Add(dataType.DataTypeId, dataType);

                // Reached only after both the node creation and the cache add succeeded.
                if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceServerModuleInfo>.Info("Created simple type " + dataType.Name + ".");
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= BaseNodeManager.CreateGenericSimpleDataType");
                }
            }
        }

        /// <summary>
        /// Creates a new enumeration definition in the Server's AddressSpace.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataType">The data type.</param>
        public void CreateGenericEnumeration(RequestContext context, GenericEnumerationDataTypeDefinitionSettings dataType)
        {
            // The settings object itself is stored as the node's DataTypeDefinition, and the new
            // type is always placed under Enumeration. The EnumStrings or EnumValues property is
            // created next, before caching. If creating that property throws, the node already
            // exists but the id is not cached.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> BaseNodeManager.CreateGenericEnumeration");
            }

            try
            {
                // check for required parameters.
                CheckGenericDataTypeArguments(context, dataType);

                // create the node.
                DataTypeNode dataTypeNode = CreateDataTypeNode(context, new CreateDataTypeSettings
                {
                    RequestedNodeId = dataType.DataTypeId,
                    BrowseName = new QualifiedName(dataType.Name, dataType.DataTypeId.NamespaceIndex),
                    DataTypeDefinition = dataType,
                    ParentNodeId = DataTypeIds.Enumeration,
                    SuperTypeId = DataTypeIds.Enumeration,
                    ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                    IsAbstract = dataType.IsAbstract
                });

                // Must run after CreateDataTypeNode because the property is created as a child of
                // the returned node and its node id is derived from that node's id.
                CreateEnumerationProperty(context, dataType, dataTypeNode);

                // add to caches.
                m_genericDataTypeDefinitions.Add(dataType.DataTypeId, dataType);

                if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceServerModuleInfo>.Info("Created enumerated type " + dataType.Name + ".");
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= BaseNodeManager.CreateGenericEnumeration");
                }
            }
        }

        /// <summary>
        /// Creates a the EnumValues and/or EnumStrings properties depending on the field definition.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataType">The data type.</param>
        /// <param name="node">The node.</param>
        private void CreateEnumerationProperty(RequestContext context, GenericEnumerationDataTypeDefinitionSettings dataType, DataTypeNode node)
        {
            // Chooses between the two standard enumeration properties. EnumStrings can only
            // express values equal to their array positions and carries no descriptions; any other
            // case needs EnumValues.
            bool requiresCustomEnumValues = false;
            // Running position compared against each field value; the post-increment in the test
            // moves it forward once per field.
            int index = 0;

            foreach (GenericEnumerationField field in dataType.Fields)
            {
                // Example: values 0, 1, 2 with no descriptions pass every test and give
                // EnumStrings. Values 0, 2 fail on the second field because 2 differs from 1, so
                // EnumValues is used. A single non-null description forces EnumValues as well.
                // With no fields the loop does not run and an empty EnumStrings array is created.
                if (field.Value != index++ || field.Description != null)
                {
                    requiresCustomEnumValues = true;
                    break;
                }
            }

            // create the property with custom values.
            if (requiresCustomEnumValues)
            {
                ExtensionObjectCollection values = new ExtensionObjectCollection();

                foreach (GenericEnumerationField field in dataType.Fields)
                {
                    // Each field is converted to an EnumField and wrapped in an ExtensionObject,
                    // one entry per field in field order, so the array keeps the fields' own
                    // values and descriptions.
                    values.Add(new ExtensionObject((EnumField)field));
                }

                var value = new Variant(values);

                // The property node id is derived from the data type node id and the property
                // name, in the data type's namespace. The array length is the field count, the
                // value is read-only (CurrentRead), and ParentAsOwner ties the property to the
                // data type node.
                CreateVariableSettings settings = new CreateVariableSettings
                {
                    RequestedNodeId = CreateNodeId(node.NodeId, "EnumValues", NodeClass.Variable, node.NodeId.NamespaceIndex),
                    BrowseName = "EnumValues",
                    DataType = NormeTra.UaBase.DataTypeIds.EnumValueType,
                    ValueRank = ValueRanks.OneDimension,
                    ArrayDimensions = new UInt32Collection() { (UInt32)dataType.Fields.Count },
                    ParentAsOwner = true,
                    AccessLevel = AccessLevels.CurrentRead,
                    ReferenceTypeId = ReferenceTypeIds.HasProperty,
                    ParentNodeId = node.NodeId,
                    TypeDefinitionId = VariableTypeIds.PropertyType,
                    Value = value
                };

                CreateVariable(context, settings);
            }

            // create the property without custom values.
            else
            {
                // Only names are stored here; the index of each name in the array is its value,
                // which is why this branch is used only when values equal positions.
                LocalizedTextCollection values = new LocalizedTextCollection();

                foreach (GenericEnumerationField field in dataType.Fields)
                {
                    values.Add(field.Name);
                }

                CreateVariableSettings settings = new CreateVariableSettings
                {
                    RequestedNodeId = CreateNodeId(node.NodeId, "EnumStrings", NodeClass.Variable, node.NodeId.NamespaceIndex),
                    BrowseName = "EnumStrings",
                    DataType = DataTypeIds.LocalizedText,
                    ValueRank = ValueRanks.OneDimension,
                    ArrayDimensions = new UInt32Collection() { (UInt32)dataType.Fields.Count },
                    ParentAsOwner = true,
                    AccessLevel = AccessLevels.CurrentRead,
                    ReferenceTypeId = ReferenceTypeIds.HasProperty,
                    ParentNodeId = node.NodeId,
                    TypeDefinitionId = VariableTypeIds.PropertyType,
                    Value = new Variant(values)
                };

                // Same placement and access rules as EnumValues, only the name, data type and
                // value differ.
                CreateVariable(context, settings);
            }
        }

        /// <summary>
        /// Creates a new option set definition in the Server's AddressSpace.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataType">The data type.</param>
        public void CreateGenericOptionSet(RequestContext context, GenericOptionSetDataTypeDefinitionSettings dataType)
        {
            // Follows the same validate, create node, add property, then cache sequence as
            // CreateGenericEnumeration. The parent and super type are chosen from the settings'
            // built-in type.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> BaseNodeManager.CreateGenericOptionSet");
            }

            try
            {
                // check for required parameters.
                CheckGenericDataTypeArguments(context, dataType);

                // get the super type id.
                NodeId superTypeId = null;

                // Mirrors the bit-width switch in GetGenericDataTypeDefinition: fixed-width
                // unsigned types become subtypes of the matching integer type, and ExtensionObject
                // becomes a subtype of OptionSet. For any other built-in type superTypeId stays
                // null and is passed to CreateDataTypeNode as such.
                switch (dataType.BuiltInType)
                {
                    case BuiltInType.Byte:
                        {
                            superTypeId = DataTypeIds.Byte;
                            break;
                        }

                    case BuiltInType.UInt16:
                        {
                            superTypeId = DataTypeIds.UInt16;
                            break;
                        }

                    case BuiltInType.UInt32:
                        {
                            superTypeId = DataTypeIds.UInt32;
                            break;
                        }

                    case BuiltInType.UInt64:
                        {
                            superTypeId = DataTypeIds.UInt64;
                            break;
                        }

                    case BuiltInType.ExtensionObject:
                        {
                            superTypeId = DataTypeIds.OptionSet;
                            break;
                        }
                    default:
                        {
                            // cannot get supertype type without a built-in type
                            break;
                        }
                }

                // create the node.
                DataTypeNode node = CreateDataTypeNode(context, new CreateDataTypeSettings
                {
                    RequestedNodeId = dataType.DataTypeId,
                    BrowseName = new QualifiedName(dataType.Name, dataType.DataTypeId.NamespaceIndex),
                    DataTypeDefinition = dataType,
                    ParentNodeId = superTypeId,
                    SuperTypeId = superTypeId,
                    ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                    IsAbstract = dataType.IsAbstract
                });

                // Created before caching and after the node exists, since the property hangs under
                // the returned node.
                CreateOptionSetProperty(context, dataType, node);

                // add to caches.
                m_genericDataTypeDefinitions.Add(dataType.DataTypeId, dataType);

                if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceServerModuleInfo>.Info("Created option set type " + dataType.Name + ".");
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= BaseNodeManager.CreateGenericOptionSet");
                }
            }
        }

        /// <summary>
        /// Creates a the OptionSetValues property depending on the field definition.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataType">The data type.</param>
        /// <param name="node">The node.</param>
        private void CreateOptionSetProperty(RequestContext context, GenericOptionSetDataTypeDefinitionSettings dataType, DataTypeNode node)
        {
            // The array is indexed by field value, from 0 up to the largest value, with null
            // wherever no field has that value. Example: fields with values 0 and 3 give [name0,
            // null, null, name3], four entries. Enumerable.Max throws InvalidOperationException
            // when Fields is empty, so an option set without fields fails here.
            LocalizedTextCollection values = new LocalizedTextCollection();

            // max is computed once in the loop initializer; both max and ii are long, so the
            // values passed to TryGetName are long as well.
            for (long max = dataType.Fields.Max(f => f.Value), ii = 0; ii <= max; ii++)
            {
                string name;

                if (dataType.TryGetName(ii, out name))
                {
                    values.Add(name);
                }
                else
                {
                    values.Add(null);
                }
            }

            // Placed like the enumeration properties: a read-only HasProperty child of the data
            // type node, with a node id derived from it.
            CreateVariableSettings settings = new CreateVariableSettings
            {
                RequestedNodeId = CreateNodeId(node.NodeId, "OptionSetValues", NodeClass.Variable, node.NodeId.NamespaceIndex),
                BrowseName = "OptionSetValues",
                DataType = DataTypeIds.LocalizedText,
                ValueRank = ValueRanks.OneDimension,
                ArrayDimensions = new UInt32Collection() { (UInt32)dataType.Fields.Count },
                ParentAsOwner = true,
                AccessLevel = AccessLevels.CurrentRead,
                ReferenceTypeId = ReferenceTypeIds.HasProperty,
                ParentNodeId = node.NodeId,
                TypeDefinitionId = VariableTypeIds.PropertyType,
                Value = new Variant(values)
            };

            CreateVariable(context, settings);
        }

        /// <summary>
        /// Creates a new structure definition in the Server's AddressSpace.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataType">The data type.</param>
        public void CreateGenericStructure(RequestContext context, GenericStructuredDataTypeDefinitionSettings dataType)
        {
            // Creates the node under the given SuperTypeId and stores the settings object as its
            // DataTypeDefinition. Field types are not resolved or checked here. Encoding nodes are
            // added next, and the id is cached last, after every node has been created.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> BaseNodeManager.CreateGenericStructure");
            }

            try
            {
                CheckGenericDataTypeArguments(context, dataType);

                // create the node.
                NodeId superTypeId = dataType.SuperTypeId;

                DataTypeNode node = CreateDataTypeNode(context, new CreateDataTypeSettings
                {
                    RequestedNodeId = dataType.DataTypeId,
                    BrowseName = new QualifiedName(dataType.Name, dataType.DataTypeId.NamespaceIndex),
                    DataTypeDefinition = dataType,
                    ParentNodeId = superTypeId,
                    SuperTypeId = superTypeId,
                    ReferenceTypeId = ReferenceTypeIds.HasSubtype,
                    IsAbstract = dataType.IsAbstract
                });

                // add encodings.
                if (dataType.BinaryEncodingId != null)
                {
                    // Each encoding is added only when its id is set, so a structure can have any
                    // mix of binary, XML and JSON encodings, including none; the browse names are
                    // the fixed "Default ..." names.
                    AddEncodingNode(context, node, dataType.BinaryEncodingId, "Default Binary");
                }

                if (dataType.XmlEncodingId != null)
                {
                    AddEncodingNode(context, node, dataType.XmlEncodingId, "Default XML");
                }

                if (dataType.JsonEncodingId != null)
                {
                    AddEncodingNode(context, node, dataType.JsonEncodingId, "Default JSON");
                }

                // add to caches.
                m_genericDataTypeDefinitions.Add(dataType.DataTypeId, dataType);

                if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceServerModuleInfo>.Info("Created structured type " + dataType.Name + ".");
                }
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= BaseNodeManager.CreateGenericStructure");
                }
            }
        }

        /// <summary>
        /// Creates an encoding node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="dataTypeNode">The data type node.</param>
        /// <param name="encodingNodeId">The encoding node identifier.</param>
        /// <param name="encodingName">The encoding name.</param>
        private void AddEncodingNode(RequestContext context, Node dataTypeNode, NodeId encodingNodeId, string encodingName)
        {
            // The encoding becomes a child object of the data type node, linked with HasEncoding
            // and created with the caller's requested node id.
            CreateObjectSettings settings = new CreateObjectSettings
            {
                ParentNodeId = dataTypeNode.NodeId,
                ReferenceTypeId = ReferenceTypeIds.HasEncoding,
                RequestedNodeId = encodingNodeId,
                BrowseName = encodingName
            };

            // Every encoding object gets DataTypeEncodingType as its type definition, whatever the
            // encoding name.
            settings.TypeDefinitionId = NormeTra.UaBase.ObjectTypeIds.DataTypeEncodingType;

            CreateObject(context, settings);
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// Returns the methods supported by the manager.
        /// </summary>
        /// <value>The supported methods can be any combination of access of predefined supported
        /// methods which are equal to the constructor functions names of the type </value>
        public virtual AdvancedNodeManagerMethods SupportedMethods
        {
            get
            {
                // Four flags are combined: node metadata, node attributes, attribute reads and
                // attribute writes. Because the property is virtual, a derived manager can return
                // a different combination.
                return AdvancedNodeManagerMethods.GetNodeMetadata
                    | AdvancedNodeManagerMethods.GetNodeAttributes
                    | AdvancedNodeManagerMethods.ReadAttribute
                    | AdvancedNodeManagerMethods.WriteAttribute;
            }
        }
        #endregion
    }
}
