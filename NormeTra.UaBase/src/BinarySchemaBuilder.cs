/*
 * Converts between OPC binary type dictionaries (StructuredType and EnumeratedType descriptions)
 * and the generic data type model, in both directions. Every known description sits in one index
 * keyed by qualified name. SetDictionary rebuilds that index from two embedded standard
 * dictionaries plus the caller's, and AddDictionary, AddStructure and AddEnumeration add to it.
 * AddStructure and AddEnumeration turn generic definitions into binary descriptions, and nested
 * field types are registered in the same index along the way. NewTypeFromDictionary goes the other
 * way, building generic types recursively. GetDictionary writes out the indexed types of
 * NamespaceUri with each type's dependencies placed first.
 */
using System;
using System.Reflection;
using System.Xml;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using NormeTra.OpcBinary;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A class which builds a binary schema from a set of generic structure and enumerated data type definitions.
    /// </summary>
    public class BinarySchemaBuilder
    {
        #region Private Members

        // normal namespace for BSD files defined in the specification.
        private const string BinarySchemaNamespaceUri = "http://opcfoundation.org/BinarySchema/";

        // normal namespace for standard types defined in the specification.
        private const string BuiltInTypesNamespaceUri = "http://opcfoundation.org/UA/";

        /// <summary>
        /// Index of every known binary type description, keyed by qualified name. IndexDictionary,
        /// AddStructure, AddEnumeration and the nested-type branches of AddFieldToStructure write
        /// to it. FindDependentTypes, GetDictionary, NewTypeFromDictionary and TypeExists read from
        /// it. IndexDictionary overwrites an entry with the same name, while AddStructure and
        /// AddEnumeration throw on a duplicate.
        /// </summary>
        private readonly Dictionary<XmlQualifiedName, TypeDescription> m_types;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the dictionary id.
        /// </summary>
        /// <value>The dictionary id.</value>
        public NodeId DictionaryId { get; set; }

        /// <summary>
        /// Gets the namespace uri for the types in the schema.
        /// </summary>
        /// <value>The namespace URI.</value>
        public string NamespaceUri { get; private set; }

        /// <summary>
        /// Gets the set of referenced types that are not in the scope of this builder.
        /// </summary>
        /// <value>The unknown types.</value>
        public HashSet<XmlQualifiedName> UnknownTypes { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BinarySchemaBuilder"/> class.
        /// </summary>
        public BinarySchemaBuilder()
        {
            // Only creates the empty index. The standard types are indexed only once SetDictionary
            // runs, so after this constructor or the namespace one UnknownTypes stays null and
            // TypeExists finds nothing.
            m_types = new Dictionary<XmlQualifiedName, TypeDescription>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinarySchemaBuilder"/> class.
        /// </summary>
        /// <param name="namespaceUri">The namespace URI.</param>
        public BinarySchemaBuilder(string namespaceUri)
            : this()
        {
            // The namespace chosen here is the one GetDictionary filters on. Only types later
            // added under this exact namespace URI are emitted.
            NamespaceUri = namespaceUri;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinarySchemaBuilder"/> class.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        public BinarySchemaBuilder(byte[] dictionary)
            : this()
        {
            // The bytes are read as an XML binary schema document and deserialized into a
            // TypeDictionary. That dictionary then gets the same treatment as in the
            // TypeDictionary constructor.
            using (MemoryStream ostrm = new MemoryStream(dictionary))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(TypeDictionary));

                using (XmlReader reader = XmlReader.Create(ostrm, Utils.DefaultXmlReaderSettings()))
                {
                    TypeDictionary definitions = (TypeDictionary)serializer.Deserialize(reader);
                    // The target namespace is taken from the document itself, so GetDictionary
                    // later emits exactly the types this document declares, plus any added under
                    // the same namespace.
                    NamespaceUri = definitions.TargetNamespace;
                    // SetDictionary clears the index, loads the standard types and then indexes
                    // this document. Its result is kept so the caller can inspect field types that
                    // none of these dictionaries resolve.
                    UnknownTypes = SetDictionary(definitions);
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinarySchemaBuilder"/> class.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        public BinarySchemaBuilder(TypeDictionary dictionary)
            : this()
        {
            // The namespace is set before indexing. SetDictionary itself neither reads nor changes
            // NamespaceUri.
            NamespaceUri = dictionary.TargetNamespace;
            UnknownTypes = SetDictionary(dictionary);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Appends to the types list, depth first, every indexed structure in namespaceUri that the
        /// given type reaches through its fields, with each one after its own dependencies. Fields
        /// whose type belongs to another namespace, such as the built-in ones, are left out.
        /// Non-structured types have no fields and add nothing. Names missing from the index are
        /// skipped without error.
        /// </summary>
        private void FindDependentTypes(
            string namespaceUri,
            TypeDescription type,
            List<TypeDescription> types,
            Dictionary<XmlQualifiedName, TypeDescription> foundTypes)
        {
            StructuredType structuredType = type as StructuredType;

            if (structuredType != null)
            {
                if (structuredType.Field != null)
                {
                    // Only direct field types are followed here; each one's own fields are handled
                    // by the recursive call below.
                    foreach (FieldType field in structuredType.Field)
                    {
                        // check for an external type.
                        if (field.TypeName != null && namespaceUri == field.TypeName.Namespace)
                        {
                            // check if already found.
                            if (!foundTypes.ContainsKey(field.TypeName))
                            {
                                TypeDescription fieldType = null;

                                if (m_types.TryGetValue(field.TypeName, out fieldType))
                                {
                                    // make sure the type is not added twice.
                                    foundTypes.Add(field.TypeName, fieldType);
                                    // The type is marked as found before the recursion, which
                                    // stops cycles. Example: if A has a field of type B and B one
                                    // of type A, then A is already marked by GetDictionary, B is
                                    // marked and searched, A is skipped, B is appended and then A
                                    // is appended.
                                    FindDependentTypes(namespaceUri, fieldType, types, foundTypes);
                                    types.Add(fieldType);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Maps a built-in type to the name used in a binary schema field. Most primitives keep
        /// their enum name in the binary schema namespace. Every other built-in, such as NodeId or
        /// Variant, keeps its enum name but is placed in the UA types namespace.
        /// </summary>
        private static XmlQualifiedName GetBinaryTypeName(BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Boolean: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.SByte: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.Byte: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.Int16: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.UInt16: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.Int32: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.UInt32: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.Int64: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.UInt64: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.Float: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.Double: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                // String is written as CharArray. NewSimpleTypeFromDictionary maps both CharArray
                // and String back to BuiltInType.String, so the round trip keeps the type.
                case BuiltInType.String: { return new XmlQualifiedName("CharArray", BinarySchemaNamespaceUri); }
                case BuiltInType.DateTime: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.Guid: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                case BuiltInType.ByteString: { return new XmlQualifiedName(type.ToString(), BinarySchemaNamespaceUri); }
                // Example: BuiltInType.ExtensionObject becomes ExtensionObject in the UA
                // namespace, which GetDictionary lists as an import.
                default: { return new XmlQualifiedName(type.ToString(), BuiltInTypesNamespaceUri); }
            }
        }

        /// <summary>
        /// Writes the UInt32 prefix fields that carry an array field's size and returns the name
        /// the array field must use as its LengthField. AddField calls it only for a ValueRank of
        /// zero or more, so the first branch sees only rank zero. Any switch condition is copied
        /// onto every prefix field, so the prefix is present exactly when the value itself is.
        /// </summary>
        private string AddLengthField(
            GenericStructureDataTypeField definition,
            List<FieldType> fields,
            int valueRank,
            string switchField,
            long switchValue)
        {
            // array of any rank starts with field dimensioncount.
            if (valueRank <= 0)
            {
                // For a rank of zero or less, the dimension count comes first. The next field is
                // an array of that many UInt32 dimension sizes, linked through its LengthField.
                FieldType dimensionCount = new FieldType()
                {
                    Name = definition.Name + "DimensionCount",
                    TypeName = GetBinaryTypeName(BuiltInType.UInt32)
                };

                // Example: a field named Data gives DataDimensionCount followed by DataDimensions,
                // and AddField then sets Data's LengthField to DataDimensions.
                FieldType dimensions = new FieldType()
                {
                    Name = definition.Name + "Dimensions",
                    TypeName = GetBinaryTypeName(BuiltInType.UInt32),
                    LengthField = dimensionCount.Name
                };

                // The cast to uint keeps only the low 32 bits of switchValue. Callers pass a uint
                // switch value or the constants 0 and 1.
                if (!String.IsNullOrEmpty(switchField))
                {
                    dimensionCount.SwitchField = switchField;
                    dimensionCount.SwitchValue = (uint)switchValue;
                    dimensionCount.SwitchValueSpecified = true;

                    dimensions.SwitchField = switchField;
                    dimensions.SwitchValue = (uint)switchValue;
                    dimensions.SwitchValueSpecified = true;
                }

                fields.Add(dimensionCount);
                fields.Add(dimensions);

                return dimensions.Name;
            }

            // vector only has a length.
            if (valueRank == 1)
            {
                // Example: a one-dimensional field named Items gives an ItemsCount UInt32 field,
                // and AddField then points Items at ItemsCount.
                FieldType length = new FieldType()
                {
                    Name = definition.Name + "Count",
                    TypeName = GetBinaryTypeName(BuiltInType.UInt32)
                };

                if (!String.IsNullOrEmpty(switchField))
                {
                    length.SwitchField = switchField;
                    length.SwitchValue = (uint)switchValue;
                    length.SwitchValueSpecified = true;
                }

                fields.Add(length);

                return length.Name;
            }

            // matrix has fixed number of dimensions and no length.
            FieldType matrix = new FieldType()
            {
                Name = definition.Name + "Dimensions",
                TypeName = GetBinaryTypeName(BuiltInType.UInt32),
                Length = (uint)valueRank,
                LengthSpecified = true
            };

            // The switch condition is copied so the dimension array is read only when the value it
            // describes is present.
            if (!String.IsNullOrEmpty(switchField))
            {
                matrix.SwitchField = switchField;
                matrix.SwitchValue = (uint)switchValue;
                matrix.SwitchValueSpecified = true;
            }

            // Example: a rank of 3 on field M gives MDimensions, a fixed array of three UInt32
            // values. M then takes its element count from MDimensions.
            fields.Add(matrix);

            return matrix.Name;
        }
        /// <summary>
        /// Builds one binary field for a definition whose binary type name is already resolved and
        /// appends it to fields. The field goes after any length prefix fields, so the prefix
        /// precedes the value in the layout. A negative ValueRank marks a scalar and adds no
        /// prefix.
        /// </summary>
        private FieldType AddField(
            GenericStructureDataTypeField definition,
            List<FieldType> fields,
            XmlQualifiedName typeName,
            string switchField,
            long switchValue)
        {
            FieldType field = new FieldType();

            field.Name = definition.Name;
            field.TypeName = typeName;

            // Rank 0 and above denote arrays. Example: a ValueRank of 1 makes AddLengthField
            // append a Count field and return its name for this field's LengthField.
            if (definition.ValueRank >= 0)
            {
                field.LengthField = AddLengthField(definition, fields, definition.ValueRank, switchField, switchValue);
            }

            // The value carries the same switch condition as its length prefix, so both are read
            // or skipped together.
            if (!String.IsNullOrEmpty(switchField))
            {
                field.SwitchField = switchField;
                field.SwitchValue = (uint)switchValue;
                field.SwitchValueSpecified = true;
            }

            fields.Add(field);

            return field;
        }

        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, TypeDescription> types,
            List<FieldType> fields,
            string switchField,
            long switchValue,
            GenericSimpleDataType fieldType)
        {
            // A simple type needs no registered description; the field refers directly to the
            // binary or UA name of its built-in type.
            AddField(definition, fields, GetBinaryTypeName(fieldType.BuiltInType), switchField, switchValue);
        }

        /// <summary>
        /// Writes a field of an enumerated type, first registering the binary EnumeratedType
        /// description under the enumeration's qualified name if the types index does not hold it
        /// yet.
        /// </summary>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, TypeDescription> types,
            List<FieldType> fields,
            string switchField,
            long switchValue,
            GenericEnumeratedDataType fieldType)
        {
            TypeDescription nativeType = null;

            // A lookup hit means the enumeration was already registered, possibly by another field
            // or by AddEnumeration. Only the field is added in that case.
            if (!types.TryGetValue(fieldType.Name, out nativeType))
            {
                EnumeratedType binaryEnumType = new EnumeratedType();

                // The description holds only the local name. The index key keeps the full
                // qualified name, which GetDictionary compares with NamespaceUri.
                binaryEnumType.Name = fieldType.Name.Name;

                List<EnumeratedValue> values = new List<NormeTra.OpcBinary.EnumeratedValue>();

                foreach (GenericEnumeratedValue ev in fieldType)
                {
                    // Every value is marked as specified, so a reader does not have to apply
                    // auto-increment numbering.
                    values.Add(new EnumeratedValue() { Name = ev.Name, Value = ev.Value, ValueSpecified = true });
                }

                binaryEnumType.EnumeratedValue = values.ToArray();
                nativeType = binaryEnumType;

                // save unique type.
                types.Add(fieldType.Name, nativeType);
            }

            // The field refers to the enumeration by its qualified name rather than by a built-in
            // binary name.
            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Writes a field whose type is a nested plain structure. Its binary description is built
        /// and registered on first use. Later fields of the same type reuse the registered
        /// description and only add their own field.
        /// </summary>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, TypeDescription> types,
            List<FieldType> fields,
            string switchField,
            long switchValue,
            GenericStructureDataType fieldType)
        {
            TypeDescription nativeType = null;

            if (!types.TryGetValue(fieldType.Name, out nativeType))
            {
                StructuredType structuredType = new StructuredType();

                structuredType.Name = fieldType.Name.Name;

                List<FieldType> binaryFields = new List<FieldType>();

                foreach (KeyValuePair<string, GenericStructureDataTypeField> field in fieldType)
                {
                    // Members go through the dispatching AddField overload, so each one may
                    // register further nested types in the same index. Members of a nested
                    // structure carry no switch condition.
                    AddField(field.Value, types, binaryFields, null, 0);
                }

                structuredType.Field = binaryFields.ToArray();
                nativeType = structuredType;

                // save unique type.
                types.Add(fieldType.Name, nativeType);
            }

            // The field is added for the outer definition after the nested type is registered,
            // whether or not it was new.
            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Writes a field whose type is a union. A new union description starts with a UInt32
        /// switch field named after the union's SwitchField. Each member is switched on that field
        /// using the member's own switch value.
        /// </summary>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, TypeDescription> types,
            List<FieldType> fields,
            string switchField,
            long switchValue,
            GenericUnionDataType fieldType)
        {
            TypeDescription nativeType = null;

            if (!types.TryGetValue(fieldType.Name, out nativeType))
            {
                StructuredType structuredType = new StructuredType();

                structuredType.Name = fieldType.Name.Name;

                List<FieldType> binaryFields = new List<FieldType>();

                // The selector has to come first in the layout because every member field names it
                // as its SwitchField.
                FieldType switchOn = new FieldType()
                {
                    Name = fieldType.SwitchField,
                    TypeName = GetBinaryTypeName(BuiltInType.UInt32)
                };

                binaryFields.Add(switchOn);

                foreach (KeyValuePair<string, GenericStructureDataTypeField> field in fieldType)
                {
                    uint switchOption = 0;

                    // Only members with a switch value are written. Example: members A with value
                    // 1 and B with value 2 give the fields SwitchField, A read when the switch is
                    // 1, and B read when it is 2. A member without a value is dropped.
                    if (fieldType.TryGetSwitchValue(field.Key, out switchOption))
                    {
                        AddField(field.Value, types, binaryFields, switchOn.Name, switchOption);
                    }
                }

                structuredType.Field = binaryFields.ToArray();
                nativeType = structuredType;

                // save unique type.
                types.Add(fieldType.Name, nativeType);
            }

            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Writes a field whose type has optional members. A new description begins with one Bit
        /// field per encoding mask entry. Each member is then switched on its mask field with value
        /// 1, meaning it is present when that bit is set.
        /// </summary>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, TypeDescription> types,
            List<FieldType> fields,
            string switchField,
            long switchValue,
            GenericOptionalFieldListDataType fieldType)
        {
            TypeDescription nativeType = null;

            if (!types.TryGetValue(fieldType.Name, out nativeType))
            {
                StructuredType structuredType = new StructuredType();

                structuredType.Name = fieldType.Name.Name;

                List<FieldType> binaryFields = new List<FieldType>();

                foreach (string encodingField in fieldType.EncodingMaskFields)
                {
                    GenericStructureDataTypeField encodingMaskDefinition = new GenericStructureDataTypeField();
                    encodingMaskDefinition.Name = encodingField;
                    encodingMaskDefinition.TypeDescription = null;
                    // Setting ValueRank to -1 marks the mask bit as a scalar, so AddField writes
                    // no length prefix for it. The null TypeDescription is never read, because the
                    // overload used here takes the type name directly.
                    encodingMaskDefinition.ValueRank = -1;

                    AddField(encodingMaskDefinition, binaryFields, new XmlQualifiedName("Bit", BinarySchemaNamespaceUri), null, 0);
                }

                foreach (KeyValuePair<string, GenericStructureDataTypeField> field in fieldType)
                {
                    // The switch value 1 ties each member to its mask bit being set.
                    // GetEncodingMaskField supplies which mask field that is.
                    AddField(field.Value, types, binaryFields, fieldType.GetEncodingMaskField(field.Key), 1);
                }

                structuredType.Field = binaryFields.ToArray();
                nativeType = structuredType;

                // save unique type.
                types.Add(fieldType.Name, nativeType);
            }

            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Dispatches on the field type's TypeClass to the matching AddFieldToStructure overload,
        /// casting TypeDescription to the matching generic class. Both union classes share one
        /// overload, as do both structure classes. A TypeClass not listed in this switch adds no
        /// field.
        /// </summary>
        private void AddField(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, TypeDescription> types,
            List<FieldType> fields,
            string switchField,
            long switchValue)
        {
            switch (definition.TypeDescription.TypeClass)
            {
                case GenericDataTypeClass.Simple:
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericSimpleDataType)definition.TypeDescription);
                    break;
                }

                case GenericDataTypeClass.Enumerated:
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericEnumeratedDataType)definition.TypeDescription);
                    break;
                }

                // Both union classes are written with the same switch-field layout.
                case GenericDataTypeClass.UnionWithSubtypesValues:
                case GenericDataTypeClass.Union:
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericUnionDataType)definition.TypeDescription);
                    break;
                }

                case GenericDataTypeClass.OptionalField:
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericOptionalFieldListDataType)definition.TypeDescription);
                    break;
                }

                case GenericDataTypeClass.StructureWithSubtypedValues:
                case GenericDataTypeClass.Structured:
                {
                    // A structure field that does not allow subtypes has its layout expanded in
                    // place and its type registered as a nested description.
                    if (!definition.AllowSubtypes)
                    {
                        AddFieldToStructure(definition, types, fields, switchField, switchValue, (GenericStructureDataType)definition.TypeDescription);
                        break;
                    }

                    // A structure field that allows subtypes is written as an ExtensionObject from
                    // the UA namespace, and no description is registered for the structure itself.
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, new GenericSimpleDataType() { BuiltInType = BuiltInType.ExtensionObject });
                    break;
                }
            }
        }

        /// <summary>
        /// Reads a TypeDictionary from an embedded resource of the given assembly. It throws
        /// FileNotFoundException when no resource name matches.
        /// </summary>
        private TypeDictionary LoadDictionary(string resourceName, Assembly assembly)
        {
            if (assembly == null)
            {
                // With no assembly given, the application's entry assembly is searched instead.
                assembly = Assembly.GetEntryAssembly();
            }

            // get the schema describing the datatypes.
            Stream stream = null;

            foreach (string name in assembly.GetManifestResourceNames())
            {
                // The suffix match ignores case, so a resource name carrying a namespace or folder
                // prefix in front of resourceName still matches. The first match in the listed
                // order wins.
                if (name.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    stream = assembly.GetManifestResourceStream(name);
                    break;
                }
            }

            if (stream == null)
            {
                throw new FileNotFoundException("Could not find the embedded resource.", resourceName);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(TypeDictionary));

            // The stream is disposed whether or not deserialization succeeds.
            using (stream)
            {
                return (TypeDictionary)serializer.Deserialize(stream);
            }
        }

        /// <summary>
        /// Adds every type in the dictionary to the index and, when unknownTypes is given, collects
        /// any field type names the index cannot resolve. The standard dictionaries are loaded with
        /// a null set, so their references are not checked.
        /// </summary>
        private void IndexDictionary(TypeDictionary dictionary, HashSet<XmlQualifiedName> unknownTypes)
        {
            // check for null.
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            if (dictionary.Items != null)
            {
                // load types first to ensure forward refrenences work.
                foreach (TypeDescription itemType in dictionary.Items)
                {
                    // The key combines the type's local name with the dictionary's target
                    // namespace. Field TypeName values have to match this pair to be found.
                    XmlQualifiedName typeName = new XmlQualifiedName(itemType.Name, dictionary.TargetNamespace);

                    // add any new type to our dictionary
                    m_types[typeName] = itemType;
                }

                // check for unknown types.
                foreach (TypeDescription itemType in dictionary.Items)
                {
                    // optionally collect the unknown fields found.
                    if (unknownTypes != null)
                    {
                        StructuredType structuredType = itemType as StructuredType;

                        if (structuredType != null)
                        {
                            if (structuredType.Field != null)
                            {
                                foreach (FieldType field in structuredType.Field)
                                {
                                    // This runs only after the whole first pass, so a field naming
                                    // a type declared later in the same dictionary is still found.
                                    // Example: if A has a field of type B and B comes after A,
                                    // then B is already indexed here and is not reported. The
                                    // check does include types from earlier calls and the standard
                                    // dictionaries.
                                    if (!m_types.ContainsKey(field.TypeName))
                                    {
                                        unknownTypes.Add(field.TypeName);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of GetBinaryTypeName: turns a primitive binary or UA type name into a simple
        /// generic type that keeps the original name. It throws ArgumentException for any name
        /// outside these two lists.
        /// </summary>
        private GenericSimpleDataType NewSimpleTypeFromDictionary(XmlQualifiedName typeName)
        {
            if (typeName.Namespace == BinarySchemaNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "Boolean": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Boolean }; }
                    case "SByte": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.SByte }; }
                    case "Byte": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Byte }; }
                    case "Int16": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int16 }; }
                    case "UInt16": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt16 }; }
                    case "Int32": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int32 }; }
                    case "UInt32": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt32 }; }
                    case "Int64": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int64 }; }
                    case "UInt64": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt64 }; }
                    case "Float": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Float }; }
                    case "Double": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Double }; }
                    case "String": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.String }; }
                    // CharArray, the name GetBinaryTypeName writes for strings, is read back as
                    // BuiltInType.String, just as String is.
                    case "CharArray": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.String }; }
                    case "ByteString": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ByteString }; }
                    case "DateTime": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.DateTime }; }
                    case "Guid": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Guid }; }
                }
            }

            if (typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "NodeId": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.NodeId }; }
                    case "ExpandedNodeId": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ExpandedNodeId }; }
                    case "QualifiedName": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.QualifiedName }; }
                    case "LocalizedText": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.LocalizedText }; }
                    case "StatusCode": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.StatusCode }; }
                    case "ExtensionObject": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ExtensionObject }; }
                    case "Variant": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Variant }; }
                    case "DiagnosticInfo": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.DiagnosticInfo }; }
                    case "XmlElement": { return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.XmlElement }; }
                }
            }

            // NewTypeFromDictionary calls the method above only after IsSimpleType accepts the
            // name. IsSimpleType accepts exactly the names mapped there, so this exception is not
            // reached from that path.
            throw new ArgumentException("Type cannot be mapped to a simple type.", "type");
        }

        /// <summary>
        /// Lists the same names, in both namespaces, as NewSimpleTypeFromDictionary. Any other name
        /// in these namespaces, such as Bit, is not simple and has to be found in the index
        /// instead.
        /// </summary>
        private bool IsSimpleType(XmlQualifiedName typeName)
        {
            if (typeName.Namespace == BinarySchemaNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "Boolean":
                    case "SByte":
                    case "Int16":
                    case "Int32":
                    case "Int64":
                    case "Float":
                    case "Byte":
                    case "Guid":
                    case "UInt16":
                    case "UInt32":
                    case "UInt64":
                    case "Double":
                    case "String":
                    case "CharArray":
                    case "ByteString":
                    case "DateTime":
                    {
                        return true;
                    }
                }
            }

            if (typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "NodeId":
                    case "ExpandedNodeId":
                    case "DiagnosticInfo":
                    case "QualifiedName":
                    case "LocalizedText":
                    case "StatusCode":
                    case "XmlElement":
                    case "ExtensionObject":
                    case "Variant":
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Builds one generic field from a binary field. It resolves the field's type from the
        /// types already collected during this conversion, or else by converting it now.
        /// </summary>
        private GenericStructureDataTypeField NewFieldFromComplexType(StructuredType type, FieldType field, Dictionary<XmlQualifiedName, GenericDataType> collectedTypes)
        {
            GenericStructureDataTypeField definition = new GenericStructureDataTypeField();

            definition.Name = field.Name;

            GenericDataType nativeField = null;

            // Reusing an already collected type stops recursion on self-referencing or mutually
            // referencing structures. It also makes every field of the same type share one
            // instance.
            if (collectedTypes.TryGetValue(field.TypeName, out nativeField))
            {
                definition.TypeDescription = nativeField;
            }
            else
            {
                definition.TypeDescription = NewTypeFromDictionary(field.TypeName, collectedTypes);
            }

            // A field with a length field is read back as a one-dimensional array. The separate
            // length field itself is dropped by the caller through its lengthFields list.
            if (!String.IsNullOrEmpty(field.LengthField))
            {
                definition.ValueRank = 1;
            }

            return definition;
        }

        /// <summary>
        /// Converts a binary enumeration into a generic one with the same qualified name.
        /// AddEnumFields supplies the values.
        /// </summary>
        private GenericEnumeratedDataType NewEnumeratedTypeFromDictionary(XmlQualifiedName typeName, EnumeratedType type)
        {
            GenericEnumeratedDataType dataType = new GenericEnumeratedDataType();

            dataType.Name = typeName;
            AddEnumFields(type, dataType);
            return dataType;
        }

        /// <summary>
        /// Copies enumeration values in two passes. Explicit values go in first, then each value
        /// without one takes the lowest free integer at or above the number of explicit values.
        /// Nothing is added when the description has no value list.
        /// </summary>
        private static void AddEnumFields(EnumeratedType type, GenericEnumeratedDataType dataType)
        {
            if (type.EnumeratedValue != null)
            {
                // add the explictly defined values.
                foreach (EnumeratedValue value in type.EnumeratedValue)
                {
                    if (value.ValueSpecified)
                    {
                        dataType.Add(value.Name, value.Value);
                    }
                }

                // calculate the auto increment value.
                int autoInc = dataType.Count;

                // add the implicitly defined fields.
                foreach (EnumeratedValue value in type.EnumeratedValue)
                {
                    if (!value.ValueSpecified)
                    {
                        // find the first available value.
                        string currentValue = null;

                        // Example: A=1 and C=2 are explicit and B, D are implicit. autoInc starts
                        // at 2. B skips the taken 2 and gets 3. D then skips 3, now taken by B,
                        // and gets 4.
                        while (dataType.TryGetValue(autoInc, out currentValue))
                        {
                            autoInc++;
                        }

                        // autoInc is not advanced here. The while loop above skips this value on
                        // the next implicit entry, because it is now taken.
                        dataType.Add(value.Name, autoInc);
                    }
                }
            }
        }

        /// <summary>
        /// Converts a binary enumeration flagged as an option set into a generic option set. It
        /// carries over the bit length and the named values.
        /// </summary>
        private GenericOptionSetDataType NewOptionSetTypeFromDictionary(XmlQualifiedName typeName, EnumeratedType type)
        {
            GenericOptionSetDataType dataType = new GenericOptionSetDataType();

            dataType.Name = typeName;
            // A LengthInBits of zero is read as 32 bits.
            dataType.LengthInBits = (type.LengthInBits == 0) ? 32 : type.LengthInBits;
            AddEnumFields(type, dataType);

            return dataType;
        }

        /// <summary>
        /// Converts a binary StructuredType into one of three generic shapes. Leading Bit fields
        /// make an optional field list. A first switch field shared by all later fields makes a
        /// union. Anything else is a plain structure. It throws ArgumentException on layouts it
        /// cannot express. Each shape is registered in collectedTypes before its members are
        /// converted.
        /// </summary>
        private GenericStructureDataType NewStructureTypeFromDictionary(XmlQualifiedName typeName, TypeDescription sourceType, Dictionary<XmlQualifiedName, GenericDataType> collectedTypes)
        {
            StructuredType type = sourceType as StructuredType;

            if (type == null)
            {
                throw new ArgumentException("Type cannot be mapped to a complex type.", "type");
            }

            // A structure with no field array becomes an empty structure and is not added to
            // collectedTypes.
            if (type.Field == null)
            {
                return new GenericStructureDataType() { Name = typeName };
            }

            // scan for the encoding mask fields.
            List<string> encodingMaskFields = new List<string>();
            List<int> encodingMaskLengths = new List<int>();

            // Only the Bit fields at the very start count as encoding mask fields; the scan stops
            // at the first field of any other type. A padding field, such as the Reserved one
            // AddStructure writes, is collected as a mask field too.
            for (int ii = 0; ii < type.Field.Length; ii++)
            {
                FieldType field = type.Field[ii];

                if (field.TypeName != new XmlQualifiedName("Bit", BinarySchemaNamespaceUri))
                {
                    break;
                }

                // Example: Bit A followed by Bit B with Length 3 and then an Int32 gives the mask
                // fields A and B with lengths 1 and 3.
                if (field.LengthSpecified && field.Length > 1)
                {
                    encodingMaskLengths.Add((int)field.Length);
                }
                else
                {
                    encodingMaskLengths.Add(1);
                }

                encodingMaskFields.Add(field.Name);
            }

            // check if the type is a union..
            bool isUnion = false;
            string switchField = null;

            // all fields will have the switch field specified for a union.
            if (encodingMaskFields.Count == 0)
            {
                // Union detection runs only when there are no mask bits. The first field is taken
                // as the selector, and at least one other field is needed for a union.
                switchField = type.Field[0].Name;
                isUnion = type.Field.Length > 1;

                bool hasSwitchValues = false;

                for (int ii = 1; ii < type.Field.Length; ii++)
                {
                    FieldType field = type.Field[ii];

                    // A single later field without a switch makes the type a plain structure, as
                    // long as no other field has one.
                    if (String.IsNullOrEmpty(field.SwitchField))
                    {
                        isUnion = false;
                    }
                    else
                    {
                        hasSwitchValues = true;

                        // Only the default switch operand is accepted; any explicit non-zero
                        // operand throws.
                        if (field.SwitchOperandSpecified && field.SwitchOperand != 0)
                        {
                            throw new ArgumentException(
                                String.Format("The switch operand '{2}' is not supported at this time. Type={0}, Field={1}", sourceType.Name, field.Name, field.SwitchOperand),
                                "description");
                        }

                        // Each switched field has to name the first field as its selector. A
                        // different selector makes the conversion throw.
                        if (switchField != field.SwitchField)
                        {
                            throw new ArgumentException(
                                String.Format("The switch field for unions must be the first field. Type={0}, Field={1}", sourceType.Name, field.Name),
                                "description");
                        }
                    }
                }

                // Mixing switched and unswitched fields throws. Example: S, then A switched on S,
                // then B with no switch fails here, while S, A on S and B on S makes a union.
                if (!isUnion && hasSwitchValues)
                {
                    throw new ArgumentException(
                        String.Format("All fields in a union must have the switch field defined. Type={0}", sourceType.Name),
                        "description");
                }
            }

            // check for fixed length fields and collect the length field names.
            List<string> fixedLengthFields = new List<string>();
            List<string> lengthFields = new List<string>();

            // Validation starts after the mask bits. Fixed Length and Terminator checks therefore
            // do not apply to multi-bit mask fields.
            for (int ii = encodingMaskFields.Count; ii < type.Field.Length; ii++)
            {
                FieldType field = type.Field[ii];

                if (field.LengthSpecified && field.Length > 0)
                {
                    throw new ArgumentException(
                        String.Format("Fixed length fields not supported at this time. Type={0}, Field={1}", sourceType.Name, field.Name),
                        "description");
                }

                if (field.Terminator != null && field.Terminator.Length > 0)
                {
                    throw new ArgumentException(
                        String.Format("Terminator fields not supported at this time. Type={0}, Field={1}", sourceType.Name, field.Name),
                        "description");
                }

                if (!String.IsNullOrEmpty(field.LengthField))
                {
                    // check that the length field is immediately before the field.
                    if (fixedLengthFields.Count == 0 || (fixedLengthFields[fixedLengthFields.Count-1] != field.LengthField))
                    {
                        throw new ArgumentException(
                            String.Format("The length field '{2}' does not immediately precede the field in the structure. Type={0}, Field={1}", sourceType.Name, field.Name, field.LengthField),
                            "description");
                    }

                    // The length field has to be the immediately preceding field, of type Int32 or
                    // UInt32 in any namespace. Example: NoOfItems as Int32 followed by Items with
                    // LengthField NoOfItems passes, and Items becomes a one-dimensional array.
                    if (type.Field[ii-1].TypeName.Name != "Int32" && type.Field[ii-1].TypeName.Name != "UInt32")
                    {
                        throw new ArgumentException(
                            String.Format("The length field '{2}' must be an Int32 or a UInt32 value. Type={0}, Field={1}", sourceType.Name, field.Name, field.LengthField),
                            "description");
                    }

                    // Names listed here are left out of every generic shape built below, because
                    // the array field's ValueRank already carries the length.
                    lengthFields.Add(field.LengthField);
                }

                // Every checked field name is recorded, so the next field can confirm that its
                // length field came just before it.
                fixedLengthFields.Add(field.Name);
            }

            // create the union.
            if (isUnion)
            {
                GenericUnionDataType dataType = new GenericUnionDataType();

                dataType.Name = typeName;
                dataType.SwitchField = switchField;

                // Registering before the members are converted lets a member that refers back to
                // this union resolve to this same instance.
                collectedTypes.Add(dataType.Name, dataType);

                foreach (FieldType field in type.Field)
                {
                    // Members are converted before the switch-field check. The selector is still
                    // converted, though not added, so its type has to resolve.
                    if (!lengthFields.Contains(field.Name))
                    {
                        GenericStructureDataTypeField fieldType = NewFieldFromComplexType(type, field, collectedTypes);

                        // ignore the switch field.
                        if (fieldType.Name == dataType.SwitchField)
                        {
                            continue;
                        }

                        if (!String.IsNullOrEmpty(field.SwitchField))
                        {
                            // Two members with the same switch value would be ambiguous when
                            // decoding, so the conversion throws.
                            if (dataType.SwitchTable.ContainsKey(field.SwitchValue))
                            {
                                throw new ArgumentException(
                                    String.Format(
                                        "The switch value '{2}' is assigned to another field. Type={0}, Field={1}", 
                                        sourceType.Name, 
                                        field.Name, 
                                        field.SwitchValue),
                                    "description");
                            }
                        }

                        dataType.Add(fieldType);

                        uint explictSwitchValue;

                        // If the union holds a switch value for the member that differs from the
                        // declared one, the declared SwitchValue replaces it.
                        if (dataType.TryGetSwitchValue(field.Name, out explictSwitchValue))
                        {
                            if (field.SwitchValue != explictSwitchValue)
                            {
                                dataType.SetSwitchValue(field.Name, field.SwitchValue);
                            }
                        }
                    }
                }

                return dataType;
            }

            // create an optional field list.
            if (encodingMaskFields.Count > 0)
            {
                GenericOptionalFieldListDataType dataType = new GenericOptionalFieldListDataType();

                dataType.Name = typeName;
                dataType.EncodingMaskFields = encodingMaskFields;
                dataType.EncodingMaskLengths = encodingMaskLengths;

                // Registered early, as for the union, so self-references among its members resolve
                // to this instance.
                collectedTypes.Add(dataType.Name, dataType);

                // add structure fields.
                for (int ii = encodingMaskFields.Count; ii < type.Field.Length; ii++)
                {
                    FieldType field = type.Field[ii];

                    // The mask bits themselves are skipped by starting the loop after them, and
                    // length fields are skipped here.
                    if (!lengthFields.Contains(field.Name))
                    {
                        GenericStructureDataTypeField fieldType = NewFieldFromComplexType(type, field, collectedTypes);

                        // ignore the encoding mask field.
                        if (fieldType.Name == dataType.EncodingMaskField)
                        {
                            continue;
                        }

                        dataType.Add(fieldType);

                        // check if the field is optional field.
                        if (!String.IsNullOrEmpty(field.SwitchField))
                        {
                            for (int jj = 0; jj < encodingMaskFields.Count; jj++)
                            {
                                if (encodingMaskFields[jj] == field.SwitchField)
                                {
                                    // The member is marked optional and linked to the position of
                                    // its mask bit. Example: with mask fields A and B, a member
                                    // switched on B gets index 1.
                                    dataType.EncodingMaskIndex[field.Name] = jj;
                                    fieldType.IsOptional = true;
                                }
                            }
                        }
                    }
                }

                return dataType;
            }

            // create a normal structure.
            {
                // Every field except length fields becomes a member, including the first one,
                // which counts as a selector only for unions.
                GenericStructureDataType dataType = new GenericStructureDataType();

                dataType.Name = typeName;

                collectedTypes.Add(dataType.Name, dataType);

                foreach (FieldType field in type.Field)
                {
                    if (!lengthFields.Contains(field.Name))
                    {
                        dataType.Add(NewFieldFromComplexType(type, field, collectedTypes));
                    }
                }

                return dataType;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the binary schema as a type dictionary.
        /// </summary>
        /// <returns>The dictionary.</returns>
        public TypeDictionary GetDictionary()
        {
            // Records every type already emitted, both top-level types and the dependencies
            // FindDependentTypes pulls in, so none is written twice.
            Dictionary<XmlQualifiedName, TypeDescription> processedTypes = new Dictionary<XmlQualifiedName, TypeDescription>();

            List<TypeDescription> types = new List<TypeDescription>();

            // find all types in the namespace.
            foreach (var datatype in m_types)
            {
                // Each type in the target namespace is emitted after its dependencies. A type
                // already pulled in as a dependency is skipped when it is reached again in this
                // loop.
                if (datatype.Key.Namespace == NamespaceUri && !processedTypes.ContainsKey(datatype.Key))
                {
                    // Marking the type before searching its dependencies means a cycle leading
                    // back to it stops rather than recursing.
                    processedTypes.Add(datatype.Key, datatype.Value);
                    FindDependentTypes(NamespaceUri, datatype.Value, types, processedTypes);
                    types.Add(datatype.Value);
                }
            }

            // Only types from NamespaceUri are listed as items. The output does not embed the
            // standard types it refers to.
            TypeDictionary dictionary = new TypeDictionary();

            dictionary.TargetNamespace = NamespaceUri;
            // The byte order is set explicitly, together with its Specified flag, so that it is
            // serialized.
            dictionary.DefaultByteOrderSpecified = true;
            dictionary.DefaultByteOrder = ByteOrder.LittleEndian;

            // Fields that refer to UA namespace built-ins, such as NodeId or ExtensionObject,
            // resolve through this import.
            ImportDirective builtInTypes = new ImportDirective();
            builtInTypes.Namespace = BuiltInTypesNamespaceUri;
            dictionary.Import = new ImportDirective[] { builtInTypes };

            dictionary.Items = types.ToArray();

            return dictionary;
        }

        /// <summary>
        /// Sets the dictionary to use.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <returns>Any referenced types that are not found in the dictionary.</returns>
        public HashSet<XmlQualifiedName> SetDictionary(TypeDictionary dictionary)
        {
            // check for null.
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            // Earlier state is dropped, including types added through AddStructure, AddEnumeration
            // and AddDictionary.
            m_types.Clear();

            // add standard types for Opc.
            TypeDictionary builtInTypes = LoadDictionary("OPCBinaryStandardTypes.bsd", typeof(NodeId).Assembly);
            // The two standard dictionaries come from the assembly that defines NodeId. A missing
            // resource makes LoadDictionary throw, and the index is then left with whatever was
            // already loaded.
            IndexDictionary(builtInTypes, null);

            // It is indexed after the first standard dictionary, so on a name clash its entries
            // replace those.
            builtInTypes = LoadDictionary("Opc.Ua.Types.bsd", typeof(NodeId).Assembly);
            IndexDictionary(builtInTypes, null);

            // load the new dictionary.
            HashSet<XmlQualifiedName> unknownTypes = new HashSet<XmlQualifiedName>();
            // The caller's dictionary is indexed last, so its types replace any standard type with
            // the same qualified name. Only references from this dictionary are checked for
            // unknown types. The returned set is not stored in UnknownTypes unless a constructor
            // made the call.
            IndexDictionary(dictionary, unknownTypes);

            return unknownTypes;
        }

        /// <summary>
        /// Adds the types in the dictionary to the builder.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <returns>Any referenced types that are not found in the dictionary.</returns>
        public HashSet<XmlQualifiedName> AddDictionary(TypeDictionary dictionary)
        {
            // check for null.
            if (dictionary == null)
            {
                throw new ArgumentNullException(nameof(dictionary));
            }

            // load the new dictionary.
            HashSet<XmlQualifiedName> unknownTypes = new HashSet<XmlQualifiedName>();
            // The index is not cleared. References resolve against everything indexed so far, and
            // same-named types replace existing entries. As with SetDictionary, UnknownTypes is
            // not updated.
            IndexDictionary(dictionary, unknownTypes);
           
            return unknownTypes;
        }

        /// <summary>
        /// Creates a new system type using the type description stored in the dictionary.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>Returns a structure or enumeration type.</returns>
        public GenericDataType NewTypeFromDictionary(XmlQualifiedName typeName)
        {
            // Each public call starts with an empty collection, so generic types built by separate
            // calls share no instances.
            Dictionary<XmlQualifiedName, GenericDataType> collectedTypes = new Dictionary<XmlQualifiedName, GenericDataType>();
            
            return NewTypeFromDictionary(typeName, collectedTypes);
        }

        private GenericDataType NewTypeFromDictionary(XmlQualifiedName typeName, Dictionary<XmlQualifiedName, GenericDataType> collectedTypes)
        {
            if (typeName == null)
            {
                throw new ArgumentNullException(nameof(typeName));
            }

            // Primitive names from the two specification namespaces become simple types without
            // any index lookup.
            if (typeName.Namespace == BinarySchemaNamespaceUri || typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                if (IsSimpleType(typeName))
                {
                    return NewSimpleTypeFromDictionary(typeName);
                }
            }

            TypeDescription type = null;

            // Any other name has to be indexed; an unresolved reference ends the whole conversion
            // with ArgumentException.
            if (!m_types.TryGetValue(typeName, out type))
            {
                throw new ArgumentException("Type is not in the dictionary.", nameof(typeName));
            }

            StructuredType structuredType = type as StructuredType;

            // Structured descriptions may come back as a union, an optional field list or a plain
            // structure, depending on their field layout.
            if (structuredType != null)
            {
                return NewStructureTypeFromDictionary(typeName, structuredType, collectedTypes);
            }

            EnumeratedType enumeratedType = type as EnumeratedType;

            if (enumeratedType != null)
            {
                // Enumerations flagged as option sets become GenericOptionSetDataType, which keeps
                // their bit length.
                if (!enumeratedType.IsOptionSet)
                {
                    return NewEnumeratedTypeFromDictionary(typeName, enumeratedType);
                }

                return NewOptionSetTypeFromDictionary(typeName, enumeratedType);
            }

            // Any other description kind cannot be converted and throws.
            throw new ArgumentException("Type cannot be mapped to a generic type.", nameof(typeName));
        }

        /// <summary>
        /// Returns true if a type with the specified name has been defined.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the type exists.</returns>
        public bool TypeExists(XmlQualifiedName name)
        {
            if (name == null)
            {
                return false;
            }

            // A null name returns false rather than throwing. Standard types count only after
            // SetDictionary has loaded them.
            return m_types.ContainsKey(name);
        }

        /// <summary>
        /// Adds an enumeration type to the dictionary.
        /// </summary>
        /// <param name="definition">The definition.</param>
        public void AddEnumeration(GenericEnumeratedDataType definition)
        {
            // check for null.
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            // check for empty name.
            if (definition.Name == null || String.IsNullOrEmpty(definition.Name.Name))
            {
                throw new ArgumentException("The structure does not have a valid name.", nameof(definition));
            }

            // check for duplicate names.
            TypeDescription existingType = null;

            // A name already in the index makes this throw. That includes standard types and types
            // registered as nested field types by AddStructure.
            if (m_types.TryGetValue(definition.Name, out existingType))
            {
                throw new ArgumentException("A structure with the same name already exists.", nameof(definition));
            }

            EnumeratedType newType = new EnumeratedType();
            newType.Name = definition.Name.Name;
            // The bit length is always marked as specified: the option set's own length for option
            // sets, otherwise 32.
            newType.LengthInBitsSpecified = true;

            GenericOptionSetDataType optionSet = definition as GenericOptionSetDataType;

            if (optionSet != null)
            {
                newType.LengthInBits = optionSet.LengthInBits;
                newType.IsOptionSet = true;
            }
            else
            {
                newType.LengthInBits = 32;
            }

            List<EnumeratedValue> values = new List<EnumeratedValue>();

            foreach (GenericEnumeratedValue value in definition)
            {
                EnumeratedValue newValue = new EnumeratedValue();

                newValue.Name = value.Name;
                newValue.Value = value.Value;
                // Values are copied with ValueSpecified set, so the auto-increment rules in
                // AddEnumFields never apply to what is written here.
                newValue.ValueSpecified = true;

                values.Add(newValue);
            }

            newType.EnumeratedValue = values.ToArray();

            // The key is the full qualified name, so GetDictionary emits this enumeration only
            // when its namespace equals NamespaceUri.
            m_types.Add(definition.Name, newType);
        }

        /// <summary>
        /// Adds a structure type to the dictionary.
        /// </summary>
        /// <param name="definition">The definition.</param>
        public void AddStructure(GenericStructureDataType definition)
        {
            // check for null.
            if (definition == null)
            {
                throw new ArgumentNullException(nameof(definition));
            }

            // check for empty name.
            if (definition.Name == null || String.IsNullOrEmpty(definition.Name.Name))
            {
                throw new ArgumentException("The structure does not have a valid name.", nameof(definition));
            }

            // check for duplicate names.
            TypeDescription existingType = null;

            if (m_types.TryGetValue(definition.Name, out existingType))
            {
                throw new ArgumentException("A structure with the same name already exists.", nameof(definition));
            }

            // Checks the name and duplicates, then builds the binary field list in layout order:
            // mask bits, a Reserved padding field, then the members. Nested types reached through
            // the members are registered in the index itself, as AddField is given that index.
            List<FieldType> fields = new List<FieldType>();

            GenericUnionDataType unionType = definition as GenericUnionDataType;
            GenericOptionalFieldListDataType optionalFieldType = definition as GenericOptionalFieldListDataType;

            StructuredType structuredType = new StructuredType();
            structuredType.Name = definition.Name.Name;

            // save bit masks.
            if (optionalFieldType != null && optionalFieldType.EncodingMaskFields != null)
            {
                // Each mask entry becomes a Bit field. A length above 1 is written as an explicit
                // Length; a missing or shorter length list leaves a single bit.
                for (int ii = 0; ii < optionalFieldType.EncodingMaskFields.Count; ii++)
                {
                    FieldType field = new FieldType();

                    field.Name = optionalFieldType.EncodingMaskFields[ii];
                    field.TypeName = new XmlQualifiedName("Bit", BinarySchemaNamespaceUri);

                    if (optionalFieldType.EncodingMaskLengths != null && optionalFieldType.EncodingMaskLengths.Count > ii && optionalFieldType.EncodingMaskLengths[ii] > 1)
                    {
                        field.LengthSpecified = true;
                        field.Length = (uint)optionalFieldType.EncodingMaskLengths[ii];
                    }

                    fields.Add(field);
                }

                // The padding is written whenever at least one mask field exists, so mask bits and
                // padding together fill one 32-bit word.
                if (optionalFieldType.EncodingMaskFields.Count > 0)
                {
                    FieldType field = new FieldType();

                    field.Name = "Reserved";
                    field.TypeName = new XmlQualifiedName("Bit", BinarySchemaNamespaceUri);
                    // The padding width is 32 minus the number of mask fields. Example: three mask
                    // fields give a 29-bit Reserved field.
                    field.Length = (uint)(32 - optionalFieldType.EncodingMaskFields.Count);
                    field.LengthSpecified = true;

                    fields.Add(field);
                }
            }

            // save fields.
            foreach (KeyValuePair<string, GenericStructureDataTypeField> field in definition)
            {
                // Union members that have a switch value are switched on the union's SwitchField.
                // A member without one drops through to the unconditional AddField at the end of
                // the loop.
                if (unionType != null)
                {
                    uint switchValue = 0;

                    if (unionType.TryGetSwitchValue(field.Value.Name, out switchValue))
                    {
                        AddField(field.Value, m_types, fields, unionType.SwitchField, switchValue);
                        continue;
                    }
                }
                else if (optionalFieldType != null)
                {
                    // A member named like the encoding mask field is not written, because the mask
                    // bits above already represent it.
                    if (optionalFieldType.EncodingMaskField == field.Value.Name)
                    {
                        continue;
                    }

                    int maskIndex = 0;

                    if (optionalFieldType.EncodingMaskIndex.TryGetValue(field.Value.Name, out maskIndex))
                    {
                        if (optionalFieldType.EncodingMaskFields != null)
                        {
                            // A member listed in EncodingMaskIndex is switched on the mask field
                            // at that index with value 1, so it is present only when that bit is
                            // set. Any other member is written unconditionally below.
                            AddField(field.Value, m_types, fields, optionalFieldType.EncodingMaskFields[maskIndex], 1);
                            continue;
                        }
                    }
                }

                // Plain structures, unswitched union members and non-optional members all end up
                // here, without a switch condition.
                AddField(field.Value, m_types, fields, null, 0);
            }

            structuredType.Field = fields.ToArray();
            // The structure is registered only after all its fields, and any nested types they
            // added, are in place. A duplicate name detected earlier leaves the index unchanged.
            m_types.Add(definition.Name, structuredType);
        }
        #endregion
    }
}
