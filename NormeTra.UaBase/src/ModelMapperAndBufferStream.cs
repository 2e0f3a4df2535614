#region Using Directives

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Linq;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Concurrent;
using Microsoft.Win32.SafeHandles;
using NormeTra.UaBase;

#endregion

namespace NormeTra.UaBase
{
    #region ModelMapper

    #region ModelMapper Methods

    /// <summary>
    /// A simple class that provides methods to map UaXXX.NET CLR objects to UA Information Model variables.
    /// </summary>
    public class ModelMapper : IModelMapper
    {
        /// <summary>
        /// Maximum counter of recursions of the ModelMapping's methods.
        /// </summary>
        private static readonly int s_maxRecursionCounter = 50;

        /// <summary>
        /// This method is not intended to be called by the user: it is called internally by the other classes.
        /// </summary>
        ModelHandle IModelMapper.GetModelHandle(StringTable namespaceUris, object instance) => GetModelHandle(namespaceUris, instance);

        /// <summary>
        /// This method is not intended to be called by the user: it is called internally by the other classes.
        /// </summary>
        DataValue IModelMapper.GetValue(IMapperContext context, ModelMapping mapping) => GetValue(context, mapping);

        /// <summary>
        /// This method is not intended to be called by the user: it is called internally by the other classes.
        /// </summary>
        bool IModelMapper.SetValue(IMapperContext context, ModelMapping mapping, DataValue value) => SetValue(context, mapping, value);

        /// <summary>
        /// Return the instance property corresponding to the mapping.
        /// </summary>
        public static DataValue GetValue(IMapperContext context, ModelMapping mapping)
        {
            if (mapping == null)
            {
                return new DataValue(StatusCodes.BadNoData);
            }

            // Read permission is checked before the stored status code, so a non-readable mapping
            // reports BadNotReadable even when its status is also bad.
            if ((mapping.AccessLevel & AccessLevels.CurrentRead) == 0)
            {
                return new DataValue(StatusCodes.BadNotReadable);
            }

            // A bad status left by an earlier failed SetValue is returned as it is, without
            // touching the property.
            if (StatusCode.IsBad(mapping.StatusCode))
            {
                return new DataValue(mapping.StatusCode);
            }

            var mappingProperty = mapping.MappingData as PropertyDescriptor;

            if (mappingProperty != null)
            {
                object value = mappingProperty.GetValue(mapping.Instance);
                DataValue dataValue = null;

                if (StatusCode.IsBad(mapping.StatusCode))
                {
                    dataValue = new DataValue(mapping.StatusCode);
                }
                else
                {
                    var typeInfo = mapping.DataType;

                    // A missing, Null or Variant declared type is replaced by the type of the
                    // actual value, so the Variant gets a concrete type.
                    if (typeInfo == null || typeInfo.BuiltInType == BuiltInType.Null || typeInfo.BuiltInType == BuiltInType.Variant)
                    {
                        typeInfo = TypeInfo.Construct(value);
                    }

                    // The value is cloned so callers never get a reference into the mapped
                    // object's own mutable state.
                    value = TypeUtils.Clone(value); // Make sure we don't return mutable instances of an object of the instance. 
                    dataValue = new DataValue
                    {
                        WrappedValue = new Variant(value, typeInfo),
                        StatusCode = mapping.StatusCode,
                        ServerTimestamp = DateTime.UtcNow
                    };
                }

                // A source timestamp is set only for the Value attribute; other attributes carry
                // only the server timestamp.
                if (mapping.AttributeId == Attributes.Value)
                {
                    dataValue.SourceTimestamp = DateTime.UtcNow;
                }

                return dataValue;
            }

            // Mappings that are not property-based hold a delegate array: index 0 is the get
            // handler, index 1 the set handler.
            var getSetHandlers = mapping.MappingData as Delegate[];

            if (getSetHandlers != null && getSetHandlers.Length > 0)
            {
                var getValueHandler = getSetHandlers[0] as ModelMappingGetValueHandler;

                if (getValueHandler != null)
                {
                    return getValueHandler(context);
                }
            }

            return new DataValue(StatusCodes.BadNotReadable);
        }

        /// <summary>
        /// Gets the value for each specified ModelMapping.
        /// </summary>
        public static List<DataValue> Get(IMapperContext context, object instance, IList<ModelMapping> mappings)
        {
            var values = new List<DataValue>();

            for (int ii = 0; ii < mappings.Count; ii++)
            {
                // Null mappings and mappings without an instance are skipped, so the result can be
                // shorter than mappings and its indexes need not match.
                if (mappings[ii] != null && mappings[ii].Instance != null)
                {
                    DataValue value = GetValue(context, mappings[ii]);
                    values.Add(value);
                }
            }

            return values;
        }

        /// <summary>
        /// Updates the property on an object using the specified mapping and the value passed in.
        /// </summary>
        public static bool SetValue(IMapperContext context, ModelMapping mapping, DataValue value)
        {
            if (mapping == null)
            {
                return false;
            }

            // A write to a non-writable mapping also stores BadNotWritable on the mapping, so
            // later reads of it return that status.
            if ((mapping.AccessLevel & AccessLevels.CurrentWrite) == 0)
            {
                // Access denied.
                mapping.StatusCode = StatusCodes.BadNotWritable;
                return false;
            }

            var mappingProperty = mapping.MappingData as PropertyDescriptor;

            if (mappingProperty != null)
            {
                // A value with a non-good status clears the property to null instead of converting
                // it, and its status is still kept on the mapping.
                if (StatusCode.IsGood(value.StatusCode))
                {
                    try
                    {
                        // A value whose type already matches the property is assigned as it is,
                        // without conversion.
                        if (mappingProperty.PropertyType.IsInstanceOfType(value.Value))
                        {
                            mappingProperty.SetValue(mapping.Instance, value.Value);
                        }
                        else
                        {
                            object convertedValue = value.Value;
                            var targetTi = mapping.DataType;

                            // An ExtensionObject is unwrapped to its Body only when the property
                            // type is not itself an ExtensionObject type; arrays are unwrapped
                            // element by element into an array of the property's element type.
                            if (value.WrappedValue.TypeInfo.BuiltInType == BuiltInType.ExtensionObject)
                            {
                                var fieldType = mapping.FieldType;

                                // Value is ExtensionObject but field type is not.
                                if (!fieldType.Name.Contains(nameof(ExtensionObject)))
                                {
                                    // Set value Body which contains the target instance.
                                    if (value.WrappedValue.TypeInfo.ValueRank == ValueRanks.Scalar)
                                    {
                                        convertedValue = ((ExtensionObject)convertedValue).Body;
                                    }
                                    else
                                    {
                                        var wrappedObjectArray = (Array)convertedValue;
                                        var unwrappedObjectArray = Array.CreateInstance(
                                            fieldType.GetElementType(),
                                            wrappedObjectArray.Length);

                                        for (int ii = 0; ii < unwrappedObjectArray.Length; ii++)
                                        {
                                            unwrappedObjectArray.SetValue(
                                                ((ExtensionObject)wrappedObjectArray.GetValue(ii)).Body,
                                                index: ii);
                                        }

                                        convertedValue = unwrappedObjectArray;
                                    }
                                }
                            }
                            else if (targetTi.BuiltInType == BuiltInType.Enumeration)
                            {
                                // For a nullable enum property the underlying enum type is used,
                                // since Enum.ToObject needs a real enum type.
                                Type enumType = mapping.FieldType;
                                enumType = Nullable.GetUnderlyingType(enumType) ?? enumType;
                                convertedValue = Enum.ToObject(enumType, value.Value);
                            }
                            else if (targetTi != null && targetTi.BuiltInType != BuiltInType.Null && targetTi.BuiltInType != BuiltInType.Variant)
                            {
                                switch (targetTi.BuiltInType)
                                {
                                    // the received enum values from the OPC UA servers are those
                                    // associated with the value of the enum's underlying type
                                    case BuiltInType.Byte:
                                    case BuiltInType.UInt16:
                                    case BuiltInType.UInt32:
                                    case BuiltInType.UInt64:
                                        Type enumType = mapping.FieldType;
                                        enumType = System.Nullable.GetUnderlyingType(enumType) ?? enumType;
                                        // Unsigned integer values go into an enum when the
                                        // property is an enum, and are cast to the declared
                                        // built-in type otherwise.
                                        if (enumType.IsEnum)
                                        {
                                            convertedValue = System.Enum.ToObject(enumType, value.Value);
                                        }
                                        else
                                        {
                                            convertedValue = TypeUtils.Cast(value.Value, targetTi.BuiltInType);
                                        }
                                        break;

                                    default:
                                        convertedValue = TypeUtils.Cast(value.Value, targetTi.BuiltInType);
                                        break;
                                }
                            }

                            mappingProperty.SetValue(mapping.Instance, convertedValue);
                        }
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "Could not convert mapped value for field '{0}'.", new Variant((IEnumerable<QualifiedName>)mapping.BrowsePath));
                        // On a failed conversion the property is set to null and the mapping is
                        // marked BadTypeMismatch, so later reads return that status and not a
                        // stale value.
                        mappingProperty.SetValue(mapping.Instance, null);

                        // Mapping error, set bad status.
                        mapping.StatusCode = StatusCodes.BadTypeMismatch;
                        return false;
                    }
                }
                else
                {
                    mappingProperty.SetValue(mapping.Instance, null);
                }

                // After a write the value's own status is stored on the mapping, so a bad incoming
                // status makes later reads return that status.
                mapping.StatusCode = value.StatusCode;
                return true;
            }

            var getSetHandlers = mapping.MappingData as Delegate[];

            if (getSetHandlers != null && getSetHandlers.Length > 1)
            {
                var setValueHandler = getSetHandlers[1] as ModelMappingSetValueHandler;

                if (setValueHandler != null)
                {
                    setValueHandler(context, value);
                    return true;
                }
            }

            // no mapping.
            return false;
        }

        /// <summary>
        /// Sets the value for each specified ModelMapping.
        /// </summary>
        public static void Set(
            IMapperContext context,
            object instance,
            IList<ModelMapping> mappings,
            IList<DataValue> values)
        {
            // values must line up index for index with mappings; entries without a mapping or
            // instance are skipped and their values ignored.
            for (int ii = 0; ii < mappings.Count; ii++)
            {
                if (mappings[ii] != null && mappings[ii].Instance != null)
                {
                    // update the mapping with the value.
                    SetValue(context, mappings[ii], values[ii]);
                }
            }
        }

        /// <summary>
        /// Gets the model handle.
        /// </summary>
        public static ModelHandle GetModelHandle(StringTable namespaceUris, object instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException(nameof(instance));
            }

            // A handle is built first, but null is returned when the type has no
            // UaTypeDefinitionAttribute.
            var modelHandle = new ModelHandle(instance, (IModelMapper)null);

            // check if the instance represents a UA object.
            var type = instance.GetType();

            var typeDefinition = GetTypeDefinition(type);

            if (typeDefinition == null)
            {
                return null;
            }

            // populate the mappings property on the instance object.
            // start with fields which are interesting.
            var memberInfos = TypeDescriptor.GetProperties(type);

            for (int ii = 0; ii < memberInfos.Count; ii++)
            {
                UpdateBrowsePaths(namespaceUris, instance, browsePaths: null, memberInfos[ii], modelHandle.Mappings);
            }

            return modelHandle;
        }

        /// <summary>
        /// Populates the model mappings for a child instance.
        /// </summary>
        private static void UpdateBrowsePaths(
            StringTable namespaceUris,
            object instance,
            IList<QualifiedName> browsePaths,
            PropertyDescriptor property,
            IList<ModelMapping> mappings,
            int currentRecursionCounter = 1)
        {
            // The recursion cap of 50 stops endless descent through self-referencing or cyclic
            // typed properties.
            if (currentRecursionCounter > s_maxRecursionCounter)
            {
                return;
            }

            var instanceDeclaration = GetInstanceDeclaration(property);

            if (instanceDeclaration == null)
            {
                return;
            }

            string browseName = property.Name;
            string namespaceUri = UaBase.Namespaces.OpcUa;

            if (!string.IsNullOrEmpty(instanceDeclaration.NamespaceUri))
            {
                namespaceUri = instanceDeclaration.NamespaceUri;
            }

            if (!string.IsNullOrEmpty(instanceDeclaration.BrowseName))
            {
                browseName = instanceDeclaration.BrowseName;
            }

            int namespaceIndex = 0;

            if (namespaceUris != null)
            {
                // With a namespace table, a property whose namespace URI is not in the table is
                // skipped with all its children. Without a table, index 0 is used.
                namespaceIndex = namespaceUris.IndexOf(namespaceUri);

                // Must be a variable or object that represents a component.
                if (namespaceIndex == -1)
                {
                    return;
                }
            }

            var typeField = default(Type);
            var valueField = default(object);

            // A property whose type is itself a type definition is handled as a child object: it
            // is descended into rather than mapped as a value.
            if (GetTypeDefinition(property.PropertyType) != null)
            {
                typeField = property.PropertyType;

                if (instance != null)
                {
                    valueField = property.GetValue(instance);
                }
            }

            var browseNameField = new QualifiedName(browseName, (ushort)namespaceIndex);

            // Add an instance mapping unless it is a complex type.
            if (instance != null)
            {
                var mapping = new ModelMapping();
                var browsePath = new List<QualifiedName>();

                bool addMapping = true;

                uint attributeId = instanceDeclaration.AttributeId == 0 ? Attributes.Value
                : instanceDeclaration.AttributeId;

                // An attribute-style declaration first looks for an existing mapping with exactly
                // the parent's path and fills that in, so the parent's node takes this property's
                // value or attribute and no new entry is made.
                if (instanceDeclaration.IsAttribute && browsePaths != null && browsePaths.Count > 0)
                {
                    for (int ii = 0; ii < mappings.Count; ii++)
                    {
                        // Check if browse path separates the value and the attribute by one element
                        if ((mappings[ii].BrowsePath != null) &&
                            (mappings[ii].BrowsePath.Length == browsePaths.Count))
                        {
                            bool mappingExists = true;

                            for (int jj = browsePaths.Count - 1; jj >= 0; jj--)
                            {
                                if (browsePaths[jj] != mappings[ii].BrowsePath[jj])
                                {
                                    mappingExists = false;
                                    break;
                                }
                            }

                            if (mappingExists)
                            {
                                mappings[ii].AttributeId = attributeId;
                                mappings[ii].Instance = instance;
                                mappings[ii].FieldType = property.PropertyType;
                                // An access level of 0 is read as read and write.
                                mappings[ii].AccessLevel = instanceDeclaration.AccessLevel == 0 ? (byte)(AccessLevels.CurrentRead | AccessLevels.CurrentWrite) : instanceDeclaration.AccessLevel;
                                mappings[ii].DataType = TypeInfo.Construct(property.PropertyType);
                                mappings[ii].MappingData = property;

                                addMapping = false;
                                break;
                            }
                        }
                    }
                }

                if (addMapping)
                {
                    if (browsePaths != null)
                    {
                        browsePath.AddRange(browsePaths);
                    }

                    // Attribute-style declarations share the parent's path; only components add
                    // their own browse name.
                    if (!instanceDeclaration.IsAttribute)
                    {
                        browsePath.Add(browseNameField);
                    }

                    mapping.BrowsePath = browsePath.ToArray();
                    mapping.Instance = instance;
                    mapping.FieldType = property.PropertyType;
                    mapping.AttributeId = 0;

                    // Child-object mappings keep AttributeId 0 and no MappingData, so GetValue and
                    // SetValue find neither a property nor handlers and report not readable or
                    // return false.
                    if (typeField == null)
                    {
                        mapping.AttributeId = attributeId;
                        mapping.AccessLevel = instanceDeclaration.AccessLevel == 0 ? (byte)(AccessLevels.CurrentRead | AccessLevels.CurrentWrite) : instanceDeclaration.AccessLevel;
                        mapping.DataType = TypeInfo.Construct(property.PropertyType);
                        mapping.MappingData = property;
                    }

                    mappings.Add(mapping);
                }
            }

            // fields can be either complex types or simple variables/properties.
            if (typeField != null)
            {
                // Children get the parent path plus this browse name; the child instance is the
                // property value, which can be null, and then no mappings are added below it.
                var parentPath = new List<QualifiedName>();

                if (browsePaths != null)
                {
                    parentPath.AddRange(browsePaths);
                }

                parentPath.Add(browseNameField);

                // recursively update member.
                var memberInfos = TypeDescriptor.GetProperties(typeField);

                for (int ii = 0; ii < memberInfos.Count; ii++)
                {
                    UpdateBrowsePaths(namespaceUris, valueField, parentPath, memberInfos[ii], mappings, currentRecursionCounter + 1);
                }
            }
        }

        /// <summary>
        /// Retrieves the UaTypeDefinitionAttribute instance.
        /// </summary>
        private static UaTypeDefinitionAttribute GetTypeDefinition(Type type)
        {
            // Inherited attributes count, so a class derived from a type definition is still
            // treated as one.
            object[] attributes = type.GetCustomAttributes(inherit: true);

            if (attributes == null || attributes.Length == 0)
            {
                return null;
            }

            // look for a type identifier attribute.
            for (int ii = 0; ii < attributes.Length; ii++)
            {
                var typeDefinition = attributes[ii] as UaTypeDefinitionAttribute;

                if (typeDefinition != null)
                {
                    return typeDefinition;
                }
            }

            return null;
        }

        /// <summary>
        /// Retrieves the InstanceDeclarationAttribute instance.
        /// </summary>
        private static UaInstanceDeclarationAttribute GetInstanceDeclaration(PropertyDescriptor member)
        {
            for (int ii = 0; ii < member.Attributes.Count; ii++)
            {
                var instanceDeclaration = member.Attributes[ii] as UaInstanceDeclarationAttribute;

                if (instanceDeclaration != null)
                {
                    return instanceDeclaration;
                }
            }

            return null;
        }
    }

    #endregion
    #endregion

    #region ModelMapping

    /// <summary>
    /// Defines a mapping between an instance of an object and a path in the address space.
    /// </summary>
    public class ModelMapping : IFormattable
    {
        #region Constructors

        /// <summary>
        /// Constructs a new instance.
        /// </summary>
        public ModelMapping()
        {
            AttributeId = Attributes.Value;
        }

        /// <summary>
        /// Contructs a new instance.
        /// </summary>
        public ModelMapping(QualifiedName[] browseNames)
        {
            BrowsePath = browseNames;
            AttributeId = Attributes.Value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelMapping"/> class.
        /// </summary>
        public ModelMapping(ushort namespaceIndex, params string[] browseNames)
        {
            if (browseNames != null)
            {
                BrowsePath = new QualifiedName[browseNames.Length];

                for (int ii = 0; ii < browseNames.Length; ii++)
                {
                    BrowsePath[ii] = new QualifiedName(browseNames[ii], namespaceIndex);
                }
            }

            AttributeId = Attributes.Value;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The path it takes to find the node which corresponds to the object.
        /// </summary>
        public QualifiedName[] BrowsePath { get; internal set; }

        /// <summary>
        /// The AtributeId whose value wrapped in the Object.
        /// </summary>
        public uint AttributeId { get; internal set; }

        /// <summary>
        /// The DataType for a Variable or VariableType node.
        /// </summary>
        public TypeInfo DataType { get; internal set; }

        /// <summary>
        /// The AccessLevel for a Variable or VariableType node.
        /// </summary>
        public byte AccessLevel { get; internal set; }

        /// <summary>
        /// The object associated with the node.
        /// </summary>
        public object Instance { get; internal set; }

        /// <summary>
        /// The type of the property or field associated with the node.
        /// </summary>
        public Type FieldType { get; internal set; }

        /// <summary>
        /// The NodeId of the node associated with path.
        /// </summary>
        public NodeId NodeId { get; set; }

        /// <summary>
        /// The status code for the property or field associated with the node.
        /// </summary>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// The opaque data used to access the property or field.
        /// </summary>
        public object MappingData { get; set; }
        #endregion

        #region Public ToString Methods

        /// <summary>
        /// Returns a string that can be used as an identifier.
        /// </summary>
        public override string ToString()
        {
            return ToString(format: null, formatProvider: null);
        }

        /// <summary>
        /// Formats the value of the browse path or node id.
        /// </summary>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // The identifier is represented by the BrowsePath property.
            if (BrowsePath != null)
            {
                // A browse path takes precedence over the NodeId when both are set.
                return AbsoluteName.ToString(BrowsePath);
            }

            // The identifier is represented by the NodeId property.
            if (NodeId != null)
            {
                return NodeId.ToString(format: null, formatProvider: null);
            }

            // No identifier.
            return "(empty)";
        }
        #endregion
    }
    #endregion

    #region UaAutoNodeVersionAttribute Class

    /// <summary>
    /// The UaAutoNodeVersion attribute. If is used on an UaBase.NET object class, a node will be created automatically if the address space is copied.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class UaAutoNodeVersionAttribute : Attribute
    {
        /// <summary>
        /// If a node is created automatically if the address space is copied.
        /// </summary>
        public bool CreateNode { get; set; } = true;
    }

    #endregion

    #region UaEventAttribute

    /// <summary>
    /// Declares an event in a notifier reference.
    /// </summary>
    [AttributeUsage(AttributeTargets.Event)]
    public sealed class UaEventAttribute : Attribute
    {
    }
    #endregion

    #region UaInstanceDeclarationAttribute Class

    /// <summary>
    /// An attribute which tags a component of a type as a instance declaration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UaInstanceDeclarationAttribute : Attribute
    {
        /// <summary>
        /// The browse name of the instance.
        /// </summary>
        public string BrowseName { get; set; }

        /// <summary>
        /// The namespace uri of the instance declaration.
        /// </summary>
        public string NamespaceUri { get; set; }

        /// <summary>
        /// The AttributeId of the Variable representing the Value. A value of 0 is treated as the Value attribute (13).
        /// </summary>
        public uint AttributeId { get; set; }

        /// <summary>
        /// True if the instance is treated as a Variable representing the Value of the Object. The default value is false.
        /// </summary>
        public bool IsValue
        {
            get
            {
                // IsValue is true only for an attribute-style declaration on the Value attribute;
                // setting it to either value turns both on.
                return IsAttribute && AttributeId == Attributes.Value;
            }
            set
            {
                IsAttribute = true;
                AttributeId = Attributes.Value;
            }
        }

        /// <summary>
        /// True if the instance is located using the IsValue attribute. The default value is false.
        /// </summary>
        public bool IsAttribute { get; set; }

        /// <summary>
        /// The AccessLevel of the Variable representing the instance. The default value is 0.
        /// </summary>
        public byte AccessLevel { get; set; }
    }

    #endregion

    #region UaNotifierAttribute
    /// <summary>
    /// Declares a notifier.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public sealed class UaNotifierAttribute : Attribute
    {
    }
    #endregion

    #region UaPlaceholderDeclarationAttribute Class

    /// <summary>
    /// An attribute which tags a component of a model as a placeholder declaration.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UaPlaceholderDeclarationAttribute : Attribute
    {
        /// <summary>
        /// The browse name of the instance.
        /// </summary>
        public string BrowseName { get; set; }

        /// <summary>
        /// The namespace uri of the placeholder declaration.
        /// </summary>
        public string NamespaceUri { get; set; }
    }

    #endregion

    #region UaReferenceAttribute Class

    /// <summary>
    /// An attribute which tags a member of a type as a reference.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UaReferenceAttribute : Attribute
    {
        /// <summary>
        /// The NodeId of the reference type. The default value is the Organizes reference type.
        /// </summary>
        public object ReferenceTypeId { get; set; } = 35u;

        /// <summary>
        /// The namespace uri of the reference node.
        /// </summary>
        public string NamespaceUri { get; set; }

        /// <summary>
        /// True for bidirection reference types. The default value is true. 
        /// </summary>
        public bool IsBidirectional { get; set; } = true;

        /// <summary>
        /// True if the reference is an inverse reference, i.e. in the reverse direction. The default value is false.
        /// </summary>
        public bool IsInverse { get; set; }

        /// <summary>
        /// Gets the expanded node id.
        /// </summary>
        public ExpandedNodeId ExpandedNodeId
        {
            get
            {
                // A uint identifier is the default, so an unset ReferenceTypeId gives a numeric
                // node id of 35; unsupported identifier types throw.
                switch (ReferenceTypeId)
                {
                    case byte[] identifier: return new ExpandedNodeId(identifier, NamespaceUri);
                    case string identifier: return new ExpandedNodeId(identifier, NamespaceUri);
                    case uint identifier: return new ExpandedNodeId(identifier, NamespaceUri);
                    case int identifier when identifier >= 0: return new ExpandedNodeId((uint)identifier, NamespaceUri);
                    case Guid identifier: return new ExpandedNodeId(identifier, NamespaceUri);
                    case Uuid identifier: return new ExpandedNodeId((Guid)identifier, NamespaceUri);
                    case null: return null;
                    default: throw new NotSupportedException($"The type {ReferenceTypeId.GetType()} is not supported as node identifier.");
                }
            }
        }
    }

    #endregion

    #region UaTypeDefinitionAttribute Class

    /// <summary>
    /// An attribute which tags a class as a type definition.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class UaTypeDefinitionAttribute : Attribute
    {
        /// <summary>
        /// The NodeId of a structure.
        /// </summary>
        public object NodeId { get; set; }

        /// <summary>
        /// The namespace uri of the type definition.
        /// </summary>
        public string NamespaceUri { get; set; }

        /// <summary>
        /// Gets the expanded node id.
        /// </summary>
        public ExpandedNodeId ExpandedNodeId
        {
            get
            {
                // A null NodeId gives a null ExpandedNodeId rather than throwing.
                switch (NodeId)
                {
                    case byte[] identifier: return new ExpandedNodeId(identifier, NamespaceUri);
                    case string identifier: return new ExpandedNodeId(identifier, NamespaceUri);
                    case uint identifier: return new ExpandedNodeId(identifier, NamespaceUri);
                    case int identifier when identifier >= 0: return new ExpandedNodeId((uint)identifier, NamespaceUri);
                    case Guid identifier: return new ExpandedNodeId(identifier, NamespaceUri);
                    case Uuid identifier: return new ExpandedNodeId((Guid)identifier, NamespaceUri);
                    case null: return null;
                    default: throw new NotSupportedException($"The type {NodeId.GetType()} is not supported as node identifier.");
                }
            }
        }
    }

    #endregion
}

namespace NormeTra.UaBase
{
    #region BufferStream Class

    /// <summary>
    /// Stores buffers associated with a block of memory.
    /// </summary>
    public class BufferStream : Stream
    {
        #region Private Types

        private struct Coordinate
        {
            public int Index;
            public int Offset;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Converts a single offset value to a pair (index, offset).
        /// </summary>
        private Coordinate ToXY(int pos)
        {
            var coord = new Coordinate();

            int remainder = pos;

            for (int ii = 0; ii < m_buffers.Count; ii++)
            {
                // A position at the exact end of a chunk stays in that chunk (Offset == Count)
                // rather than moving to the next one, so a chunk-aligned end of data does not need
                // an extra buffer. With chunks of 100, position 100 maps to (0, 100), not (1, 0).
                if (remainder > m_buffers[ii].Count)
                {
                    coord.Index++;
                    remainder -= m_buffers[ii].Count;
                }
                else
                {
                    coord.Offset = remainder;
                    remainder = 0;
                    break;
                }
            }

            // Positions past the allocated buffers are mapped as if every chunk were full, so
            // Write and SetLength can work out how many chunks to add. With a chunk size of 100
            // and one buffer, position 250 maps to (2, 50).
            if (remainder > 0 && m_chunkSize > 0)
            {
                coord.Index = pos / m_chunkSize;
                coord.Offset = pos % m_chunkSize;
            }

            return coord;
        }

        /// <summary>
        /// Converts a pair (xIndex, xOffset) to a single offset value.
        /// </summary>
        private int FromXY(Coordinate pos)
        {
            int xy = 0;

            // Only existing buffers are summed; a coordinate whose index is past the last buffer
            // counts just its own offset on top of the total.
            for (int ii = 0; ii < pos.Index && ii < m_buffers.Count; ii++)
            {
                xy += m_buffers[ii].Count;
            }

            xy += pos.Offset;

            return xy;
        }
        #endregion

        private bool m_closed;
        private readonly bool m_readOnly;
        private readonly BufferManager m_bufferManager;
        private Coordinate m_position;
        private Coordinate m_endOfData;
        private readonly int m_chunkSize;
        private readonly int m_headerSize;
        private readonly int m_footerSize;
        private readonly int m_maxChunkCount;
        private readonly BufferCollection m_buffers;

        #region Constructors

        /// <summary>
        /// Creates a writeable buffer stream. 
        /// </summary>
        public BufferStream(BufferManager bufferManager, int maxChunkSize, int maxChunkCount, int headerSize = 0, int footerSize = 0)
        {
            m_bufferManager = bufferManager;
            m_maxChunkCount = maxChunkCount;
            // Each pooled buffer is maxChunkSize bytes, but only the middle part is data; the
            // header and footer bytes are reserved around it. With maxChunkSize 8192, header 24
            // and footer 16, each chunk holds 8152 data bytes starting at offset 24.
            m_chunkSize = maxChunkSize - headerSize - footerSize;
            m_footerSize = footerSize;
            m_headerSize = headerSize;
            m_buffers = new BufferCollection();

            // A writable stream always starts with one empty chunk, so index 0 is valid before
            // anything is written.
            var buffer = bufferManager.TakeBuffer(maxChunkSize, nameof(BufferStream) + "." + nameof(BufferStream));
            m_buffers.Add(new ArraySegment<byte>(buffer, headerSize, m_chunkSize));
        }

        /// <summary>
        /// Creates a readonly buffer stream. 
        /// </summary>
        public BufferStream(BufferCollection buffers)
        {
            m_buffers = buffers;
            m_readOnly = true;
            // The readonly constructor treats every given byte as data; an empty collection makes
            // these lines throw.
            m_endOfData.Index = buffers.Count - 1;
            m_endOfData.Offset = buffers[buffers.Count - 1].Count;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The underlying buffer collection.
        /// </summary>
        public BufferCollection Buffers => m_buffers;

        #endregion

        #region Overridden Methods

        // overridden - Dispose(bool)
        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // On dispose the last chunk is cut down to the bytes actually written, so
                // consumers of Buffers see exact segment lengths. A full last chunk is left as it
                // is.
                if (!m_readOnly && m_endOfData.Offset < m_chunkSize)
                {
                    var segment = m_buffers[m_endOfData.Index];
                    m_buffers[m_endOfData.Index] = new ArraySegment<byte>(segment.Array, segment.Offset, m_endOfData.Offset);
                }

                m_closed = true;
            }

            base.Dispose(disposing);
        }

        // overridden - properties

        /// <summary>
        /// Whether the stream can be read.
        /// </summary>
        public override bool CanRead => true;

        /// <summary>
        /// Whether the stream can be seek.
        /// </summary>
        public override bool CanSeek => true;

        /// <summary>
        /// Whether the stream can be written.
        /// </summary>
        public override bool CanWrite => !m_readOnly;

        /// <summary>
        /// The length of the stream.
        /// </summary>
        public override long Length => FromXY(m_endOfData);

        /// <summary>
        /// The poistion in the stream for readwriteseek operations.
        /// </summary>
        public override long Position
        {
            get
            {
                return FromXY(m_position);
            }
            set
            {
                Seek(value, SeekOrigin.Begin);
            }
        }

        // overridden - methods

        /// <summary>
        /// Flushes the contents of the buffer to the underlying stream.
        /// </summary>
        public override void Flush()
        {
        }

        /// <summary>
        /// Reads a block of data from the stream.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (buffer == null || buffer.Length < offset + count)
            {
                throw new ArgumentException(nameof(buffer));
            }

            if (offset < 0)
            {
                throw new ArgumentException(nameof(offset));
            }

            if (count < 0)
            {
                throw new ArgumentException(nameof(count));
            }

            if (m_closed)
            {
                throw new InvalidOperationException("Stream has been closed.");
            }

            var posX = m_position;
            // The end coordinate is computed from the current position plus count; reads that
            // would pass the end of data throw instead of returning fewer bytes.
            var posY = ToXY(FromXY(m_position) + count);

            // The end-of-data check uses the offset only when the end falls in the last buffer;
            // end of data is assumed to lie in the last buffer.
            if (posY.Index >= m_buffers.Count || (posY.Index == m_buffers.Count - 1 && posY.Offset > m_endOfData.Offset))
            {
                throw new ArgumentException(nameof(offset));
            }

            // find the start posX in the buffers.
            int bytesCopied = 0;

            // read in first segment.
            var segment = m_buffers[posX.Index];

            if (posX.Index == posY.Index)
            {
                // When start and end fall in the same chunk this is simply count.
                bytesCopied = posY.Offset - posX.Offset;
            }
            else
            {
                // The first chunk is read from posX.Offset to the end of its segment; the
                // segment's own Count is used because a readonly stream's chunks can differ in
                // size.
                bytesCopied = segment.Count - posX.Offset;
            }

            Buffer.BlockCopy(segment.Array, segment.Offset + posX.Offset, buffer, offset, bytesCopied);

            // copy bytes in intermediate segments.
            for (int ii = posX.Index + 1; ii < posY.Index; ii++)
            {
                segment = m_buffers[ii];

                Buffer.BlockCopy(segment.Array, segment.Offset, buffer, offset + bytesCopied, segment.Count);

                bytesCopied += segment.Count;
            }

            // copy bytes in last segment.
            if (posX.Index != posY.Index)
            {
                segment = m_buffers[posY.Index];

                Buffer.BlockCopy(segment.Array, segment.Offset, buffer, offset + bytesCopied, posY.Offset);

                bytesCopied += posY.Offset;
            }

            // The position becomes the end coordinate, which may be at Offset == Count of a chunk,
            // matching how ToXY places chunk boundaries.
            m_position = posY;

            return bytesCopied;
        }

        /// <summary>
        /// Seeks to the specified position in the stream.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            if (m_closed)
            {
                throw new InvalidOperationException("Stream has been closed.");
            }

            long position = 0;

            if (origin == SeekOrigin.Current)
            {
                position = offset + FromXY(m_position);
            }
            else if (origin == SeekOrigin.Begin)
            {
                position = offset;
            }
            else if (origin == SeekOrigin.End)
            {
                position = offset + FromXY(m_endOfData);
            }

            // limit size to maximum portable buffer length.
            if (position > Int32.MaxValue)
            {
                position = Int32.MaxValue;
            }
            else if (position < 0)
            {
                position = 0;
            }

            // check for seek past the end.
            var pos = ToXY((int)position);

            // Seeking past the end of data lands on the end of data; seek never grows the stream,
            // unlike SetLength.
            if (pos.Index >= m_buffers.Count)
            {
                pos = m_endOfData;
            }
            else if (pos.Index == m_buffers.Count - 1 && m_endOfData.Offset < pos.Offset)
            {
                pos = m_endOfData;
            }

            // update the current position.
            m_position = pos;

            // return the new position.
            return FromXY(pos);
        }

        /// <summary>
        /// Sets the length of the stream.
        /// </summary>
        public override void SetLength(long value)
        {
            if (m_closed)
            {
                throw new InvalidOperationException("Stream has been closed.");
            }

            if (m_readOnly)
            {
                throw new InvalidOperationException("Stream is readonly.");
            }

            // check for invalid lengths.
            if (value < 0)
            {
                throw new ArgumentException(nameof(value));
            }

            // limit size to maximum portable buffer length.
            if (value > Int32.MaxValue)
            {
                value = Int32.MaxValue;
            }

            var length = ToXY((int)value);

            // add extra buffers at end - if the last chunk is filled then start a new one.
            if (length.Index + 1 > m_maxChunkCount)
            {
                throw new StatusException(StatusCodes.BadResponseTooLarge, "Message size would be too big.");
            }

            // Growing takes fresh pool buffers sized like the first one, with the same header and
            // footer space reserved.
            if (m_buffers.Count <= length.Index)
            {
                while (m_buffers.Count <= length.Index)
                {
                    var buffer = m_bufferManager.TakeBuffer(m_chunkSize + m_headerSize + m_footerSize, nameof(BufferStream) + "." + nameof(SetLength));
                    m_buffers.Add(new ArraySegment<byte>(buffer, m_headerSize, m_chunkSize));
                }
            }

            // allow truncation of the buffer.
            else if (m_buffers.Count > length.Index + 1)
            {
                // Truncation gives whole trailing buffers back to the pool; the new last chunk
                // keeps its full size, and only m_endOfData records the cut.
                while (m_buffers.Count > length.Index + 1)
                {
                    var segment = m_buffers[m_buffers.Count - 1];

                    m_bufferManager.ReturnBuffer(segment.Array, nameof(BufferStream) + "." + nameof(SetLength));
                    m_buffers.RemoveAt(m_buffers.Count - 1);
                }
            }

            m_endOfData = length;
        }

        /// <summary>
        /// Write a block of bytes to the stream.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_closed)
            {
                throw new InvalidOperationException("Stream has been closed.");
            }

            if (m_readOnly)
            {
                throw new InvalidOperationException("Stream is readonly.");
            }

            if (buffer == null || buffer.Length < offset + count)
            {
                throw new ArgumentException(nameof(buffer));
            }

            if (offset < 0)
            {
                throw new ArgumentException(nameof(offset));
            }

            if (count < 0)
            {
                throw new ArgumentException(nameof(count));
            }

            var posX = m_position;
            var posY = ToXY(FromXY(m_position) + count);

            // The chunk limit is checked only when a write crosses into another chunk; a write
            // that stays inside the current chunk is never refused.
            if (posX.Index != posY.Index && posY.Index + 1 > m_maxChunkCount)
            {
                throw new StatusException(StatusCodes.BadResponseTooLarge, "Message size would be too big.");
            }

            // fill in missing buffers.
            if (m_buffers.Count <= posY.Index)
            {
                // Missing chunks are allocated before copying, so every chunk index up to posY
                // exists for the copies below.
                while (m_buffers.Count <= posY.Index)
                {
                    var buffer2 = m_bufferManager.TakeBuffer(m_chunkSize + m_headerSize + m_footerSize, nameof(BufferStream) + "." + nameof(Write));
                    m_buffers.Add(new ArraySegment<byte>(buffer2, m_headerSize, m_chunkSize));
                }
            }

            // find the start posX in the buffers.
            int bytesCopied = 0;

            // copy bytes to first segment.
            var segment = m_buffers[posX.Index];

            if (posX.Index == posY.Index)
            {
                bytesCopied = posY.Offset - posX.Offset;
            }
            else
            {
                // Writable chunks all have m_chunkSize bytes, so the first chunk takes what is
                // left of it and whole middle chunks take m_chunkSize each. Writing 250 bytes at
                // position 30 with 100-byte chunks copies 70, 100 and 80 bytes.
                bytesCopied = m_chunkSize - posX.Offset;
            }

            Buffer.BlockCopy(buffer, offset, segment.Array, segment.Offset + posX.Offset, bytesCopied);

            // copy bytes to intermediate segments.
            for (int ii = posX.Index + 1; ii < posY.Index; ii++)
            {
                segment = m_buffers[ii];

                Buffer.BlockCopy(buffer, offset + bytesCopied, segment.Array, segment.Offset, m_chunkSize);

                bytesCopied += m_chunkSize;
            }

            // copy bytes in last segment.
            if (posX.Index != posY.Index)
            {
                segment = m_buffers[posY.Index];

                Buffer.BlockCopy(buffer, offset + bytesCopied, segment.Array, segment.Offset, posY.Offset);

                bytesCopied += posY.Offset;
            }

            m_position = posY;

            // update end of data.
            if (m_position.Index > m_endOfData.Index)
            {
                m_endOfData = m_position;
            }
            else if (m_position.Index == m_endOfData.Index && m_position.Offset > m_endOfData.Offset)
            {
                m_endOfData.Offset = m_position.Offset;
            }
        }
        #endregion
    }
    #endregion
}
