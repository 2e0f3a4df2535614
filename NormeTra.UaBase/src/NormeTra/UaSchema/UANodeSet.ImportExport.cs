/*
 * Converts a node set between three forms: its XML text, the schema objects that XmlSerializer
 * fills, and the runtime Node objects. Export walks runtime nodes and appends one schema node per
 * call to Items. On the way it grows NamespaceUris and ServerUris whenever it meets a new URI, so
 * schema index n names entry n-1 of those arrays while index 0 stays with the context. Import
 * reads Items back and maps those schema indices onto the MessageContext tables. It also resolves
 * aliases and folds type definition, modelling rule and supertype references into node properties.
 * Read and Write move the whole set through a stream in one step.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaSchema;

namespace NormeTra.UaSchema
{
    public partial class UANodeSet
    {
        /// <summary>
        /// Reads a node set file from the specified stream.
        /// </summary>
        /// <param name="istrm">The <see cref="Stream"/> containing a node set encoded as XML.</param>        
        public static UANodeSet Read(System.IO.Stream istrm)
        {
            // The reader wraps the caller's stream directly. The Close call in the finally block
            // also closes that stream, so the stream cannot be reused after Read returns or
            // throws.
            XmlTextReader reader = new XmlTextReader(istrm);
            
            try
            {
                // This is set before anything is read, so a document that carries a DTD makes
                // deserialization throw instead of being processed.
                reader.DtdProcessing = DtdProcessing.Prohibit;
                
                XmlSerializer serializer = new XmlSerializer(typeof(UANodeSet));

                // Malformed or unexpected XML surfaces as an exception from the serializer. The
                // reader is still closed afterwards by the finally block.
                return serializer.Deserialize(reader) as UANodeSet;
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Writes a node set to the specified stream.
        /// </summary>
        /// <param name="ostrm">The <see cref="Stream"/> to write the node set to encoded as XML.</param>            
        public void Write(System.IO.Stream ostrm)
        {
            // Output is UTF-8 and indented. As with Read, closing the writer in the finally block
            // also closes the caller's stream.
            XmlTextWriter writer = new XmlTextWriter(ostrm, System.Text.Encoding.UTF8);

            writer.Formatting = System.Xml.Formatting.Indented;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UANodeSet));

                // This serializes Items, Aliases and the URI arrays exactly as they stand. Every
                // Export or AddAlias call meant to appear in the output must therefore happen
                // before Write.
                serializer.Serialize(writer, this);
            }
            finally
            {
                writer.Close();
            }
        }

        /// <summary>
        /// Adds an alias to the alias list.
        /// </summary>
        /// <param name="context">The context to use when exporting the node identifier.</param>
        /// <param name="alias">The alias to add to the list of aliases.</param>
        /// <param name="nodeId">The value of the alias.</param>
        public void AddAlias(
            MessageContext context,
            string alias,
            NodeId nodeId)
        {           
            // This is the size of the new alias array: one slot for the new entry plus one per
            // existing alias. For example, three existing aliases give length 4, with the new
            // alias placed at index 3.
            int length = 1;

            // look for existing alias.
            if (this.Aliases != null)
            {
                for (int ii = 0; ii < this.Aliases.Length; ii++)
                {
                    // Alias names are matched exactly. A name that already exists keeps its slot
                    // and only its value is replaced, so this method never adds the same alias
                    // name twice.
                    if (this.Aliases[ii].Alias == alias)
                    {
                        // Export may itself append the id's namespace URI to NamespaceUris, so
                        // adding an alias can also grow the namespace list.
                        this.Aliases[ii].Value = this.Export(nodeId, context.NamespaceUris);
                        return;
                    }
                }

                // keep space for existing aliases.
                length += this.Aliases.Length;
            }

            // make new alias.
            NodeIdAlias[] aliases = new NodeIdAlias[length];

            if (this.Aliases != null)
            {
                // Arrays have a fixed size, so the existing entries are copied into a new array
                // that is one longer, and the property is replaced at the end. A reference held
                // elsewhere to the old array does not see the new alias.
                Array.Copy(this.Aliases, aliases, this.Aliases.Length);
            }

            aliases[aliases.Length-1] = new NodeIdAlias();
            aliases[aliases.Length-1].Alias = alias;
            aliases[aliases.Length-1].Value = this.Export(nodeId, context.NamespaceUris);

            this.Aliases = aliases;
        }
                

        /// <summary>
        /// Importing from Nodeset Schema
        /// </summary>
        /// <param name="context">The context to use for importing the nodes.</param>
        /// <param name="nodes">The list of actual unified nodes that are generated.</param>
        /// <param name="nodeAccessInfoFactory">Factory to convert the NodeAccessInfoSchema into the NodeAccessInfo.</param>
        /// <param name="definitionHelper">Helper to create the DataTypeDefinition</param>
        public void Import(MessageContext context, IList<Node> nodes, INodeAccessInfoFactory nodeAccessInfoFactory, IDefinitionHelper definitionHelper, out INodeAccessInfo defaultNodeAccessInfo)
        {
            if (this.Items != null)
            {
                // Each schema node is converted in order and appended to the caller's list.
                // Entries already in the list are kept, and a null Items adds nothing.
                for (int ii = 0; ii < this.Items.Length; ii++)
                {
                    UANode node = this.Items[ii];

                    Node unifiedNode = Import(context, node, nodeAccessInfoFactory, definitionHelper);

                    nodes.Add(unifiedNode);
                }
            }

            // The out parameter is assigned here so that every path sets it. It stays null unless
            // a factory is supplied and the set carries a matching extension element.
            defaultNodeAccessInfo = null;

            if (nodeAccessInfoFactory != null)
            {
                // This searches only the set-level Extensions, matching both the local name and
                // the namespace of DefaultNodeAccessInfo.
                XmlElement element = GetExtensionElement(UANodeSet.DefaultNodeAccessInfo);
                if (element != null)
                {
                    // The root is overridden so the serializer expects an element named
                    // DefaultNodeAccessInfo in whatever namespace the found element actually
                    // carries. The per-node case inside Import uses the type's default root
                    // instead.
                    XmlSerializer serializer = new XmlSerializer(
                                   typeof(NodeAccessInfo),
                                   new XmlRootAttribute() { ElementName = "DefaultNodeAccessInfo", Namespace = element.NamespaceURI });

                    var schemaNodeAccessInfo = serializer.Deserialize(new XmlNodeReader(element)) as NodeAccessInfo;

                    // The factory turns the deserialized schema object into the runtime access
                    // info handed back to the caller.
                    defaultNodeAccessInfo = nodeAccessInfoFactory.NodeAccessInfoFromShema(schemaNodeAccessInfo);
                }
            }            
        }

        /// <summary>
        /// Imports nodes from the node set.
        /// </summary>
        /// <param name="context">The context to use for importing the nodes.</param>
        /// <param name="nodes">The list of nodes to add to.</param>
        public void Import(MessageContext context, IList<Node> nodes)
        {
            INodeAccessInfo defaultNodeAccessInfo;
            // With no factory and no helper, all access information is skipped and data type
            // definitions are built without a helper. The default access info produced here is
            // discarded.
            this.Import(context, nodes, null, null, out defaultNodeAccessInfo);
        }

        /// <summary>
        /// Exports a list of nodes to the node set.
        /// </summary>
        /// <param name="context">The context to use for exporting the nodes.</param>
        /// <param name="nodes">The list of nodes to export.</param>
        public void Export(MessageContext context, IEnumerable<Node> nodes)
        {
            // Each node is appended to Items in enumeration order. An empty sequence leaves the
            // set unchanged.
            if (nodes == null) throw new ArgumentNullException(nameof(nodes));
            
            foreach (Node node in nodes)
            {
                this.Export(context, node);
            }
        }

        /// <summary>
        /// Exports a node to the node set.
        /// </summary>
        /// <param name="context">The context to use when exporting the node.</param>
        /// <param name="node">The node to export.</param>
        /// <returns>The export schema representation.</returns>
        public UANode Export(MessageContext context, Node node)
        {
            // check arguments.
            if (node == null) throw new ArgumentNullException(nameof(node));
            // Both checks run before anything is exported, so a rejected node leaves Items,
            // NamespaceUris and ServerUris untouched.
            if (NodeId.IsNull(node.NodeId)) throw new ArgumentException("A non-null NodeId must be specified.");

            NodeClass nodeClass = node.NodeClass;

            // If the stored class is outside the range after Unspecified up to View, the class is
            // inferred from the runtime type instead. A node whose type matches none of these
            // checks keeps its out-of-range class.
            if (nodeClass <= NodeClass.Unspecified || nodeClass > NodeClass.View)
            {
                if (node is ObjectNode)      nodeClass = NodeClass.Object;
                else if (node is VariableNode)   nodeClass = NodeClass.Variable;
                else if (node is MethodNode)     nodeClass = NodeClass.Method;
                else if (node is ViewNode)       nodeClass = NodeClass.View;
                else if (node is ObjectTypeNode) nodeClass = NodeClass.ObjectType;
                else if (node is VariableTypeNode) nodeClass = NodeClass.VariableType;
                else if (node is DataTypeNode)     nodeClass = NodeClass.DataType;
                else if (node is ReferenceTypeNode)  nodeClass = NodeClass.ReferenceType;
            }

            // create node.
            UANode uaNode = null;
            
            // save node specific references.
            NodeId typeDefinitionId = null;
            // These ids are kept out of the per-class switch. They are emitted after it as
            // HasTypeDefinition, HasModellingRule and inverse HasSubtype references, the same
            // three that Import folds back into properties.
            NodeId modellingRuleId = null;
            NodeId superTypeId = null;

            // export.
            switch (nodeClass)
            {
                case NodeClass.Object:
                {
                    ObjectNode objectNode = (ObjectNode)node;

                    // An object exports only its event notifier and parent id here. Its type
                    // definition and modelling rule become references further down.
                    uaNode = new UAObject() {
                        EventNotifier = objectNode.EventNotifier,
                        ParentNodeId = Export(objectNode.ParentNodeId, context.NamespaceUris)
                    };

                    // save references.
                    typeDefinitionId = objectNode.TypeDefinitionId;
                    modellingRuleId = objectNode.ModellingRuleId;
                    
                    break;
                }

                case NodeClass.Variable:
                {
                    VariableNode variableNode = (VariableNode)node;

                    UAVariable uaVariable = new UAVariable();

                    // DataType goes through ExportAlias, so if an alias already maps to this id's
                    // text, the alias name is written instead. Aliases therefore have to be added
                    // before nodes are exported to get the short form.
                    uaVariable.DataType = ExportAlias(variableNode.DataType, context.NamespaceUris);
                    uaVariable.ValueRank = variableNode.ValueRank;
                    // Array dimensions become a comma-separated list. A null collection gives an
                    // empty string, not null.
                    uaVariable.ArrayDimensions = Export(variableNode.ArrayDimensions);
                    uaVariable.AccessLevel = variableNode.AccessLevel;
                    uaVariable.MinimumSamplingInterval = variableNode.MinimumSamplingInterval;
                    uaVariable.Historizing = variableNode.Historizing;
                    uaVariable.ParentNodeId = Export(variableNode.ParentNodeId, context.NamespaceUris);

                    // save references.
                    typeDefinitionId = variableNode.TypeDefinitionId;
                    modellingRuleId = variableNode.ModellingRuleId;

                    // save value.
                    Variant value = variableNode.Value;

                    // A value is written only when its TypeInfo is non-null. Otherwise the schema
                    // node's Value element stays unset.
                    if (value.TypeInfo != null)
                    {
                        // The encoder gets namespace and server tables built from this set's
                        // current NamespaceUris and ServerUris; see CreateEncoder.
                        XmlEncoder encoder = CreateEncoder(context);

                        Variant valueToEncode = new Variant((object)variableNode.Value, (TypeInfo)null);

                        encoder.WriteVariantContents(valueToEncode.Value, valueToEncode.TypeInfo);

                        XmlDocument document = new XmlDocument();

                        // Close returns the encoded XML as text, wrapped in the Value root named
                        // in CreateEncoder. Parsing it again lets the first child of that root,
                        // the typed value element, be stored on the schema node. If that child is
                        // not an element, the cast leaves Value null.
                        document.InnerXml = encoder.Close();

                        uaVariable.Value = document.DocumentElement.FirstChild as XmlElement;
                    }

                    uaNode = uaVariable;
                    break;
                }

                case NodeClass.Method:
                {
                    MethodNode methodNode = (MethodNode)node;
                    
                    UAMethod uaMethod = new UAMethod();
                    
                    uaMethod.Executable = methodNode.Executable;
                    uaMethod.UserExecutable = methodNode.UserExecutable;
                    uaMethod.ParentNodeId = Export(methodNode.ParentNodeId, context.NamespaceUris);
                    // The method's TypeDefinitionId is written as MethodDeclarationId rather than
                    // as a HasTypeDefinition reference. The reference step below skips methods for
                    // this reason, and Import reads the id back from MethodDeclarationId.
                    uaMethod.MethodDeclarationId = Export(methodNode.TypeDefinitionId, context.NamespaceUris);
                                        
                    // save references.
                    modellingRuleId = methodNode.ModellingRuleId;
                    
                    uaNode = uaMethod;
                    break;
                }

                case NodeClass.View:
                {
                    ViewNode viewNode = (ViewNode)node;
                    
                    UAView uaView = new UAView();
                    
                    uaView.ContainsNoLoops = viewNode.ContainsNoLoops;
                    uaView.ParentNodeId = Export(viewNode.ParentNodeId, context.NamespaceUris);
                                        
                    // save references.
                    modellingRuleId = viewNode.ModellingRuleId;
                    
                    uaNode = uaView;
                    break;
                }

                case NodeClass.ObjectType:
                {
                    ObjectTypeNode objectTypeNode = (ObjectTypeNode)node;
                    
                    UAObjectType uaObjectType = new UAObjectType();
                    // Object types carry no parent or modelling rule here. Only the supertype is
                    // kept, and it is later written as an inverse HasSubtype reference.
                    uaObjectType.IsAbstract = objectTypeNode.IsAbstract;

                    // save references.
                    superTypeId = objectTypeNode.SuperTypeId;
                    
                    uaNode = uaObjectType;
                    break;
                }

                case NodeClass.VariableType:
                {
                    VariableTypeNode variableTypeNode = (VariableTypeNode)node;
                    
                    UAVariableType uaVariableType = new UAVariableType();
                    
                    uaVariableType.IsAbstract = variableTypeNode.IsAbstract;
                    // DataType is aliased and the value is encoded exactly as for a variable. A
                    // variable type has no access level, sampling or historizing fields to copy.
                    uaVariableType.DataType = ExportAlias(variableTypeNode.DataType, context.NamespaceUris);
                    uaVariableType.ValueRank = variableTypeNode.ValueRank;
                    uaVariableType.ArrayDimensions = Export(variableTypeNode.ArrayDimensions);

                    // save references.
                    superTypeId = variableTypeNode.SuperTypeId;
                    
                    // save value.
                    Variant value = variableTypeNode.Value;

                    if (value.TypeInfo != null)
                    {
                        // This encodes the value the same way as the Variable case: encode,
                        // reparse, and keep the first child element of the Value root.
                        XmlEncoder encoder = CreateEncoder(context);

                        Variant valueToEncode = new Variant((object)variableTypeNode.Value, (TypeInfo)null);

                        encoder.WriteVariantContents(valueToEncode.Value, valueToEncode.TypeInfo);

                        XmlDocument document = new XmlDocument();

                        document.InnerXml = encoder.Close();

                        uaVariableType.Value = document.DocumentElement.FirstChild as XmlElement;
                    }
                    
                    uaNode = uaVariableType;
                    break;
                }

                case NodeClass.DataType:
                {
                    DataTypeNode dataTypeNode = (DataTypeNode)node;
                    
                    UADataType uaDataType = new UADataType();
                    // A data type's definition is not exported here. Only IsAbstract and the
                    // supertype reference leave this branch.
                    uaDataType.IsAbstract = dataTypeNode.IsAbstract;

                    // save references.
                    superTypeId = dataTypeNode.SuperTypeId;
                    
                    uaNode = uaDataType;
                    break;
                }

                case NodeClass.ReferenceType:
                {
                    ReferenceTypeNode referenceTypeNode = (ReferenceTypeNode)node;
                    
                    UAReferenceType uaReferenceType = new UAReferenceType();
                    
                    uaReferenceType.IsAbstract = referenceTypeNode.IsAbstract;
                    uaReferenceType.InverseName = Export(referenceTypeNode.InverseName);
                    uaReferenceType.Symmetric = referenceTypeNode.Symmetric;
                    superTypeId = referenceTypeNode.SuperTypeId;

                    // When translations exist, all of them are written as InverseName entries.
                    // Import later takes the first non-null entry as the plain inverse name and
                    // keeps the list only if it holds more than one entry.
                    if (referenceTypeNode.InverseNameTranslations != null)
                    {
                        uaReferenceType.InverseName = Export(referenceTypeNode.InverseNameTranslations.ToArray());
                    }
                    else
                    {
                        uaReferenceType.InverseName = Export(referenceTypeNode.InverseName);
                    }

                    uaNode = uaReferenceType;
                    break;
                }
            }

            // copy common attributes.
            uaNode.NodeId = Export(node.NodeId, context.NamespaceUris);
            // A browse name with a namespace index above 0 gets the set's schema index. A null
            // name becomes an empty string.
            uaNode.BrowseName = Export(node.BrowseName, context.NamespaceUris);
            uaNode.WriteMask = node.WriteMask;
            uaNode.UserWriteMask = node.UserWriteMask;
            
            // For DisplayName and Description, the full translation list wins over the single
            // text. A single null text still goes through the params overload as a one-element
            // array holding null, which gives an empty array rather than null.
            if (node.DisplayNameTranslations != null)
            {
                uaNode.DisplayName = Export(node.DisplayNameTranslations.ToArray());
            }
            else
            {
                uaNode.DisplayName = Export(node.DisplayName);
            }
            
            if (node.DescriptionTranslations != null)
            {
                uaNode.Description = Export(node.DescriptionTranslations.ToArray());
            }
            else
            {
                uaNode.Description = Export(node.Description);
            }
            
            // export unknown extensions.
            if (node.Extensions != null)
            {
                // The runtime list is copied into a new array. The XmlElement objects inside it
                // are shared with the runtime node, not cloned.
                uaNode.Extensions = node.Extensions.ToArray();
            }
            
            // export permissions.
            if (node.Permissions != null)
            {
                // Runtime permissions are stored as an extension value under the
                // UANode.Permissions name rather than as a schema attribute.
                uaNode.SetExtensionValue(UANode.Permissions, node.Permissions);
            }

            // compile references.
            List<Reference> references = new List<Reference>();
                        
            // Methods are excluded because their type definition already travels as
            // MethodDeclarationId. Writing it here as well would give Import two sources for the
            // same property.
            if (!NodeId.IsNull(typeDefinitionId) && nodeClass != NodeClass.Method)
            {
                references.Add(new Reference() {
                    ReferenceType = Export(ReferenceTypeIds.HasTypeDefinition, context.NamespaceUris),
                    IsForward = true,
                    Value = Export(typeDefinitionId, context.NamespaceUris)
                });
            }

            // Any node class whose switch branch set a modelling rule gets this forward reference.
            // Type classes never set one.
            if (!NodeId.IsNull(modellingRuleId))
            {
                references.Add(new Reference() {
                    ReferenceType = Export(ReferenceTypeIds.HasModellingRule, context.NamespaceUris),
                    IsForward = true,
                    Value = Export(modellingRuleId, context.NamespaceUris)
                });
            }
            
            // HasSubtype is written as an inverse reference pointing from the subtype to its
            // supertype. That is the direction Import checks for when it sets SuperTypeId.
            if (!NodeId.IsNull(superTypeId))
            {
                references.Add(new Reference() {
                    ReferenceType = Export(ReferenceTypeIds.HasSubtype, context.NamespaceUris),
                    IsForward = false,
                    Value = Export(superTypeId, context.NamespaceUris)
                });
            }

            // When a reference table exists, it is the only source; the References list is read
            // only when there is no table. Reference types go through ExportAlias, while targets
            // are expanded ids whose server index is remapped into ServerUris.
            if (node.ReferenceTable != null)
            {
                foreach (ReferenceNode reference in node.ReferenceTable.FindAll())
                {
                    Reference uaReference = new Reference();

                    uaReference.ReferenceType = ExportAlias(reference.ReferenceTypeId, context.NamespaceUris);
                    uaReference.IsForward = !reference.IsInverse;
                    uaReference.Value = Export(reference.TargetId, context.NamespaceUris, context.ServerUris);

                    references.Add(uaReference);
                }
            }
            else if (node.References != null)
            {
                // export references.
                foreach (ReferenceNode reference in node.References)
                {
                    Reference uaReference = new Reference();

                    uaReference.ReferenceType = ExportAlias(reference.ReferenceTypeId, context.NamespaceUris);
                    uaReference.IsForward = !reference.IsInverse;
                    uaReference.Value = Export(reference.TargetId, context.NamespaceUris, context.ServerUris);

                    references.Add(uaReference);
                }
            }

            // The derived references come first, followed by the node's own. If the node's own
            // list also holds a forward HasTypeDefinition or HasModellingRule, the set ends up
            // with two of them. On Import, the later one in this array wins, because each one
            // overwrites the property.
            uaNode.References = references.ToArray();
            
            // save node.
            UANode[] nodes = null;

            // Items grows by one per call, with the new node placed last; for example, 5 existing
            // items become 6 with the new node at index 5. No existing entry is checked, so
            // exporting the same node twice gives two entries with the same NodeId.
            int length = 1;
            
            if (this.Items == null)
            {
                nodes = new UANode[length];
            }
            else
            {
                length += this.Items.Length;

                nodes = new UANode[length];

                Array.Copy(this.Items, nodes, this.Items.Length);
            }

            nodes[nodes.Length-1] = uaNode;
            this.Items = nodes;
            
            return uaNode;
        }

        /// <summary>
        /// Finds the specified extension element.
        /// </summary>
        public XmlElement GetExtensionElement(XmlQualifiedName name)
        {
            // This is a linear search over the set-level extensions, matching both local name and
            // namespace. The first match wins, and a null Extensions gives null.
            if (this.Extensions != null)
            {
                foreach (XmlElement element in this.Extensions)
                {
                    if (element.LocalName == name.Name && element.NamespaceURI == name.Namespace)
                    {
                        return element;
                    }
                }
            }
            
            return null;
        }

        /// <summary>
        /// Builds an encoder whose output root is a Value element in the types namespace. The
        /// server table starts with the context's first server URI, so the set's entry n lands at
        /// table index n, matching the schema convention. When ServerUris is null, the server table
        /// stays empty.
        /// </summary>
        private XmlEncoder CreateEncoder(MessageContext context)
        {
            // create encoder.
            XmlEncoder encoder = new XmlEncoder(new XmlQualifiedName("Value", "http://opcfoundation.org/UA/2008/02/Types.xsd"), (XmlWriter)null, context);

            // initialize namespace and server uri tables.
            NamespaceTable namespaces = new NamespaceTable();

            if (this.NamespaceUris != null)
            {
                for (int ii = 0; ii < this.NamespaceUris.Length; ii++)
                {
                    namespaces.Add(this.NamespaceUris[ii]);
                }
            }

            StringTable serverUris = new StringTable();

            if (this.ServerUris != null)
            {
                // note that index 0 is always the default server uri associated with the context.
                serverUris.Add(context.ServerUris[0]);

                for (int ii = 0; ii < this.ServerUris.Length; ii++)
                {
                    serverUris.Add(this.ServerUris[ii]);
                }
            }

            encoder.SetMappingTables(namespaces, serverUris);
            
            return encoder;
        }

        /// <summary>
        /// This mirrors CreateEncoder for reading a Value element, except that namespace URIs are
        /// percent-unescaped. ImportNamespaceIndex gives them the same treatment, so both paths
        /// compare identical strings.
        /// </summary>
        private XmlDecoder CreateDecoder(MessageContext context, XmlElement source)
        {
            XmlDecoder decoder = new XmlDecoder(source, context);
            
            NamespaceTable namespaces = new NamespaceTable();

            if (this.NamespaceUris != null)
            {
                for (int ii = 0; ii < this.NamespaceUris.Length; ii++)
                {
                    namespaces.Add(System.Uri.UnescapeDataString(this.NamespaceUris[ii]));
                }
            }

            StringTable serverUris = new StringTable();

            if (this.ServerUris != null)
            {
                serverUris.Add(context.ServerUris[0]);

                for (int ii = 0; ii < this.ServerUris.Length; ii++)
                {
                    serverUris.Add(this.ServerUris[ii]);
                }
            }

            decoder.SetMappingTables(namespaces, serverUris);
            
            return decoder;
        }

        /// <summary>
        /// Imports a node from the schema and returns the runtime representation.        
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="node">The schema node.</param>
        /// <returns>The runtime node.</returns>
        public Node Import(MessageContext context, UANode node)
        {
            // Passing no factory and no helper means access info extensions are ignored and data
            // type definitions are built without a helper.
            return Import(context, node, null, null);
        }

        /// <summary>
        /// Imports a node from the schema and returns the runtime representation.        
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="node">The schema node.</param>
        /// <returns>The runtime node.</returns>
        public Node Import(MessageContext context, UANode node, INodeAccessInfoFactory nodeAccessInfoFactory, IDefinitionHelper definitionHelper)
        {
            Node unifiedNode = null;

            // This stays Unspecified when the schema node is none of the eight recognised types.
            NodeClass nodeClass = NodeClass.Unspecified;

            if (node is UAObject)
            {
                nodeClass = NodeClass.Object;
            }
            else if (node is UAVariable)
            {
                nodeClass = NodeClass.Variable;
            }
            else if (node is UAMethod)
            {
                nodeClass = NodeClass.Method;
            }
            else if (node is UAObjectType)
            {
                nodeClass = NodeClass.ObjectType;
            }
            else if (node is UAVariableType)
            {
                nodeClass = NodeClass.VariableType;
            }
            else if (node is UADataType)
            {
                nodeClass = NodeClass.DataType;
            }
            else if (node is UAReferenceType)
            {
                nodeClass = NodeClass.ReferenceType;
            }
            else if (node is UAView)
            {
                nodeClass = NodeClass.View;
            }
            
            // These flags decide which references may be folded into properties. Objects,
            // variables, methods and views count as instances, and the four type classes count as
            // types.
            bool isInstance = false;
            bool isType = false;

            switch (nodeClass)
            {
                case NodeClass.Object:
                {
                    isInstance = true;
                    UAObject uaObject = (UAObject)node;

                    // The parent id is imported without alias lookup. Only data types, reference
                    // types and role ids resolve aliases on this path.
                    unifiedNode = new ObjectNode() {
                        NodeClass = NodeClass.Object,
                        EventNotifier = uaObject.EventNotifier,
                        ParentNodeId = ImportNodeId(uaObject.ParentNodeId, context.NamespaceUris, false)
                    };

                    break;
                }
                
                case NodeClass.Variable:
                {
                    isInstance = true;
                    UAVariable uaVariable = (UAVariable)node;

                    // AccessLevel receives the schema value narrowed to a byte, while
                    // AccessLevelEx receives it unnarrowed. Array dimension entries that fail to
                    // parse become 0.
                    VariableNode unifiedVariable = new VariableNode() {
                        NodeClass = NodeClass.Variable,
                        DataType = ImportNodeId(uaVariable.DataType, context.NamespaceUris, true),
                        ValueRank = uaVariable.ValueRank,
                        ArrayDimensions = (UInt32Collection)ImportArrayDimensions(uaVariable.ArrayDimensions),
                        AccessLevel = (byte)uaVariable.AccessLevel,
                        MinimumSamplingInterval = uaVariable.MinimumSamplingInterval,
                        Historizing = uaVariable.Historizing,
                        AccessLevelEx = uaVariable.AccessLevel,
                        ParentNodeId = ImportNodeId(uaVariable.ParentNodeId, context.NamespaceUris, false)
                    };

                    if (uaVariable.Value != null)
                    {
                        // The using block disposes the decoder even if decoding throws. The
                        // decoded object and its TypeInfo are paired into a Variant, and a missing
                        // Value element leaves the node's default value in place.
                        using (XmlDecoder decoder = CreateDecoder(context, uaVariable.Value))
                        {
                            TypeInfo typeInfo;

                            object value = decoder.ReadVariantContents(out typeInfo);
                            
                            unifiedVariable.Value = new Variant(value, typeInfo);

                            decoder.Close();
                        }
                    }
                    
                    unifiedNode = unifiedVariable;
                    break;
                }
                
                case NodeClass.Method:
                {
                    isInstance = true;
                    UAMethod uaMethod = (UAMethod)node;

                    // MethodDeclarationId becomes TypeDefinitionId, reversing Export. Because
                    // methods count as instances, a forward HasTypeDefinition reference in the
                    // list below would still overwrite it.
                    unifiedNode = new MethodNode() {
                        NodeClass = NodeClass.Method,
                        Executable = uaMethod.Executable,
                        UserExecutable = uaMethod.UserExecutable,
                        ParentNodeId = ImportNodeId(uaMethod.ParentNodeId, context.NamespaceUris, false),
                        TypeDefinitionId = ImportNodeId(uaMethod.MethodDeclarationId, context.NamespaceUris, false)
                    };                    
                    
                    break;
                }

                case NodeClass.View:
                {
                    isInstance = true;
                    UAView uaView = (UAView)node;

                    unifiedNode = new ViewNode() {
                        NodeClass = NodeClass.View,
                        ContainsNoLoops = uaView.ContainsNoLoops,
                        ParentNodeId = ImportNodeId(uaView.ParentNodeId, context.NamespaceUris, false)
                    };
                    
                    break;
                }
                
                case NodeClass.ObjectType:
                {
                    isType = true;
                    UAObjectType uaObjectType = (UAObjectType)node;

                    unifiedNode = new ObjectTypeNode() {
                        NodeClass = NodeClass.ObjectType,
                        IsAbstract = uaObjectType.IsAbstract
                    };

                    break;
                }
                
                case NodeClass.VariableType:
                {
                    isType = true;
                    UAVariableType uaVariableType = (UAVariableType)node;
                    
                    // DataType goes through alias lookup here as well, and the value is decoded
                    // the same way as for a variable.
                    VariableTypeNode unifiedVariableType = new VariableTypeNode();

                    unifiedVariableType.NodeClass = NodeClass.VariableType;
                    unifiedVariableType.IsAbstract = uaVariableType.IsAbstract;
                    unifiedVariableType.DataType = ImportNodeId(uaVariableType.DataType, context.NamespaceUris, true);
                    unifiedVariableType.ValueRank = uaVariableType.ValueRank;
                    unifiedVariableType.ArrayDimensions = (UInt32Collection)ImportArrayDimensions(uaVariableType.ArrayDimensions);

                    if (uaVariableType.Value != null)
                    {
                        using (XmlDecoder decoder = CreateDecoder(context, uaVariableType.Value))
                        {
                            TypeInfo typeInfo;

                            object value = decoder.ReadVariantContents(out typeInfo);
                            
                            unifiedVariableType.Value = new Variant(value, typeInfo);

                            decoder.Close();
                        }
                    }

                    unifiedNode = unifiedVariableType;
                    break;
                }
                
                case NodeClass.DataType:
                {
                    isType = true;
                    UADataType uaDataType = (UADataType)node;
                    
                    unifiedNode = new DataTypeNode() {
                        NodeClass = NodeClass.DataType,
                        IsAbstract = uaDataType.IsAbstract
                    };
                    
                    break;
                }
                
                case NodeClass.ReferenceType:
                {
                    isType = true;
                    UAReferenceType uaReferenceType = (UAReferenceType)node;

                    // InverseName takes the first non-null entry. InverseNameTranslations is set
                    // only when there are at least two entries.
                    unifiedNode = new ReferenceTypeNode() {
                        NodeClass = NodeClass.ReferenceType,
                        IsAbstract = uaReferenceType.IsAbstract,
                        InverseName = Import(uaReferenceType.InverseName),
                        Symmetric = uaReferenceType.Symmetric,
                        InverseNameTranslations = ImportTranslations(uaReferenceType.InverseName)
                    };
                    
                    break;
                }
            }
            
            // copy attributes.
            unifiedNode.NodeId = ImportNodeId(node.NodeId, context.NamespaceUris, false);
            // The node's own namespace index is remapped into the context table, appending the URI
            // there if it is not yet present.
            unifiedNode.BrowseName = ImportQualifiedName(node.BrowseName, context.NamespaceUris);
            unifiedNode.DisplayName = Import(node.DisplayName);
            unifiedNode.Description = Import(node.Description);
            unifiedNode.WriteMask = node.WriteMask;
            unifiedNode.UserWriteMask = node.UserWriteMask;
            // DisplayName is the first entry, and the translation list is set only when there is
            // more than one. For example, entries in two locales give DisplayName from the first
            // plus a two-item list, while a single entry gives that text with a null list.
            unifiedNode.DisplayNameTranslations = ImportTranslations(node.DisplayName);
            unifiedNode.DescriptionTranslations = ImportTranslations(node.Description);

            // AccessRestrictions is copied only when the Specified flag is set. Otherwise the
            // runtime node keeps its default.
            if (node.AccessRestrictionsSpecified)
            {
                unifiedNode.AccessRestrictions = node.AccessRestrictions;
            }

            // HasNoPermissions yields an empty, non-null collection, which is distinct from null
            // (nothing specified). Role ids in RolePermissions are resolved with alias lookup.
            if (node.HasNoPermissions)
            {
                unifiedNode.RolePermissions = new RolePermissionTypeCollection();
            }
            else if (node.RolePermissions != null)
            {
                unifiedNode.RolePermissions = ImportRolePermissions(node.RolePermissions, context.NamespaceUris, true);
            }

            if (nodeAccessInfoFactory != null)
            {
                // Per-node access info is read only when a factory is given. It is deserialized
                // with NodeAccessInfo's default root mapping, unlike the set-level element.
                XmlElement element = node.GetExtensionElement(UANode.NodeAccessInfo);

                if (element != null)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(NodeAccessInfo));

                    var schemaNodeAccessInfo = serializer.Deserialize(new XmlNodeReader(element)) as NodeAccessInfo;

                    unifiedNode.Permissions = nodeAccessInfoFactory.NodeAccessInfoFromShema(schemaNodeAccessInfo);
                }
            }
            
            // An empty extension array is dropped, so the runtime node's Extensions stays null and
            // a later Export writes none.
            if (node.Extensions != null && node.Extensions.Length > 0)
            {
                unifiedNode.Extensions = new List<XmlElement>(node.Extensions);
            }

            // import references.
            if (node.References != null)
            {
                for (int ii = 0; ii < node.References.Length; ii++)
                {
                    // Reference types resolve aliases. Targets are parsed first as written and are
                    // retried with alias lookup only when that parse fails.
                    NodeId typeId = ImportNodeId(node.References[ii].ReferenceType, context.NamespaceUris, true);
                    bool isInverse = !node.References[ii].IsForward;
                    ExpandedNodeId nodeId = ImportExpandedNodeId(node.References[ii].Value, context.NamespaceUris, context.ServerUris);

                    // check for modelling rule.
                    if (isInstance)
                    {
                        InstanceNode instance = unifiedNode as InstanceNode;

                        // Only forward HasModellingRule and HasTypeDefinition on instances, and
                        // only inverse HasSubtype on types, become properties and are left out of
                        // the reference list. Everything else, including an inverse
                        // HasModellingRule, is added as a plain reference.
                        if (typeId == ReferenceTypeIds.HasModellingRule && !isInverse)
                        {
                            // The expanded target is converted to a local NodeId through the
                            // context's namespace table.
                            instance.ModellingRuleId = ExpandedNodeId.ToNodeId(nodeId, context.NamespaceUris);
                            continue;
                        }

                        // check for type definition.
                        if (typeId == ReferenceTypeIds.HasTypeDefinition && !isInverse)
                        {
                            instance.TypeDefinitionId = ExpandedNodeId.ToNodeId(nodeId, context.NamespaceUris);
                            continue;
                        }
                    }

                    // check for super type.
                    if (isType)
                    {
                        TypeNode type = unifiedNode as TypeNode;

                        if (typeId == ReferenceTypeIds.HasSubtype && isInverse)
                        {
                            // Each matching reference overwrites SuperTypeId, so if a type lists
                            // two supertypes, the last one wins.
                            type.SuperTypeId = ExpandedNodeId.ToNodeId(nodeId, context.NamespaceUris);
                            continue;
                        }
                    }

                    // create reference.
                    unifiedNode.AddReference(typeId, isInverse, nodeId, false);
                }
            }

            // The definition is built after the reference loop on purpose. ToStructureDefinition
            // reads dataTypeNode.SuperTypeId, which is set only by the inverse HasSubtype
            // reference handled above.
            if (nodeClass == NodeClass.DataType)
            {
                UADataType uaDataType = (UADataType)node;
                DataTypeNode dataTypeNode = unifiedNode as DataTypeNode;
                
                dataTypeNode.DataTypeDefinitionSettings = ImportDefinition(uaDataType.Definition, dataTypeNode, context.NamespaceUris, definitionHelper);
            }

            return unifiedNode;
        }


        /// <summary>
        /// Converts the id to its schema text, then returns the name of the first alias whose value
        /// equals that text exactly. A different textual form of the same id does not match, and a
        /// null id gives null.
        /// </summary>
        private string ExportAlias(NodeId source, NamespaceTable namespaceUris)
        {
            string value = Export(source, namespaceUris);

            if (!string.IsNullOrEmpty(value) && this.Aliases != null)
            {
                for (int ii = 0; ii < this.Aliases.Length; ii++)
                {
                    if (this.Aliases[ii].Value == value)
                    {
                        return this.Aliases[ii].Alias;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Returns null for a null id. Namespace index 0 is kept, and any other index is replaced
        /// by the set's schema index, which may append the URI. For example, with context index 3
        /// naming URI A and an empty NamespaceUris, A is appended and the id is written with index
        /// 1.
        /// </summary>
        private string Export(NodeId source, NamespaceTable namespaceUris)
        {
            if (NodeId.IsNull(source))
            {
                return null;
            }

            if (source.NamespaceIndex > 0)
            {
                ushort namespaceIndex = ExportNamespaceIndex(source.NamespaceIndex, namespaceUris);
                source = new NodeId(source.IdType, source.Identifier, namespaceIndex);
            }
            
            return source.ToString();
        }

        /// <summary>
        /// An empty string gives null. With lookupAlias set, the first alias whose name equals the
        /// text replaces it before parsing; text that matches no alias is parsed as it is.
        /// </summary>
        private NodeId ImportNodeId(string source, NamespaceTable namespaceUris, bool lookupAlias)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            // lookup alias.
            if (lookupAlias)
            {
                if (this.Aliases != null)
                {                
                    for (int ii = 0; ii < this.Aliases.Length; ii++)
                    {
                        if (this.Aliases[ii].Alias == source)
                        {
                            source = this.Aliases[ii].Value;
                            break;
                        }
                    }
                }
            }

            NodeId nodeId = NodeId.Parse(source);

            // A schema index is remapped through ImportNamespaceIndex. For example, schema index 2
            // refers to NamespaceUris[1], whose URI is looked up in or appended to the context
            // table, and that position becomes the runtime index.
            if (nodeId.NamespaceIndex > 0)
            {
                ushort namespaceIndex = ImportNamespaceIndex(nodeId.NamespaceIndex, namespaceUris);
                nodeId = new NodeId(nodeId.IdType, nodeId.Identifier, namespaceIndex);
            }

            return nodeId;
        }

        /// <summary>
        /// Returns null for a null id, and plain local ids with no server index and no namespace
        /// are written unchanged. Otherwise a namespace URI takes precedence over the namespace
        /// index, and the server index is remapped into ServerUris.
        /// </summary>
        private string Export(ExpandedNodeId source, NamespaceTable namespaceUris, StringTable serverUris)
        {
            if (NodeId.IsNull(source))
            {
                return null;
            }

            // short cut nodes with no namespace or server index.
            if (source.ServerIndex <= 0 && source.NamespaceIndex <= 0 && string.IsNullOrEmpty(source.NamespaceUri))
            {
                return source.ToString();
            }

            ushort namespaceIndex = 0;

            if (string.IsNullOrEmpty(source.NamespaceUri))
            {
                namespaceIndex = ExportNamespaceIndex(source.NamespaceIndex, namespaceUris);
            }
            else
            {
                namespaceIndex = ExportNamespaceUri(source.NamespaceUri, namespaceUris);
            }

            uint serverIndex = ExportServerIndex(source.ServerIndex, serverUris);
            
            source = new ExpandedNodeId(source.IdType, source.Identifier, namespaceIndex, serverIndex);
            return source.ToString();
        }

        private ExpandedNodeId ImportExpandedNodeId(string source, NamespaceTable namespaceUris, StringTable serverUris)
        {
            return ImportExpandedNodeId(source, namespaceUris, serverUris, false);
        }

        /// <summary>
        /// With lookupAlias false, the text is parsed as written. The alias table is consulted only
        /// in the retry made by the catch block below.
        /// </summary>
        private ExpandedNodeId ImportExpandedNodeId(string source, NamespaceTable namespaceUris, StringTable serverUris, bool lookupAlias)
        {
            if (string.IsNullOrEmpty(source))
            {
                return null;
            }

            // lookup alias.
            if (lookupAlias)
            {
                if (this.Aliases != null)
                {                
                    for (int ii = 0; ii < this.Aliases.Length; ii++)
                    {
                        if (this.Aliases[ii].Alias == source)
                        {
                            source = this.Aliases[ii].Value;
                            break;
                        }
                    }
                }
            }

            // If parsing or remapping throws, the method calls itself once with lookupAlias true,
            // so an alias name is resolved and parsed again. A failure on that second pass is
            // rethrown.
            try
            {
                ExpandedNodeId expandedId = ExpandedNodeId.Parse(source);

                // short cut nodes with no namespace or server index.
                if (expandedId.ServerIndex <= 0 && expandedId.NamespaceIndex <= 0 && string.IsNullOrEmpty(expandedId.NamespaceUri))
                {
                    return expandedId;
                }

                // A remote target keeps its namespace as a URI. With a server index above 0, the
                // id carries the URI taken from the id or from the context table at the remapped
                // index. Otherwise it carries only the remapped namespace index and server index
                // 0.
                uint serverIndex = ImportServerIndex(expandedId.ServerIndex, serverUris);
                
                ushort namespaceIndex = ImportNamespaceIndex(expandedId.NamespaceIndex, namespaceUris);

                if (serverIndex > 0)
                {
                    string namespaceUri = expandedId.NamespaceUri;

                    if (string.IsNullOrEmpty(expandedId.NamespaceUri))
                    {
                        namespaceUri = namespaceUris[namespaceIndex];
                    }
                
                    expandedId = new ExpandedNodeId(expandedId.IdType, expandedId.Identifier, namespaceUri, serverIndex);

                    return expandedId;
                }

                expandedId = new ExpandedNodeId(expandedId.IdType, expandedId.Identifier, namespaceIndex, 0);

                return expandedId;
            }
            catch (Exception)
            {
                if (lookupAlias)
                {
                    throw;
                }

                return ImportExpandedNodeId(source, namespaceUris, serverUris, true);
            }
        }

        /// <summary>
        /// A null name becomes an empty string, whereas a null NodeId is exported as null.
        /// </summary>
        private string Export(QualifiedName source, NamespaceTable namespaceUris)
        {
            if (QualifiedName.IsNull(source))
            {
                return string.Empty;
            }

            if (source.NamespaceIndex > 0)
            {
                ushort namespaceIndex = ExportNamespaceIndex(source.NamespaceIndex, namespaceUris);
                source = new QualifiedName(source.Name, namespaceIndex);
            }
            
            return source.ToString();
        }

        /// <summary>
        /// Empty text gives QualifiedName.Null. A namespace index above 0 is remapped into the
        /// context table the same way as for a NodeId.
        /// </summary>
        private QualifiedName ImportQualifiedName(string source, NamespaceTable namespaceUris)
        {
            if (string.IsNullOrEmpty(source))
            {
                return QualifiedName.Null;
            }

            QualifiedName qname = QualifiedName.Parse(source);

            if (qname.NamespaceIndex > 0)
            {
                ushort namespaceIndex = ImportNamespaceIndex(qname.NamespaceIndex, namespaceUris);
                qname = new QualifiedName(qname.Name, namespaceIndex);
            }

            return qname;
        }

        /// <summary>
        /// Joins the values with commas, so a list of 2 and 3 gives "2,3". An empty list and a null
        /// list both give an empty string.
        /// </summary>
        private string Export(IList<uint> arrayDimensions)
        {
            if (arrayDimensions == null)
            {
                return string.Empty;
            }
            
            System.Text.StringBuilder buffer = new System.Text.StringBuilder();
            
            for (int ii = 0; ii < arrayDimensions.Count; ii++)
            {
                if (buffer.Length > 0)
                {
                    buffer.Append(',');
                }                
                buffer.Append(arrayDimensions[ii]);
            }
            
            return buffer.ToString();
        }
        
        /// <summary>
        /// Reverses the comma format. Each entry that fails to convert becomes 0, so "2,x" gives 2
        /// and 0, and an empty or null string gives null.
        /// </summary>
        private uint[] ImportArrayDimensions(string arrayDimensions)
        {
            if (string.IsNullOrEmpty(arrayDimensions))
            {
                return null;
            }
            
            var strings = arrayDimensions.Split(',');

            var uintegers = new uint[strings.Length];

            for (var i = 0; i < strings.Length; i++)
            {
                try
                {
                    uintegers[i] = Convert.ToUInt32(strings[i]);
                }
                catch
                {
                    uintegers[i] = 0;
                }
            }

            return uintegers;
        }

        /// <summary>
        /// Null entries are dropped. A null array gives null, but an array holding only nulls gives
        /// an empty array.
        /// </summary>
        private LocalizedText[] Export(params NormeTra.UaBase.LocalizedText[] input)
        {
            if (input == null)
            {
                return null;
            }

            List<LocalizedText> text = new List<LocalizedText>();
            
            for (int ii = 0; ii < input.Length; ii++)
            {
                if (input[ii] != null)
                {
                    LocalizedText localText = new LocalizedText();

                    localText.Locale = input[ii].Locale;
                    localText.Value = input[ii].Text;

                    text.Add(localText);
                }
            }

            return text.ToArray();
        }

        /// <summary>
        /// Only the first non-null entry is used, so translations after it are ignored here.
        /// </summary>
        private NormeTra.UaBase.LocalizedText Import(params LocalizedText[] input)
        {
            if (input == null)
            {
                return null;
            }

            for (int ii = 0; ii < input.Length; ii++)
            {
                if (input[ii] != null)
                {
                    return new NormeTra.UaBase.LocalizedText(input[ii].Locale, input[ii].Value);
                }
            }

            return null;
        }

        /// <summary>
        /// The list is returned only when two or more non-null entries exist. One entry is already
        /// covered by the plain text from Import, so null is returned in that case.
        /// </summary>
        private List<NormeTra.UaBase.LocalizedText> ImportTranslations(params LocalizedText[] input)
        {
            if (input == null)
            {
                return null;
            }

            List<NormeTra.UaBase.LocalizedText> translations = null;

            for (int ii = 0; ii < input.Length; ii++)
            {
                if (input[ii] != null)
                {
                    if (translations == null)
                    {
                        translations = new List<NormeTra.UaBase.LocalizedText>();
                    }
                    translations.Add(new NormeTra.UaBase.LocalizedText(input[ii].Locale, input[ii].Value));
                }
            }

            if (translations != null && translations.Count > 1)
            {
                return translations;
            }

            return null;
        }
        
        /// <summary>
        /// Each entry's Value is parsed as a role NodeId, resolving aliases when the caller asks. A
        /// null or empty Value gives a null RoleId. The array must be non-null, which the caller
        /// checks.
        /// </summary>
        private RolePermissionTypeCollection ImportRolePermissions(RolePermission[] rolePermissions, NamespaceTable namespaceUris, bool lookupAlias)
        {
            RolePermissionTypeCollection permissions = new RolePermissionTypeCollection();
            
            foreach (var rolePermission in rolePermissions)
            {
                RolePermissionType permission = new RolePermissionType() {
                    RoleId = ImportNodeId(rolePermission.Value, namespaceUris, lookupAlias),
                    Permissions = (PermissionTypeDataType)rolePermission.Permissions
                };

                permissions.Add(permission);
            }
            
            return permissions;
        }


        /// <summary>
        /// Index 0 is kept. An index that the context table does not cover gives ushort.MaxValue;
        /// for example, index 5 against a three-entry table.
        /// </summary>
        private ushort ExportNamespaceIndex(ushort namespaceIndex, NamespaceTable namespaceUris)
        {
            if (namespaceIndex < 1)
            {
                return namespaceIndex;
            }

            if (namespaceUris == null || namespaceUris.Count <= namespaceIndex)
            {
                return ushort.MaxValue;
            }
            
            int length = 1;
            string uri = namespaceUris[namespaceIndex];

            // look for existing namespace.
            if (this.NamespaceUris != null)
            {
                for (int ii = 0; ii < this.NamespaceUris.Length; ii++)
                {
                    if (this.NamespaceUris[ii] == uri)
                    {
                        // Schema indices are one-based positions in NamespaceUris, because 0 stays
                        // the context's default namespace.
                        return (ushort)(ii + 1);
                    }
                }

                // keep space for existing uris.
                length += this.NamespaceUris.Length;
            }

            // make new uris.
            string[] uris = new string[length]; 

            if (this.NamespaceUris != null)
            {
                Array.Copy(this.NamespaceUris, uris, this.NamespaceUris.Length);
            }

            uris[uris.Length-1] = uri;

            // The URI was appended at the end, so the returned length is its one-based schema
            // index.
            this.NamespaceUris = uris;
            
            // note that index 1 is assigned while index 0 is default server index for the context.
            return (ushort)length;
        }

        /// <summary>
        /// Schema index n refers to NamespaceUris[n-1]. For example, with NamespaceUris holding A
        /// and B, index 2 maps to B, which is found in or appended to the context table; index 3
        /// gives ushort.MaxValue.
        /// </summary>
        private ushort ImportNamespaceIndex(ushort namespaceIndex, NamespaceTable namespaceUris)
        {
            // checked for stored namespace index.
            if (namespaceIndex < 1)
            {
                return namespaceIndex;
            }

            // check for valid schema namespace index.
            if (namespaceUris == null || this.NamespaceUris == null || this.NamespaceUris.Length <= namespaceIndex-1)
            {
                return ushort.MaxValue;
            }

            // return index for namespace.
            // schema namespace indexes are one less than stored namespace indexes.
            return (ushort)namespaceUris.GetIndexOrAppend(Uri.UnescapeDataString(this.NamespaceUris[namespaceIndex-1]));
        }

        /// <summary>
        /// A URI at context position 0 is written as index 0. Any other URI, even one missing from
        /// the context table, is found in or appended to NamespaceUris. A null table gives
        /// ushort.MaxValue.
        /// </summary>
        private ushort ExportNamespaceUri(string namespaceUri, NamespaceTable namespaceUris)
        {
            // check for defined namespaces.
            if (namespaceUris == null)
            {
                return ushort.MaxValue;
            }

            // check for default namespace.
            int namespaceIndex = namespaceUris.IndexOf(namespaceUri);

            if (namespaceIndex == 0)
            {
                return (ushort)namespaceIndex;
            }

            int length = 1;

            // look for existing namespace.
            if (this.NamespaceUris != null)
            {
                for (int ii = 0; ii < this.NamespaceUris.Length; ii++)
                {
                    if (this.NamespaceUris[ii] == namespaceUri)
                    {
                        return (ushort)(ii + 1);
                    }
                }

                // keep space for existing uris.
                length += this.NamespaceUris.Length;
            }

            // make new uris.
            string[] uris = new string[length]; 

            if (this.NamespaceUris != null)
            {
                Array.Copy(this.NamespaceUris, uris, length-1);
            }

            uris[length-1] = namespaceUri;

            this.NamespaceUris = uris;
            
            // note that index 1 is assigned while index 0 is default server index for the context.
            return (ushort)length;
        }
        
        /// <summary>
        /// Index 0 is the local server and is kept. Other indices are resolved to a URI through the
        /// context table and then found in or appended to ServerUris, giving a one-based schema
        /// index.
        /// </summary>
        private uint ExportServerIndex(uint serverIndex, StringTable serverUris)
        {
            if (serverIndex <= 0)
            {
                return serverIndex;
            }

            if (serverUris == null || serverUris.Count < serverIndex)
            {
                return ushort.MaxValue;
            }

            int length = 1;

            string uri = serverUris[(int)serverIndex];

            // look for existing namespace.
            if (this.ServerUris != null)
            {
                for (int ii = 0; ii < this.ServerUris.Length; ii++)
                {
                    if (this.ServerUris[ii] == uri)
                    {
                        return (ushort)(ii + 1);
                    }
                }

                // keep space for existing uris.
                length += this.ServerUris.Length;
            }

            // make new uris.
            string[] uris = new string[length];

            if (this.ServerUris != null)
            {
                Array.Copy(this.ServerUris, uris, length-1);
            }

            uris[length-1] = uri;

            this.ServerUris = uris;
            
            // note that index 1 is assigned while index 0 is default server index for the context.
            return (ushort)length;
        }

        /// <summary>
        /// Schema index n refers to ServerUris[n-1]. That URI is found in or appended to the
        /// context's server table, and its position becomes the runtime index.
        /// </summary>
        private uint ImportServerIndex(uint serverIndex, StringTable serverUris)
        {
            // checked for stored serverIndex index.
            if (serverIndex <= 0)
            {
                return serverIndex;
            }

            // check for valid schema serverIndex index.
            if (serverUris == null || this.ServerUris == null || this.ServerUris.Length <= serverIndex-1)
            {
                return ushort.MaxValue;
            }

            // return index for serverIndex.
            // schema serverIndex indexes are one less then stored serverIndex indexes.
            return (uint)serverUris.GetIndexOrAppend(this.ServerUris[serverIndex-1]);
        }

        /// <summary>
        /// Copies each field's value, name, default display name and default description. A
        /// definition without fields gives an empty, non-null collection.
        /// </summary>
        private EnumDefinitionSettings ToEnumDefinition(DataTypeDefinition definition)
        {
            EnumDefinitionSettings settings = new EnumDefinitionSettings();
            settings.Fields = new EnumFieldCollection();

            if (definition.Field != null)
            {
                foreach (var field in definition.Field)
                {
                    settings.Fields.Add(new EnumField {
                        Value = field.Value,
                        Name = field.Name,
                        DisplayName = field.DefaultDisplayName,
                        Description = field.DefaultDescription
                    });
                }
            }

            return settings;
        }

        /// <summary>
        /// The structure kind is refined per field. An optional field sets
        /// StructureWithOptionalFields even inside a union. A field that allows subtypes upgrades
        /// only a plain Structure or Union, so an optional field followed by a subtyped field keeps
        /// StructureWithOptionalFields.
        /// </summary>
        private StructureDefinitionSettings ToStructureDefinition(DataTypeDefinition definition, DataTypeNode dataType, NamespaceTable namespaceUris, IDefinitionHelper definitionHelper)
        {
            StructureDefinitionSettings settings = new StructureDefinitionSettings();
            // The node and helper are stored on the settings for later use. The supertype is
            // copied at the end, after all fields are processed.
            settings.DataTypeNode = dataType;
            settings.DefinitionHelper = definitionHelper;
            if (definition.IsUnion)
                settings.Type = StructureType.Union;

            StructureFieldDataSettingsCollection fields = new StructureFieldDataSettingsCollection();

            if (definition.Field != null)
            {
                foreach (var field in definition.Field)
                {
                    StructureFieldDataSettings structField = new StructureFieldDataSettings() {
                        Name = field.Name,
                        DataType = ImportNodeId(field.DataType, namespaceUris, true),
                        Description = field.DefaultDescription,
                        MaxStringLength = field.MaxStringLength,
                        IsOptional = field.IsOptional,
                        AllowSubtypes = field.AllowSubTypes,
                        ValueRank = field.ValueRank,
                        ArrayDimensions = (UInt32Collection)ImportArrayDimensions(field.ArrayDimensions)
                    };
                    fields.Add(structField);

                    if (field.IsOptional)
                    {
                        settings.Type = StructureType.StructureWithOptionalFields;
                    }

                    if (field.AllowSubTypes)
                    {
                        switch (settings.Type)
                        {
                            case StructureType.Structure:
                                settings.Type = StructureType.StructureWithSubtypedValues;
                                break;
                            case StructureType.Union:
                                settings.Type = StructureType.UnionWithSubtypedValues;
                                break;
                        }
                    }
                }
            }

            settings.Fields = fields;
            settings.SuperTypeId = dataType.SuperTypeId;
            return settings;
        }

        /// <summary>
        /// The branches are checked in this order: option sets become enums, unions become
        /// structures, and otherwise any field value other than -1 marks an enum. For example, two
        /// fields valued -1 and -1 give a structure, while -1 and 0 give an enum. A null definition
        /// gives null.
        /// </summary>
        private IDataTypeDefinitionSettings ImportDefinition(DataTypeDefinition definition,
            DataTypeNode dataType,
            NamespaceTable namespaceUris, IDefinitionHelper definitionHelper)
        {
            if (definition == null)
                return null;

            // check if isOptionSet is true
            if (definition.IsOptionSet == true)
            {
                return ToEnumDefinition(definition);
            }

            // check if isUnion is true
            if (definition.IsUnion == true)
            {
                return ToStructureDefinition(definition, dataType, namespaceUris, definitionHelper);
            }

            // values are passed in the definition? Then this is an enum
            bool hasValueDefinition = false;
            if (definition.Field != null)
            {
                foreach (var field in definition.Field)
                {
                    // A value of -1 is the marker for a field without an explicit value, so one
                    // field with a real value is enough to make the whole definition an enum.
                    if (field.Value != -1)
                        hasValueDefinition = true;
                }
            }

            if (hasValueDefinition == true)
            {
                return ToEnumDefinition(definition);
            }

            return ToStructureDefinition(definition, dataType, namespaceUris, definitionHelper);
        }

        /// <summary>
        /// The qualified name of an element in the first UANodeSet.Extensions element 
        /// that contains the node access information.
        /// </summary>
        /// <value>The default node access information.</value>
        public static readonly XmlQualifiedName DefaultNodeAccessInfo = new XmlQualifiedName("DefaultNodeAccessInfo", "http://normetra.com/Configuration/NodeSet.xsd");
    }
}
