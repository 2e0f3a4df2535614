using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Reflection;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Builds a dictionary schema that describes the data types.
    /// </summary>
    public class XmlSchemaBuilder
    {
        #region Public Members

        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public XmlSchemaBuilder()
        {
            // The index holds both core and custom types keyed by qualified name. GetDictionary
            // writes only the entries in NamespaceUri.
            m_types = new Dictionary<XmlQualifiedName,XmlSchemaObject>();
        }
        /// <summary>
        /// Initializes the object with the namespace for a node set.
        /// </summary>
        /// <param name="namespaceUri">The namespace URI.</param>
        public XmlSchemaBuilder(string namespaceUri) : this()
        {
            NamespaceUri = namespaceUri;
        }

        /// <summary>
        /// Loads the dicitonary from a binary schema.
        /// </summary>
        /// <param name="dictionary">The bytes for the binary schema.</param>
        public XmlSchemaBuilder(byte[] dictionary) : this()
        {
            var istrm = new MemoryStream(dictionary);

            using (istrm)
            {
                // DTDs are rejected and, with no resolver, external references in the schema are
                // not fetched.
                XmlReaderSettings settings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                XmlSchema schema = XmlSchema.Read(XmlReader.Create(istrm, settings), null);
                // NamespaceUri comes from the schema's targetNamespace. It decides which types
                // GetDictionary writes and where AddField creates list types.
                this.NamespaceUri = schema.TargetNamespace;
                SetDictionary(schema);
            }
        }

        /// <summary>
        /// Loads the dicitonary from a schema.
        /// </summary>
        /// <param name="dictionary">The schema.</param>
        public XmlSchemaBuilder(XmlSchema dictionary) : this()
        {
            this.NamespaceUri = dictionary.TargetNamespace;
            SetDictionary(dictionary);
        }       

        /// <summary>
        /// Finds the types that are needed to define a type.
        /// </summary>
        /// <param name="namespaceUri">The namespace of the dictionary.</param>
        /// <param name="type">The type.</param>
        /// <param name="types">The list of known types (corresponds tp foundTypes.Values).</param>
        /// <param name="foundTypes">The set of types referenced by the type.</param>
        private void FindDependentTypes(
            string namespaceUri, 
            XmlSchemaObject type, 
            List<XmlSchemaObject> types,
            Dictionary<XmlQualifiedName, XmlSchemaObject> foundTypes)
        {
            XmlSchemaComplexType complexType = type as XmlSchemaComplexType;

            if (complexType != null && complexType.Particle is XmlSchemaSequence)
            {
                XmlSchemaSequence sequence = complexType.Particle as XmlSchemaSequence;

                if (sequence != null)
                {
                    foreach (XmlSchemaObject item in sequence.Items)
                    {
                        XmlSchemaElement element = item as XmlSchemaElement;

                        if (element == null)
                        {
                            continue;
                        }

                        XmlQualifiedName typeName = element.SchemaTypeName;

                        if (typeName == null)
                        {
                            continue;
                        }

                        // Only types in the dictionary's own namespace are collected; XML schema
                        // and built-in types are never emitted into the output schema.
                        if (typeName.Namespace != namespaceUri)
                        {
                            continue;
                        }

                        if (foundTypes.ContainsKey(typeName))
                        {
                            continue;
                        }

                        XmlSchemaObject subType = null;

                        // Names that are not indexed are skipped, and no entry is added for them.
                        if (!m_types.TryGetValue(typeName, out subType))
                        {
                            continue;
                        }

                        // The type is recorded as found before recursing, so a type that refers
                        // back to itself or to an ancestor is not visited again and the recursion
                        // ends.
                        foundTypes.Add(typeName, subType);
                        FindDependentTypes(namespaceUri, subType, types, foundTypes);
                        // The type is appended only after its own dependencies, so the list is in
                        // dependency order, with referenced types ahead of the types that use
                        // them.
                        types.Add(subType);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the name of an XML schema simple type that corresponding to a built-in type.
        /// </summary>
        /// <param name="type">The built in type.</param>
        /// <returns>The name of the matching XML schema simple type.</returns>
        private static XmlQualifiedName GetSimpleTypeName(BuiltInType type)
        {
            switch (type)
            {
                case BuiltInType.Boolean: return new XmlQualifiedName("boolean", XmlSchemaNamespaceUri);
                case BuiltInType.SByte: return new XmlQualifiedName("byte", XmlSchemaNamespaceUri);
                case BuiltInType.Byte: return new XmlQualifiedName("unsignedByte", XmlSchemaNamespaceUri);
                case BuiltInType.Int16: return new XmlQualifiedName("short", XmlSchemaNamespaceUri);
                case BuiltInType.UInt16: return new XmlQualifiedName("unsignedShort", XmlSchemaNamespaceUri);
                case BuiltInType.Int32: return new XmlQualifiedName("int", XmlSchemaNamespaceUri);
                case BuiltInType.UInt32: return new XmlQualifiedName("unsignedInt", XmlSchemaNamespaceUri);
                case BuiltInType.Int64: return new XmlQualifiedName("long", XmlSchemaNamespaceUri);
                case BuiltInType.UInt64: return new XmlQualifiedName("unsignedLong", XmlSchemaNamespaceUri);
                case BuiltInType.Float: return new XmlQualifiedName("float", XmlSchemaNamespaceUri);
                case BuiltInType.Double: return new XmlQualifiedName("double", XmlSchemaNamespaceUri);
                case BuiltInType.DateTime: return new XmlQualifiedName("dateTime", XmlSchemaNamespaceUri);
                case BuiltInType.String: return new XmlQualifiedName("string", XmlSchemaNamespaceUri);
                case BuiltInType.ByteString: return new XmlQualifiedName("base64Binary", XmlSchemaNamespaceUri);
            }

            // Built-in types without an XML schema equivalent are named in the built-in namespace
            // after the enum member. For example, ExtensionObject gives ua:ExtensionObject.
            return new XmlQualifiedName(type.ToString(), BuiltInTypesNamespaceUri);
        }

        /// <summary>
        /// Gets the name of a corresponding array type (returns the input type if it already is an array).
        /// </summary>
        /// <param name="typeName">The name of the type.</param>
        private static XmlQualifiedName GetArrayTypeName(XmlQualifiedName typeName)
        {
            if (typeName == null)
            {
                throw new ArgumentNullException("typeName");
            }

            // Names that are already lists are returned unchanged, so a list of a list is never
            // produced.
            if (typeName.Name.StartsWith("ListOf"))
            {
                return typeName;
            }
           
            // XML schema types map to the built-in list types. For example, xs:int gives
            // ua:ListOfInt32. Any XML schema type not listed below throws.
            if (typeName.Namespace == XmlSchemaNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "boolean": return new XmlQualifiedName("ListOfBoolean", BuiltInTypesNamespaceUri);
                    case "byte": return new XmlQualifiedName("ListOfSByte", BuiltInTypesNamespaceUri);
                    case "unsignedByte": return new XmlQualifiedName("ListOfByte", BuiltInTypesNamespaceUri);
                    case "short": return new XmlQualifiedName("ListOfInt16", BuiltInTypesNamespaceUri);
                    case "unsignedShort": return new XmlQualifiedName("ListOfUInt16", BuiltInTypesNamespaceUri);
                    case "int": return new XmlQualifiedName("ListOfInt32", BuiltInTypesNamespaceUri);
                    case "unsignedInt": return new XmlQualifiedName("ListOfUInt32", BuiltInTypesNamespaceUri);
                    case "long": return new XmlQualifiedName("ListOfInt64", BuiltInTypesNamespaceUri);
                    case "unsignedLong": return new XmlQualifiedName("ListOfUInt64", BuiltInTypesNamespaceUri);
                    case "float": return new XmlQualifiedName("ListOfFloat", BuiltInTypesNamespaceUri);
                    case "double": return new XmlQualifiedName("ListOfDouble", BuiltInTypesNamespaceUri);
                    case "dateTime": return new XmlQualifiedName("ListOfDateTime", BuiltInTypesNamespaceUri);
                    case "string": return new XmlQualifiedName("ListOfString", BuiltInTypesNamespaceUri);
                    case "base64Binary": return new XmlQualifiedName("ListOfByteString", BuiltInTypesNamespaceUri);
                    default: throw new ArgumentException("XML defined type is not supported.", "typeName");
                }        
            }

            // Other types keep their namespace and get a "ListOf" prefix. For example, tns:Point
            // gives tns:ListOfPoint.
            return new XmlQualifiedName("ListOf" + typeName.Name, typeName.Namespace);
        }

        /// <summary>
        /// Adds a field to a collision of struct fiels that will be added to the dictionary.
        /// </summary>
        /// <param name="definition">A description of the field.</param>
        /// <param name="fields">A collection to the fields</param>
        /// <param name="typeName">The qualified name of the field type.</param>
        /// <param name="switchField">The boolean field that determines whether the field is present.</param>
        /// <param name="switchValue">The value of the bit within the switch field that marks the field as present.</param>
        /// <returns>The new field.</returns>
        private XmlSchemaElement AddField(
            GenericStructureDataTypeField definition, 
            List<XmlSchemaElement> fields,
            XmlQualifiedName typeName, 
            string switchField,
            long switchValue)
        {
            // create the schema element definition.
            XmlSchemaElement element = new XmlSchemaElement();
            element.Name = definition.Name;
            element.SchemaTypeName = typeName;
            // Every field is written as optional, with at most one occurrence. Arrays are
            // expressed through the ListOf type, not through MaxOccurs.
            element.MinOccurs = 0;
            element.MaxOccurs = 1;

            // check if the field has array dimensions.
            if (definition.ValueRank >= 0)	
            {
                // convert a scalar name to an array name.
                element.SchemaTypeName = GetArrayTypeName(typeName);

                // create the list type in the dictionary if it does not already exist.
                if (element.SchemaTypeName.Namespace == NamespaceUri)
                {
                    XmlSchemaObject arrayType = null;

                    // A list type is created once per name and reused by later fields of the same
                    // element type.
                    if (!m_types.TryGetValue(element.SchemaTypeName, out arrayType))
                    {
                        XmlSchemaComplexType array = new XmlSchemaComplexType();
                        array.Name = element.SchemaTypeName.Name;

                        XmlSchemaSequence sequenceArray = new XmlSchemaSequence();
                        XmlSchemaElement item = new XmlSchemaElement();
                        // The list item element is named after the scalar type and may repeat
                        // without limit. For example, tns:ListOfPoint holds zero or more Point
                        // elements.
                        item.Name = typeName.Name;
                        item.SchemaTypeName = typeName;
                        item.MinOccurs = 0;
                        item.MaxOccursString = "unbounded";
                        sequenceArray.Items.Add(item);

                        array.Particle = sequenceArray;
                        m_types.Add(element.SchemaTypeName, array);
                    }
                }
            }

            // add element to list of fields.
            fields.Add(element);

            // all done.
            return element;
        }

        /// <summary>
        /// Adds a field of a simple type to the collection of fields used to build a structure.
        /// </summary>
        /// <param name="definition">The field definition.</param>
        /// <param name="types">The dictionary of types.</param>
        /// <param name="fields">The list of fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch on the switch field required to set this field to a non-NULL value.</param>
        /// <param name="fieldType">The field type.</param>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue,
            GenericSimpleDataType fieldType)
        {
            AddField(definition, fields, GetSimpleTypeName(fieldType.BuiltInType), switchField, switchValue);
        }

        /// <summary>
        /// Adds a field of a enumerated type to the collection of fields used to build a structure.
        /// </summary>
        /// <param name="definition">The field definition.</param>
        /// <param name="types">The dictionary of types.</param>
        /// <param name="fields">The list of fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch on the switch field required to set this field to a non-NULL value.</param>
        /// <param name="fieldType">The field type.</param>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue,
            GenericEnumeratedDataType fieldType)
        {
            // determine the xml schema type name
            XmlSchemaObject schemaType = null;

            // The enumeration type is created only the first time its name is seen. Its facets
            // hold the value names without a numeric suffix.
            if (!types.TryGetValue(fieldType.Name, out schemaType))
            {
                XmlSchemaSimpleType simpleType = new XmlSchemaSimpleType();
                simpleType.Name = fieldType.Name.Name;
                XmlSchemaSimpleTypeRestriction simpleTypeRestriction = new XmlSchemaSimpleTypeRestriction();
				simpleTypeRestriction.BaseTypeName = new XmlQualifiedName("string", XmlSchemaNamespaceUri);

                foreach (GenericEnumeratedValue value in fieldType)
                {
                    XmlSchemaEnumerationFacet facet = new XmlSchemaEnumerationFacet();
                    facet.Value = value.Name;
					simpleTypeRestriction.Facets.Add(facet);
                }

                simpleType.Content = simpleTypeRestriction;
                types.Add(fieldType.Name, simpleType);
            }

            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }
        
        /// <summary>
        /// Adds a field of a structured type to the collection of fields used to build a structure.
        /// </summary>
        /// <param name="definition">The field definition.</param>
        /// <param name="types">The dictionary of types.</param>
        /// <param name="fields">The list of fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch on the switch field required to set this field to a non-NULL value.</param>
        /// <param name="fieldType">The field type.</param>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue,
            GenericStructureDataType fieldType)
        {
            // determine the xml schema type name
            XmlSchemaObject schemaType = null;

            // A nested structure type is created once. Its own fields are processed first, so any
            // types they need are registered before it.
            if (!types.TryGetValue(fieldType.Name, out schemaType))
            {
                // create a structure type.
                XmlSchemaComplexType structure = new XmlSchemaComplexType();
                structure.Name = fieldType.Name.Name;

                // recursively process substructures.
                List<XmlSchemaElement> substructureFields = new List<XmlSchemaElement>();
                
                foreach (KeyValuePair<string,GenericStructureDataTypeField> field in fieldType)
                {
                    // Nested fields go through the dispatcher with no switch field, so they are
                    // resolved by type in the same way as top-level fields.
                    AddField(field.Value, types, substructureFields, null, 0);
                }

                // define a sequence of items in the sub-structure.
                XmlSchemaSequence sequence2 = new XmlSchemaSequence();

                foreach (XmlSchemaElement field in substructureFields)
                {
                    sequence2.Items.Add(field);
                }

                structure.Particle = sequence2;
                types.Add(fieldType.Name, structure);
            }

            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Adds a field of a union type to the collection of fields used to build a structure.
        /// </summary>
        /// <param name="definition">The field definition.</param>
        /// <param name="types">The dictionary of types.</param>
        /// <param name="fields">The list of fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch on the switch field required to set this field to a non-NULL value.</param>
        /// <param name="fieldType">The field type.</param>
        private void AddFieldToStructure(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue,
            GenericUnionDataType fieldType)
        {
            // determine the xml schema type name
            XmlSchemaObject schemaType = null;

            if (!types.TryGetValue(fieldType.Name, out schemaType))
            {
                // create a structure type.
                XmlSchemaComplexType structure = new XmlSchemaComplexType();
                structure.Name = fieldType.Name.Name;

                // recursively process substructures.
                List<XmlSchemaElement> substructureFields = new List<XmlSchemaElement>();

                // The leading unsigned integer element is named after the referencing field and is
                // placed ahead of the union members.
                XmlSchemaElement itemField = new XmlSchemaElement();
                itemField.Name = definition.Name;
                itemField.SchemaTypeName = GetSimpleTypeName(BuiltInType.UInt32);
                substructureFields.Add(itemField);

                foreach (KeyValuePair<string, GenericStructureDataTypeField> field in fieldType)
                {
                    AddField(field.Value, types, substructureFields, null, 0);
                }

                // define a sequence of items in the sub-structure.
                XmlSchemaSequence sequence2 = new XmlSchemaSequence();

                foreach (XmlSchemaElement field in substructureFields)
                {
                    sequence2.Items.Add(field);
                }

                structure.Particle = sequence2;
                types.Add(fieldType.Name, structure);
            }

            AddField(definition, fields, fieldType.Name, switchField, switchValue);
        }

        /// <summary>
        /// Adds a field to the collection of fields used to build a structure.
        /// </summary>
        /// <param name="definition">The field definition.</param>
        /// <param name="types">The dictionary of types.</param>
        /// <param name="fields">The list of fields.</param>
        /// <param name="switchField">The switch field.</param>
        /// <param name="switchValue">The switch on the switch field required to set this field to a non-NULL value.</param>
        private void AddField(
            GenericStructureDataTypeField definition,
            Dictionary<XmlQualifiedName, XmlSchemaObject> types,
            List<XmlSchemaElement> fields,
            string switchField,
            long switchValue)
        {
            // handle simple fields.
            GenericSimpleDataType simpleDefinition = definition.TypeDescription as GenericSimpleDataType;

            // Fields whose type description matches none of the branches below, including a null
            // description, add no element, so the field is left out of the schema.
            if (simpleDefinition != null)
            {
                AddFieldToStructure(definition, types, fields, switchField, switchValue, simpleDefinition);
                return;
            }

            // handle enumerated fields.
            GenericEnumeratedDataType enumeratedDefinition = definition.TypeDescription as GenericEnumeratedDataType;

            if (enumeratedDefinition != null)
            {
                AddFieldToStructure(definition, types, fields, switchField, switchValue, enumeratedDefinition);
                return;
            }

            // handle union fields.
            GenericUnionDataType unionDefinition = definition.TypeDescription as GenericUnionDataType;

            // Unions are tested before structures because a union definition is also a structure
            // definition; with the order reversed, unions would be built as plain structures
            // without a switch field.
            if (unionDefinition != null)
            {
                AddFieldToStructure(definition, types, fields, switchField, switchValue, unionDefinition);
                return;
            }

            // handle structured fields.
            GenericStructureDataType structuredDefinition = definition.TypeDescription as GenericStructureDataType;

            if (structuredDefinition != null)
            {
                // A structure field that allows subtypes is not expanded. It is written as the
                // built-in ExtensionObject type (ua:ExtensionObject) instead.
                if (!definition.AllowSubtypes)
                {
                    AddFieldToStructure(definition, types, fields, switchField, switchValue, structuredDefinition);
                    return;
                }

                // types that allow subtypes use ExtensionObject.
                AddFieldToStructure(definition, types, fields, switchField, switchValue, new GenericSimpleDataType() { BuiltInType = BuiltInType.ExtensionObject  });
                return;
            }

            // do no nothing for unrecognized types.
        }
        
        /// <summary>
        /// Loads a dictionary from a stream.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <param name="assembly">The assembly.</param>
        private XmlSchema LoadDictionary(string resourceName, Assembly assembly)
        {
            if (assembly == null)
            {
                // Without an assembly, the application's entry assembly is searched.
                assembly = Assembly.GetEntryAssembly();
            }
            
            Stream istrm = null;

            foreach (string name in assembly.GetManifestResourceNames())
            {
                // Matching is a case-insensitive suffix test, so a resource name with an assembly
                // or folder prefix still matches. The first match wins.
                if (name.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase))
                {
                    istrm = assembly.GetManifestResourceStream(name);
                    break;
                }
            }

            if (istrm == null)
            {
                // A missing resource throws rather than returning an empty schema.
                throw new FileNotFoundException("Could not find the embedded resource.", resourceName);
            }

            using (istrm)
            {
                // With no validation handler, schema errors are raised as XmlSchemaException.
                return XmlSchema.Read(istrm, null);
            }
        }

        /// <summary>
        /// Converts an XmlSchema into an indexed OPC UA dictionary.
        /// </summary>
        /// <param name="dictionary">The dictionary.</param>
        /// <param name="unknownTypes">The types that are referenced in the dictionary but are not defined in it.</param>
        private void IndexDictionary(XmlSchema dictionary, HashSet<XmlQualifiedName> unknownTypes)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            if (dictionary.Items != null)
            {
                foreach (XmlSchemaObject child in dictionary.Items)
                {
                    XmlSchemaComplexType complexType = child as XmlSchemaComplexType;

                    if (complexType != null)
                    {
                        // The indexer is used rather than Add, so a later schema, or a later item
                        // with the same name, silently replaces an earlier entry.
                        m_types[new XmlQualifiedName(complexType.Name, dictionary.TargetNamespace)] = child;
                    }

                    XmlSchemaSimpleType simpleType = child as XmlSchemaSimpleType;

                    if (simpleType != null)
                    {
                        m_types[new XmlQualifiedName(simpleType.Name, dictionary.TargetNamespace)] = child;
                    }
                }

                // References are checked in a second pass, after every type of this schema has
                // been indexed, so a forward reference within the same schema is not reported as
                // unknown.
                if (unknownTypes != null)
                {
                    foreach (XmlSchemaObject child in dictionary.Items)
                    {
                        XmlSchemaComplexType complexType = child as XmlSchemaComplexType;

                        if (complexType != null)
                        {
                            XmlSchemaSequence sequence = complexType.Particle as XmlSchemaSequence;

                            if (sequence != null)
                            {
                                foreach (XmlSchemaObject item in sequence.Items)
                                {
                                    XmlSchemaElement element = item as XmlSchemaElement;

                                    if (element != null && element.SchemaTypeName != null)
                                    {
                                        // XML schema types are never reported as unknown.
                                        if (element.SchemaTypeName.Namespace != XmlSchemaNamespaceUri)
                                        {
                                            if (!m_types.ContainsKey(element.SchemaTypeName))
                                            {
                                                unknownTypes.Add(element.SchemaTypeName);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        XmlSchemaSimpleType simpleType = child as XmlSchemaSimpleType;

                        if (simpleType != null)
                        {
                            // QualifiedName is filled in only by schema compilation. When it is
                            // empty, the name is rebuilt from the schema's target namespace.
                            if (simpleType.QualifiedName != null && !String.IsNullOrEmpty(simpleType.QualifiedName.Name) && simpleType.QualifiedName.Namespace != XmlSchemaNamespaceUri)
                            {
                                if (!m_types.ContainsKey(simpleType.QualifiedName))
                                {
                                    unknownTypes.Add(simpleType.QualifiedName);
                                }
                            }
                            else if (!String.IsNullOrEmpty(simpleType.Name))
                            {
                                XmlQualifiedName typeName = new XmlQualifiedName(simpleType.Name, dictionary.TargetNamespace);

                                if (!m_types.ContainsKey(typeName))
                                {
                                    unknownTypes.Add(typeName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a field definition for a element in a complex typel
        /// </summary>
        /// <param name="type">The complex type.</param>
        /// <param name="field">The field.</param>
        /// <returns>The field definition.</returns>
        private GenericStructureDataTypeField NewFieldForComplexType(XmlSchemaComplexType type, XmlSchemaElement field)
        {
            GenericStructureDataTypeField definition = new GenericStructureDataTypeField()
            {
                Name = field.Name
            };

            // An element with no type name is treated as xs:string.
            string typeName = (field.SchemaTypeName != null)?field.SchemaTypeName.Name : "string";
            string typeNamespace = (field.SchemaTypeName != null)?field.SchemaTypeName.Namespace : XmlSchemaNamespaceUri;
            bool array = typeName.StartsWith("ListOf");

            if (array)
            {
                // The six-character "ListOf" prefix is removed to get the element type. For
                // example, ua:ListOfInt32 gives ua:Int32 with ValueRank 1.
                typeName = typeName.Substring(6);
            }

            // The field type is resolved immediately, so resolving a structure also builds every
            // type that its fields reference.
            definition.TypeDescription = NewTypeFromDictionary(new XmlQualifiedName(typeName, typeNamespace));

            if (array)
            {
                definition.ValueRank = 1;
            }

            return definition;
        }

        /// <summary>
        /// Creates a simple datatype from a built in type.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <returns>The generic simple datatype for the built in type.</returns>
        private GenericSimpleDataType NewSimpleTypeFromDictionary(XmlQualifiedName typeName)
        {
            if (typeName.Namespace == XmlSchemaNamespaceUri)
            {
                // XML schema names are matched without regard to case. Built-in names below must
                // match case exactly.
                switch (typeName.Name.ToLowerInvariant())
                {
                    case "boolean": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Boolean };
                    }

                    case "byte": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.SByte };
                    }

                    case "unsignedbyte": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Byte };
                    }

                    case "short": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int16 };
                    }

                    case "unsignedshort": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt16 };
                    }

                    case "int":			
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int32 };
                    }

                    case "unsignedint": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt32 };
                    }

                    case "long":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int64 };
                    }

                    case "unsignedlong": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt64 };
                    }

                    case "float":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Float };
                    }

                    case "double":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Double };
                    }

                    case "string":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.String };
                    }

                    case "base64binary":	
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ByteString };
                    }

                    case "datetime":	
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.DateTime };
                    }

                    default:
                    {		
                        break;
                    }
                }
            }

            // A null return means the name is not a recognized simple type. Callers decide whether
            // that is an error.
            if (typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                switch (typeName.Name)
                {
                    case "Boolean": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Boolean };
                    }

                    case "SByte": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.SByte };
                    }

                    case "Byte": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Byte };
                    }

                    case "Int16": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int16 };
                    }

                    case "UInt16": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt16 };
                    }

                    case "Int32":			
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int32 };
                    }

                    case "UInt32": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt32 };
                    }

                    case "Int64":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Int64 };
                    }

                    case "UInt64": 
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.UInt64 };
                    }

                    case "Float":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Float };
                    }

                    case "Double":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Double };
                    }

                    case "String":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.String };
                    }

                    case "ByteString":	
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ByteString };
                    }

                    case "DateTime":	
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.DateTime };
                    }

                    case "Guid":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Guid };
                    }

                    // Both Guid and Uuid map to the Guid built-in type.
                    case "Uuid":		
                    {
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Guid };
                    }

                    case "NodeId":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.NodeId };
                    }

                    case "ExpandedNodeId":	
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ExpandedNodeId };
                    }

                    case "QualifiedName":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.QualifiedName };
                    }

                    case "LocalizedText":	
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.LocalizedText };
                    }

                    case "StatusCode":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.StatusCode };
                    }
                    case "ExtensionObject":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.ExtensionObject };
                    }
                    case "Variant":		
                    { 
                        return new GenericSimpleDataType() { Name = typeName, BuiltInType = BuiltInType.Variant };
                    }

                    default:
                    {
                        break;
                    }
                }
            }

            // type is not recognized.
            return null;
        }

        /// <summary>
        /// Creates a structure definition from a complex type.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="sourceType">The complex type.</param>
        /// <returns>The generic structure definition.</returns>
        private GenericStructureDataType NewStructureTypeFromDictionary(XmlQualifiedName typeName, XmlSchemaObject sourceType)
        {
            XmlSchemaComplexType complexType = sourceType as XmlSchemaComplexType;

            if (complexType == null)
            {
                throw new ArgumentException("Only complex types can be mapped to a structure type.", "sourceType");
            }
            
            GenericStructureDataType structuredDataType = new GenericStructureDataType();
            
            XmlSchemaSequence sequence = complexType.Particle as XmlSchemaSequence;

            if (sequence == null)
            {
                throw new ArgumentException("Type cannot be mapped to a complex type.", "sourceType");
            }

            // A union is recognized only by its layout: a sequence whose second item is a choice.
            // The first item is the switch field.
            if (sequence.Items.Count >= 2)
            {
                XmlSchemaChoice choice = sequence.Items[1] as XmlSchemaChoice;

                if (choice != null)
                {
                    GenericUnionDataType unionDataType = new GenericUnionDataType();

                    for (int ii = 0; ii < choice.Items.Count; ii++)
                    {
                        XmlSchemaElement element = choice.Items[ii] as XmlSchemaElement;

                        if (element == null)
                        {
                            throw new ArgumentException(String.Format("Only elements can be members of choices. Type={0}", complexType.Name), "sourceType");
                        }

                        // Switch values are positions in the choice counted from 1. The first
                        // choice element gets 1 and the third gets 3.
                        unionDataType.SwitchTable[(uint)(ii + 1)] = element.Name;
                    }

                    structuredDataType = unionDataType;
                }
            }

            // An EncodingTable attribute replaces any union detected above with an optional-field
            // type. Only the first such attribute is used.
            foreach (XmlSchemaAttribute attribute in complexType.Attributes)
            {
                if (attribute.Name == "EncodingTable")
                {
                    GenericOptionalFieldListDataType optionalField = new GenericOptionalFieldListDataType();
                    // The value has the form "Name:bit,Name:bit". For example, "A:0,B:3" sets A to
                    // bit 0 and B to bit 3. A missing colon or an unparsable bit gives bit 0.
                    string[] fields = attribute.FixedValue.Split(new char[] {','});

                    foreach (string field in fields)
                    {
                        byte bit = 0;
                        string fieldName = field;

                        // The split uses the last colon, so everything before it, colons included,
                        // becomes the field name.
                        int index = field.LastIndexOf(':');
                        
                        if (index >= 0)
                        {
                            if (!byte.TryParse(field.Substring(index+1), out bit))
                            {
                                bit = 0;
                            }

                            fieldName = field.Substring(0, index);
                        }

                        optionalField.SetEncodingMask(fieldName, bit);
                    }

                    structuredDataType = optionalField;
                    break;
                }
            }

            structuredDataType.Name = typeName;
            
            if (structuredDataType.TypeClass != GenericDataTypeClass.Union)
            {
                // process the fields.
                for (int ii = 0; ii < sequence.Items.Count; ii++)
                {
                    XmlSchemaElement element = sequence.Items[ii] as XmlSchemaElement;

                    if (element == null)
                    {
                        throw new ArgumentException(String.Format("Only elements can be members of sequences. Type={0}", complexType.Name), "sourceType");
                    }

                    // For optional-field types the first sequence element is skipped and is not
                    // added as a field.
                    if (ii == 0 && structuredDataType.TypeClass == GenericDataTypeClass.OptionalField)
                    {
                        continue;
                    }

                    GenericStructureDataTypeField field = NewFieldForComplexType(complexType, element);
                    structuredDataType.Add(field);
                }
            }
            else
            {
                // A union must be exactly two items, a switch element followed by a choice. Any
                // other count throws.
                if (sequence.Items.Count != 2)
                {
                    throw new ArgumentException(String.Format("Unions may only have two elements (switchfield + choice). Type={0}", complexType.Name), "sourceType");
                }

                XmlSchemaElement element = sequence.Items[0] as XmlSchemaElement;

                // If the first item is not an element, SwitchField is left unset.
                if (element != null)
                {
                    ((GenericUnionDataType)structuredDataType).SwitchField = element.Name;
                }

                XmlSchemaChoice choice = sequence.Items[1] as XmlSchemaChoice;

                if (choice != null)
                {
                    for (int ii = 0; ii < choice.Items.Count; ii++)
                    {
                        element = choice.Items[ii] as XmlSchemaElement;

                        if (element == null)
                        {
                            throw new ArgumentException(String.Format("Only elements can be members of choices. Type={0}", complexType.Name), "sourceType");
                        }

                        GenericStructureDataTypeField field = NewFieldForComplexType(complexType, element);
                        structuredDataType.Add(field);
                    }
                }
            }                       
            
            return structuredDataType;
        }
        
        /// <summary>
        /// Creates a enumerated definition from a simple type.
        /// </summary>
        /// <param name="typeName">Name of the type.</param>
        /// <param name="sourceType">The simple type.</param>
        /// <returns>The enumerated definition.</returns>
        private GenericEnumeratedDataType NewEnumeratedTypeFromDictionary(XmlQualifiedName typeName, XmlSchemaObject sourceType)
        {
            GenericEnumeratedDataType enumeratedDefinition = new GenericEnumeratedDataType() { Name = typeName };
            XmlSchemaSimpleType simpleType = sourceType as XmlSchemaSimpleType;

            if (!(sourceType is XmlSchemaSimpleType))
            {
                throw new ArgumentException("Only simple types can be mapped to a enumerated type.", "sourceType");
            }
           
            // Only a restriction can be read. Lists and unions of simple types throw.
            XmlSchemaSimpleTypeRestriction simpleTypeRestriction = simpleType.Content as XmlSchemaSimpleTypeRestriction;

            if (simpleTypeRestriction == null)
            {
                throw new ArgumentException("Only simple type restrictions can mapped to a enumerated type.", "sourceType");
            }

            // Names are compared by local name and namespace, so only xs:string is accepted as the
            // base type.
            if (simpleTypeRestriction.BaseTypeName != new XmlQualifiedName("string", XmlSchemaNamespaceUri))
            {
                throw new ArgumentException("Only simple type restrictions on strings can mapped to a enumerated type.", "sourceType");
            }

            int value = 0;

            foreach (XmlSchemaObject item in simpleTypeRestriction.Facets)
            {
                XmlSchemaEnumerationFacet facet = item as XmlSchemaEnumerationFacet;

                if (facet == null)
                {
                    continue;
                }
                
                int factValue = 0;

                // Facets have the form "Name_Value". For example, "Red_2" gives Red with value 2.
                // The split uses the last underscore.
                int index = facet.Value.LastIndexOf("_");

                // When the text after the underscore is not an integer, the value is the facet's
                // position among the enumeration facets. For example, "Big_Red" as the fourth
                // facet gives Big with value 3.
                if (index < 0 || (index > 0 && !int.TryParse(facet.Value.Substring(index + 1), out factValue)))
                {
                    factValue = value;
                }

                enumeratedDefinition.Add(index < 0 ? facet.Value : facet.Value.Substring(0, index), factValue);
                // The counter advances only for enumeration facets, because other facets were
                // skipped above.
                value++;
            }
            
            return enumeratedDefinition;
        }

        /// <summary>
        /// Namespace URI for XML type defined by the XML schema.
        /// </summary>
        private const string XmlSchemaNamespaceUri = "http://www.w3.org/2001/XMLSchema";

        /// <summary>
        /// Namespace URI for XML type defined by the OPC UA standard.
        /// </summary>
        private const string BuiltInTypesNamespaceUri = "http://opcfoundation.org/UA/2008/02/Types.xsd";
        
        /// <summary>
        /// The types described by the dictionary
        /// </summary>
        private readonly Dictionary<XmlQualifiedName, XmlSchemaObject> m_types;
        #endregion
        #region Public Properties

        /// <summary>
        /// The node id for the dictionary.
        /// </summary>
        public NodeId DictionaryId { get; set; }

        /// <summary>
        /// The namespace associated with the dictionary.
        /// </summary>
        public string NamespaceUri { get; private set; }
        
        #endregion
        #region IEncodeable helper methods

        /// <summary>
        /// Gets the indexed dictionary of types.
        /// </summary>
        public XmlSchema GetDictionary()
        {
            List<XmlSchemaObject> types = new List<XmlSchemaObject>();
            Dictionary<XmlQualifiedName, XmlSchemaObject> foundTypes = new Dictionary<XmlQualifiedName,XmlSchemaObject>();

            // Only entries in this builder's namespace become top-level items; core types indexed
            // alongside them stay out of the output.
            foreach (KeyValuePair<XmlQualifiedName, XmlSchemaObject> entry in m_types)
            {
                if (entry.Key.Namespace == NamespaceUri && !foundTypes.ContainsKey(entry.Key))
                {
                    foundTypes.Add(entry.Key, entry.Value);
                    // Dependencies reached from this entry are appended before the entry itself,
                    // so the schema lists referenced types first.
                    FindDependentTypes(NamespaceUri, entry.Value, types, foundTypes);
                    types.Add(entry.Value);
                }
            }

            XmlSchema schema = new XmlSchema();
            schema.TargetNamespace = NamespaceUri;
            // These prefixes are used when the schema is written: xs for XML schema types, ua for
            // built-in types and tns for this dictionary's types.
            schema.Namespaces.Add("xs", XmlSchemaNamespaceUri);
            schema.Namespaces.Add("ua", BuiltInTypesNamespaceUri);
            schema.Namespaces.Add("tns", NamespaceUri);

            foreach (XmlSchemaObject type in types)
            {
                schema.Items.Add(type);
            }

            return schema;
        }

        /// <summary>
        /// Loads a XML schema dictionary.
        /// </summary>
        /// <param name="dictionary">The dictionary to index.</param>
        /// <returns>The types that are referenced in the dictionary but are not defined in it.</returns>
        public HashSet<XmlQualifiedName> SetDictionary(XmlSchema dictionary)
        {
            if (dictionary == null) throw new ArgumentNullException("dictionary");

            // Everything indexed so far is discarded, including types added through AddDictionary,
            // AddEnumeration and AddStructure.
            m_types.Clear();
            
            // The core built-in schema is taken from resources of the assembly that defines
            // NodeId. It is indexed first, so the custom dictionary can replace a core entry that
            // has the same qualified name.
            XmlSchema core = LoadDictionary("Opc.Ua.Types.xsd", typeof(NodeId).Assembly);
            // No unknown-type tracking is done for the core schema itself.
            IndexDictionary(core, null);

            // index the custom dictionary and keep track of potential dependencies on the core.
            HashSet<XmlQualifiedName> unknownTypes = new HashSet<XmlQualifiedName>();
            // Because the core schema is already indexed, references to core types are not
            // reported as unknown.
            IndexDictionary(dictionary, unknownTypes);

            return unknownTypes;
        }

        /// <summary>
        /// Loads a XML schema dictionary.
        /// </summary>
        /// <param name="dictionary">The dictionary to index.</param>
        /// <returns>The types that are referenced in the dictionary but are not defined in it.</returns>
        public HashSet<XmlQualifiedName> AddDictionary(XmlSchema dictionary)
        {
            if (dictionary == null) throw new ArgumentNullException("dictionary");

            // index the custom dictionary and keep track of potential dependencies on the core.
            HashSet<XmlQualifiedName> unknownTypes = new HashSet<XmlQualifiedName>();
            // The existing index is kept. Unknown types are judged against everything indexed so
            // far, and same-named entries from this schema overwrite earlier ones.
            IndexDictionary(dictionary, unknownTypes);

            return unknownTypes;
        }

        /// <summary>
        /// Creates a datatype from an element in a dictionary.
        /// </summary>
        /// <param name="typeName">Qualified name of the element to lookup in the indexed dictionary.</param>
        /// <returns>A datatype object corresponding to the matching element.</returns>
        public GenericDataType NewTypeFromDictionary(XmlQualifiedName typeName)
        {
            if (typeName == null) throw new ArgumentNullException("typeName");

            // check of built in type.
            if (typeName.Namespace == XmlSchemaNamespaceUri)
            {
                GenericSimpleDataType simpleType = NewSimpleTypeFromDictionary(typeName);

                if (simpleType == null)
                {
                    throw new System.ArgumentException(string.Format("Type cannot be mapped to a simple type. Name={0}", typeName), "type");
                }

                return simpleType;
            }

            // Built-in names that are not simple types, such as core structures, fall through to
            // the index lookup below.
            if (typeName.Namespace == BuiltInTypesNamespaceUri)
            {
                GenericSimpleDataType simpleType = NewSimpleTypeFromDictionary(typeName);

                if (simpleType != null)
                {
                    return simpleType;
                }
            }            

            // determine the type from the dictionary.
            XmlSchemaObject typeDescription = null;

            // Names are looked up by both local name and namespace, so the same local name in
            // another namespace does not match.
            if (!m_types.TryGetValue(typeName, out typeDescription))
            {
                throw new System.ArgumentException("Type is not in the dictionary.", "typeName");
            }

            // check for a complex type.
            XmlSchemaComplexType complexType = typeDescription as XmlSchemaComplexType;

            if (complexType != null)
            {
                return NewStructureTypeFromDictionary(typeName, complexType);
            }
            
            // check for a simple type.
            XmlSchemaSimpleType simpleType2 = typeDescription as XmlSchemaSimpleType;

            // Indexed simple types are read only as enumerations. A simple type that is not a
            // string restriction throws.
            if (simpleType2 != null)
            {
                return NewEnumeratedTypeFromDictionary(typeName, simpleType2);
            }

            // type cannot be mapped.
            throw new System.ArgumentException("Type cannot be mapped to a generic type.", "typeName");
        }

        /// <summary>
        /// Returns true if the type exists in the dictionary.
        /// </summary>
        /// <param name="name">The type name.</param>
        /// <returns>True if the type exists in the dictionary.</returns>
        public bool TypeExists(XmlQualifiedName name)
        {
            // A null name reports false rather than throwing.
            if (name == null)
            {
                return false;
            }

            return m_types.ContainsKey(name);
        }
        #endregion

        #region Defining Datatypes
        /// <summary>
        /// Adds an enumerated or option set type to the dictionary.
        /// </summary>
        /// <param name="definition">A defintion of the enumerated or optionset type.</param>
        public void AddEnumeration(GenericEnumeratedDataType definition)
        {
            if (definition == null) throw new ArgumentNullException("definition");

            // A name with an empty local part is rejected because it would become an unnamed
            // schema type.
            if (definition.Name == null || String.IsNullOrEmpty(definition.Name.Name))
            {
                throw new ArgumentException("The structure does not have a valid name.", "definition");
            }

            XmlSchemaSimpleType simpleType = new XmlSchemaSimpleType();
            simpleType.Name = definition.Name.Name;
            XmlSchemaSimpleTypeRestriction simpleTypeRestriction = new XmlSchemaSimpleTypeRestriction();

            GenericOptionSetDataType optionSetDefinition = definition as GenericOptionSetDataType;

            if (optionSetDefinition != null)
            {
                // Option sets get an unsigned base type that matches their width, and no facets.
                // For any width other than 8, 16, 32 or 64 the base type is left unset.
                switch (optionSetDefinition.LengthInBits)
                {
                    case 8:  { simpleTypeRestriction.BaseTypeName = new XmlQualifiedName("unsignedByte",  XmlSchemaNamespaceUri); break; }
                    case 16: { simpleTypeRestriction.BaseTypeName = new XmlQualifiedName("unsignedShort", XmlSchemaNamespaceUri); break; }
                    case 32: { simpleTypeRestriction.BaseTypeName = new XmlQualifiedName("unsignedInt",   XmlSchemaNamespaceUri); break; }
                    case 64: { simpleTypeRestriction.BaseTypeName = new XmlQualifiedName("unsignedLong",  XmlSchemaNamespaceUri); break; }
                }
            }
            else
            {
                simpleTypeRestriction.BaseTypeName = new XmlQualifiedName("string", XmlSchemaNamespaceUri); 

                foreach (GenericEnumeratedValue value in definition)
                {
                    XmlSchemaEnumerationFacet facet = new XmlSchemaEnumerationFacet();
                    
                    // A name with an underscore after its first character is stored as it is.
                    // Otherwise the value is appended, so Red with value 2 becomes "Red_2", which
                    // reading splits back at the last underscore.
                    if (value.Name.LastIndexOf("_") > 0)
                    {
                        facet.Value = value.Name;
                    }
                    else
                    {
                        facet.Value = String.Format("{0}_{1}", value.Name, value.Value);
                    }

                    simpleTypeRestriction.Facets.Add(facet);
                }
            }

            simpleType.Content = simpleTypeRestriction;
            // Dictionary.Add throws ArgumentException if a type with this qualified name is
            // already indexed.
            m_types.Add(definition.Name, simpleType);
        }

        /// <summary>
        /// Adds a structured type to the dictionary.
        /// </summary>
        /// <param name="definition">A defintion of the structured type.</param>
        public void AddStructure(GenericStructureDataType definition)
        {
            if (definition == null) throw new ArgumentNullException("definition");

            // A name with an empty local part is rejected because it would become an unnamed
            // schema type.
            if (definition.Name == null || String.IsNullOrEmpty(definition.Name.Name))
            {
                throw new ArgumentException("The structure does not have a valid name.", "definition");
            }

            // ensure type does not exist already.
            XmlSchemaObject schemaType = null;

            // Duplicates are checked before any field is processed, so a rejected structure
            // registers no nested types.
            if (m_types.TryGetValue(definition.Name, out schemaType))
            {
                throw new ArgumentException("A structure with the same name already exists.", "definition");
            }

            // create the schema defintion.
            XmlSchemaComplexType structure = new XmlSchemaComplexType();
            structure.Name = definition.Name.Name;

            // process the fields.		
            List<XmlSchemaElement> currentFields = new List<XmlSchemaElement>();

            GenericOptionalFieldListDataType optionalFieldStructure = definition as GenericOptionalFieldListDataType;

            if (optionalFieldStructure != null)
            {
                StringBuilder buffer = new StringBuilder();

                // This writes the same "Name:bit" comma-separated format that reading parses. For
                // example, fields A and B at bits 0 and 1 give "A:0,B:1".
                foreach (KeyValuePair<string, int> entry in optionalFieldStructure.EncodingMaskIndex)
                {
                    if (buffer.Length > 0)
                    {
                        buffer.Append(",");
                    }
                    
                    buffer.Append(entry.Key);
                    buffer.Append(":");
                    buffer.Append(optionalFieldStructure.GetEncodingMask(entry.Key));
                }

                XmlSchemaAttribute attribute = new XmlSchemaAttribute();
                attribute.Name = "EncodingTable";
                attribute.FixedValue = buffer.ToString();
                structure.Attributes.Add(attribute);
            }

            foreach (KeyValuePair<string,GenericStructureDataTypeField> field in definition)
            {
                // Field processing can register enumeration, nested structure and list types in
                // m_types before this structure itself is added.
                AddField(field.Value, m_types, currentFields, null, 0);
            }

            // define a sequence of items in the structure.
            XmlSchemaSequence sequence = new XmlSchemaSequence();

            if (definition.TypeClass != GenericDataTypeClass.Union)
            {
                foreach (XmlSchemaElement field in currentFields)
                {
                    sequence.Items.Add(field);
                }
            }
            else
            {
                // For unions the first field becomes the switch element and the remaining fields
                // go into the choice. On reading they are numbered 1, 2 and so on in this order.
                sequence.Items.Add(currentFields[0]);

                XmlSchemaChoice choice = new XmlSchemaChoice();

                for (int ii = 1; ii < currentFields.Count; ii++)
                {
                    choice.Items.Add(currentFields[ii]);
                }

                sequence.Items.Add(choice);
            }

            structure.Particle = sequence;
            // The structure is registered last, after the duplicate check above, so a failure
            // while processing its fields leaves no entry for its name.
            m_types.Add(definition.Name, structure);
        }

        #endregion
    }
}
