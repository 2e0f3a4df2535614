using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Provides access to information about types available in the server.
    /// </summary>
    public class TypeManager : ITypeTable
    {
        /// <summary>
        /// All registry dictionaries are read and written only under this lock. The
        /// FullyInstantiatedType objects that are returned, however, are changed without it.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly ServerManager m_server;
        private readonly Dictionary<NodeId, NodeId> m_types;
        /// <summary>
        /// These maps are created lazily on first registration. Until then they are null, and the
        /// lookups return null.
        /// </summary>
        private Dictionary<NodeId, NodeId> m_encodings;
        private Dictionary<QualifiedName, NodeId> m_referenceTypes;
        private Dictionary<NodeId, QualifiedName> m_referenceTypeNames;
        private Dictionary<NodeId, FullyInstantiatedType> m_fullyInstantiatedTypes;

        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public TypeManager(ServerManager server)
        {
            m_server = server;
            m_types = new Dictionary<NodeId, NodeId>();
        }
        
        /// <summary>
        /// Returns whether the type id is a known type.
        /// </summary>
        public bool IsKnown(ExpandedNodeId typeId)
        {
            // Absolute ids carry a namespace URI and are never looked up here, so they always
            // count as unknown. Only the NodeId overload of FindDataTypeId converts them.
            if (typeId.IsAbsolute)
            {
                return false;
            }

            lock (m_lock)
            {
                NodeId superType = null;
                if (!m_types.TryGetValue((NodeId)typeId, out superType))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns whether the type id is a known type.
        /// </summary>
        public bool IsKnown(NodeId typeId)
        {
            lock (m_lock)
            {
                NodeId superType = null;
                if (!m_types.TryGetValue(typeId, out superType))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Looks up the super type for the specified type.
        /// </summary>
        public NodeId FindSuperType(ExpandedNodeId typeId)
        {
            if (typeId.IsAbsolute)
            {
                return null;
            }

            lock (m_lock)
            {
                NodeId superType = null;
                if (!m_types.TryGetValue((NodeId)typeId, out superType))
                {
                    return null;
                }

                return superType;
            }
        }

        /// <summary>
        /// Looks up the super type for the specified type.
        /// </summary>
        public NodeId FindSuperType(NodeId typeId)
        {
            lock (m_lock)
            {
                NodeId superType = null;
                if (!m_types.TryGetValue(typeId, out superType))
                {
                    return null;
                }

                return superType;
            }
        }

        /// <summary>
        /// Checks whether the sub type is a subtype of the super type.
        /// </summary>
        public bool IsTypeOf(ExpandedNodeId subTypeId, ExpandedNodeId superTypeId)
        {
            if (subTypeId.IsAbsolute)
            {
                return false;
            }

            lock (m_lock)
            {
                // This walks up the supertype chain until it reaches the target or finds an
                // unregistered type. A cycle in the registered supertypes would make this loop
                // forever while holding the lock.
                while (subTypeId != null)
                {
                    // A type counts as a type of itself.
                    if (subTypeId == superTypeId)
                    {
                        return true;
                    }

                    NodeId temp = null;

                    if (!m_types.TryGetValue((NodeId)subTypeId, out temp))
                    {
                        return false;
                    }

                    subTypeId = temp;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks whether the sub type is a subtype of the super type.
        /// </summary>
        public bool IsTypeOf(NodeId subTypeId, NodeId superTypeId)
        {
            lock (m_lock)
            {
                while (subTypeId != null)
                {
                    if (subTypeId == superTypeId)
                    {
                        return true;
                    }

                    NodeId temp = null;

                    if (!m_types.TryGetValue(subTypeId, out temp))
                    {
                        return false;
                    }

                    subTypeId = temp;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the browse name of a refence type.
        /// </summary>
        public QualifiedName FindReferenceTypeName(NodeId referenceTypeId)
        {
            lock (m_lock)
            {
                QualifiedName browseName = null;

                // Until a reference type has been registered, the dictionary is null. The lookup
                // is then skipped and browseName stays null, so the result is still null.
                if (m_referenceTypeNames != null && !m_referenceTypeNames.TryGetValue(referenceTypeId, out browseName))
                {
                    return null;
                }

                return browseName;
            }
        }

        /// <summary>
        /// Returns the node id of the reference type with the specified name.
        /// </summary>
        public NodeId FindReferenceType(QualifiedName browseName)
        {
            lock (m_lock)
            {
                NodeId referenceTypeId = null;

                if (m_referenceTypes != null && !m_referenceTypes.TryGetValue(browseName, out referenceTypeId))
                {
                    return null;
                }

                return referenceTypeId;
            }
        }

        /// <summary>
        /// Returns the data type for the encoding. Returns null if the encoding is unknown.
        /// </summary>
        public NodeId FindDataTypeId(ExpandedNodeId encodingId)
        {
            // local encodings should not have a namespace index. Convert to local NodeId

            if (encodingId.IsAbsolute)
            {
                // The id is converted with the server's namespace table so that it matches the
                // local NodeId keys stored by RegisterEncoding.
                encodingId = encodingId.ToNodeId(m_server.NamespaceUris);
            }

            lock (m_lock)
            {
                NodeId dataTypeId = null;

                if (m_encodings != null && !m_encodings.TryGetValue((NodeId)encodingId, out dataTypeId))
                {
                    return null;
                }

                return dataTypeId;
            }
        }

        /// <summary>
        /// Returns the data type for the encoding. Returns null if the encoding is unknown.
        /// </summary>
        public NodeId FindDataTypeId(NodeId encodingId)
        {
            lock (m_lock)
            {
                NodeId dataTypeId = null;

                if (m_encodings != null && !m_encodings.TryGetValue(encodingId, out dataTypeId))
                {
                    return null;
                }

                return dataTypeId;
            }
        }

        /// <summary>
        /// Registers the specified type relationship.
        /// </summary>
        public void RegisterType(NodeId subtypeId, NodeId superTypeId)
        {
            if (NodeId.IsNull(subtypeId))
            {
                throw new ArgumentNullException("subtypeId");
            }

            lock (m_lock)
            {
                // Registering again overwrites the previous supertype. A null supertype is allowed
                // and marks a root, where IsTypeOf stops the walk.
                m_types[subtypeId] = superTypeId;
            }
        }

        /// <summary>
        /// Unregisters the specified type relationship.
        /// </summary>
        public void UnregisterType(NodeId typeId)
        {
            if (NodeId.IsNull(typeId))
            {
                throw new ArgumentNullException("typeId");
            }

            lock (m_lock)
            {
                m_types.Remove(typeId);
            }
        }

        /// <summary>
        /// Registers the specified reference type.
        /// </summary>
        public void RegisterReferenceType(NodeId referenceTypeId, QualifiedName referenceTypeName)
        {
            if (NodeId.IsNull(referenceTypeId))
            {
                throw new ArgumentNullException("referenceTypeId");
            }

            if (QualifiedName.IsNull(referenceTypeName))
            {
                throw new ArgumentNullException("referenceTypeName");
            }
            
            lock (m_lock)
            {
                if (m_referenceTypes == null)
                {
                    m_referenceTypes = new Dictionary<QualifiedName,NodeId>();
                }

                // Both maps are kept in step. If a new id reuses a name, the name maps to the
                // newer id, and the older id still maps back to that name.
                m_referenceTypes[referenceTypeName] = referenceTypeId;

                if (m_referenceTypeNames == null)
                {
                    m_referenceTypeNames = new Dictionary<NodeId, QualifiedName>();
                }

                m_referenceTypeNames[referenceTypeId] = referenceTypeName;
            }
        }

        /// <summary>
        /// Unregisters the specified reference type.
        /// </summary>
        public void UnregisterReferenceType(NodeId referenceTypeId)
        {
            if (NodeId.IsNull(referenceTypeId))
            {
                throw new ArgumentNullException("referenceTypeId");
            }

            lock (m_lock)
            {
                QualifiedName referenceTypeName = null;
                // The name is found through the id, and only then removed from both maps. An
                // unknown id leaves everything as it is.
                if (m_referenceTypeNames != null && m_referenceTypeNames.TryGetValue(referenceTypeId, out referenceTypeName))
                {
                    m_referenceTypes.Remove(referenceTypeName);
                    m_referenceTypeNames.Remove(referenceTypeId);
                }
            }
        }

        /// <summary>
        /// Registers the specified encoding.
        /// </summary>
        public void RegisterEncoding(NodeId encodingId, NodeId dataTypeId)
        {
            if (NodeId.IsNull(encodingId))
            {
                throw new ArgumentNullException("encodingId");
            }

            if (NodeId.IsNull(dataTypeId))
            {
                throw new ArgumentNullException("dataTypeId");
            }

            lock (m_lock)
            {
                if (m_encodings == null)
                {
                    m_encodings = new Dictionary<NodeId, NodeId>();
                }

                m_encodings[encodingId] = dataTypeId;
            }
        }

        /// <summary>
        /// Unregisters the specified encoding.
        /// </summary>
        public void UnregisterEncoding(NodeId encodingId)
        {
            if (NodeId.IsNull(encodingId))
            {
                throw new ArgumentNullException("encodingId");
            }

            lock (m_lock)
            {
                if (m_encodings != null)
                {
                    m_encodings.Remove(encodingId);
                }
            }
        }

        /// <summary>
        /// Registers the full definition for the specified type.
        /// </summary>
        internal void RegisterFullyInstantiatedType(NodeId typeId, FullyInstantiatedType type)
        {
            if (NodeId.IsNull(typeId))
            {
                throw new ArgumentNullException("typeId");
            }

            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            lock (m_lock)
            {
                if (m_fullyInstantiatedTypes == null)
                {
                    m_fullyInstantiatedTypes = new Dictionary<NodeId, FullyInstantiatedType>();
                }

                m_fullyInstantiatedTypes[typeId] = type;
            }
        }

        /// <summary>
        /// Unregisters the full definition of the specified type.
        /// </summary>
        internal void UnregisterFullyInstantiatedType(NodeId typeId)
        {
            if (NodeId.IsNull(typeId))
            {
                throw new ArgumentNullException("typeId");
            }

            lock (m_lock)
            {
                if (m_fullyInstantiatedTypes != null)
                {
                    m_fullyInstantiatedTypes.Remove(typeId);
                }
            }
        }

        /// <summary>
        /// Looks up the full definition of the specified type. Returns null if it does not exist.
        /// </summary>
        internal FullyInstantiatedType FindFullyInstantiatedType(NodeId typeId)
        {
            if (NodeId.IsNull(typeId))
            {
                throw new ArgumentNullException("typeId");
            }

            lock (m_lock)
            {
                if (m_fullyInstantiatedTypes != null)
                {
                    FullyInstantiatedType fullInstantiation = null;
                    if (m_fullyInstantiatedTypes.TryGetValue(typeId, out fullInstantiation))
                    {
                        return fullInstantiation;
                    }
                }

                // can return null
                return null;
            }
        }
    }

    /// <summary>
    /// Internal representation of a type.
    /// </summary>
    internal class FullyInstantiatedType
    {
        public Dictionary<string, FullyInstantiatedInstance> Hierarchy { get; }
        public HashSet<FullyInstantiatedReference> References { get; }

        /// <summary>
        /// Creates a new instance with the specified state.
        /// </summary>
        public FullyInstantiatedType(Dictionary<string, FullyInstantiatedInstance> hierarchy, HashSet<FullyInstantiatedReference> references)
        {
            // The dictionary and the set are copied, so later changes do not reach the source
            // type. The FullyInstantiatedInstance and reference objects themselves are shared, but
            // they are immutable.
            Hierarchy = new Dictionary<string, FullyInstantiatedInstance>(hierarchy);
            References = new HashSet<FullyInstantiatedReference>(references);
        }

        /// <summary>
        /// Creates a new instance with no state.
        /// </summary>
        public FullyInstantiatedType()
        {
            Hierarchy = new Dictionary<string, FullyInstantiatedInstance>();
            References = new HashSet<FullyInstantiatedReference>();
        }

        /// <summary>
        /// Creates a copy of the specified instance.
        /// </summary>
        public FullyInstantiatedType(FullyInstantiatedType type)
            : this(type.Hierarchy, type.References)
        {
        }

        /// <summary>
        /// Integrates the child component into the type. Used when instantianting new types.
        /// </summary>
        public void IntegrateChild(string basePath, FullyInstantiatedType instances, bool replaceChildNode)
        {
            // The replaceChildNode argument is passed as replaceRootNode. Existing nodes under
            // basePath are never overwritten, only added.
            Integrate(instances, replaceChildNode, false, basePath);
        }

        /// <summary>
        /// Integrates an existing type into a new subtype. Used when loading a nodeset.
        /// </summary>
        public void IntegrateSubtype(FullyInstantiatedType additionalNodes)
        {
            // A subtype merge refines nodes it shares with the base type and also replaces the
            // root.
            Integrate(additionalNodes, true, true);
        }

        /// <summary>
        /// Integrates a child component into the type.
        /// </summary>
        /// <param name="instances"></param>
        /// <param name="replaceRootNode">Whether to replace the root node of the type (for MethodIds)</param>
        /// <param name="basePath"></param>
        /// <param name="replaceExistingNodes">Whether to replace existing nodes when merging. Used when loading a nodeset, in which case existing nodes are refined. </param>
        private void Integrate(FullyInstantiatedType instances, bool replaceRootNode, bool replaceExistingNodes, string basePath = "")
        {
            string basePathPrefix = basePath;
            foreach (KeyValuePair<string, FullyInstantiatedInstance> item in instances.Hierarchy)
            {
                // When the root is not being replaced, the child's own root entry (key "") is
                // skipped, because that node already exists in this type at basePath.
                if (!replaceRootNode && item.Key == "")
                {
                    continue;
                }

                // Paths are joined by plain concatenation, so basePath must already end in
                // whatever separator the child keys expect. With the default basePath of "", keys
                // stay as they are.
                string fullPath = basePathPrefix + item.Key;

                if (Hierarchy.TryGetValue(fullPath, out FullyInstantiatedInstance currentInstance))
                {
                    // An existing node is only replaced when refining a subtype, or when this is
                    // the root ("") and root replacement was asked for. In every other case the
                    // node already in the hierarchy wins.
                    if (replaceExistingNodes || (replaceRootNode && item.Key == ""))
                    {
                        // The incoming Node replaces the old one only if it is not null. The Keep
                        // flag is always carried over from the existing entry, so an earlier Keep
                        // call survives a merge.
                        Hierarchy[fullPath] = new FullyInstantiatedInstance(fullPath, item.Value.Node ?? currentInstance.Node, currentInstance.Keep, item.Value.TypeNode);
                    }
                }
                else
                {
                    Hierarchy[fullPath] = new FullyInstantiatedInstance(fullPath, item.Value.Node, item.Value.Keep, item.Value.TypeNode);
                }
            }

            foreach (FullyInstantiatedReference reference in instances.References)
            {
                // References are re-rooted under basePath the same way as the hierarchy keys. The
                // HashSet uses value equality, so a reference merged twice is stored only once.
                var integratedReference = new FullyInstantiatedReference(basePathPrefix + reference.SourcePath, reference.ReferenceTypeId, reference.IsInverse, basePathPrefix + reference.TargetPath);
                References.Add(integratedReference);
            }
        }

        /// <summary>
        /// Mark the browse path as an instance that should be kept during instantiation.
        /// </summary>
        public void Keep(string browsePath)
        {
            if (Hierarchy.TryGetValue(browsePath, out FullyInstantiatedInstance currentInstance))
            {
                // Instances are immutable, so marking one as kept replaces the entry with a copy.
                // An unknown path is ignored.
                Hierarchy[browsePath] = new FullyInstantiatedInstance(currentInstance.BrowsePath, currentInstance.Node, true, currentInstance.TypeNode);
            }
        }

        /// <summary>
        /// Remove all optional components from the type.
        /// Optionals are normally removed when instantiating a new type.
        /// </summary>
        public void RemoveOptionals()
        {
            // Optionality is read once, up front, so nodes marked with Keep are not counted.
            // Because IsOptional depends on Keep, call Keep before this method.
            List<string> optionals = Hierarchy.Where(kv => kv.Value.IsOptional).Select(kv => kv.Key + "/").ToList();
            // Removes each optional node and everything under it. The "/" added to each key keeps
            // a prefix match to true descendants, so removing "Alarm" does not also remove a
            // sibling "AlarmLimit". Keys are copied with ToList first because the dictionary
            // cannot be changed while it is being enumerated.
            foreach (string node in Hierarchy.Where(kv => kv.Value.IsOptional || optionals.Any(o => kv.Key.StartsWith(o))).Select(kv => kv.Key).ToList())
            {
                Hierarchy.Remove(node);
            }

            // A reference is dropped if either end is an optional node or lies below one. A "/"
            // is appended to each end so that the optional node itself also matches.
            foreach (FullyInstantiatedReference reference in References.Where(item => optionals.Any(o => (item.SourcePath + "/").StartsWith(o) || (item.TargetPath + "/").StartsWith(o))).ToList())
            {
                References.Remove(reference);
            }
        }
    }

    /// <summary>
    /// Internal representation of an instance in a type.
    /// </summary>
    internal class FullyInstantiatedInstance
    {
        public string BrowsePath { get; }
        public Node Node { get; }
        /// <summary>
        /// An instance is optional only if it has not been kept and is an InstanceNode whose
        /// modelling rule is Optional. Nodes that are not instances are never optional.
        /// </summary>
        internal bool IsOptional => !Keep && Node is InstanceNode instanceNode && instanceNode.ModellingRuleId == ObjectIds.ModellingRule_Optional;
        internal bool Keep { get; }
        internal TypeNode TypeNode { get; }

        /// <summary>
        /// Creates a new instance with the state
        /// </summary>
        public FullyInstantiatedInstance(string browsePath, Node node, bool keep, TypeNode typeNode)
        {
            BrowsePath = browsePath;
            Node = node;
            Keep = keep;
            TypeNode = typeNode;
        }

        /// <summary>
        /// Creates a new instance with the specified state.
        /// </summary>
        public FullyInstantiatedInstance(string browsePath, Node node)
            : this(browsePath, node, false, null)
        {
        }
        

        /// <summary>
        /// Creates a new instance of the node in the instantiation. 
        /// </summary>
        public Node CreateNode()
        {
            //If there is no TypeNode, it's not a type, and the node can be instantiated straight away.
            if (TypeNode == null)
            {
                // With no TypeNode, the copy is made with the argument true. The typed branches
                // below use false, and then set the type-specific attributes themselves.
                return Node.Copy(true);
            }

            if (TypeNode.NodeClass == NodeClass.ObjectType)
            {
                ObjectNode objectInstance;

                //If the source node is an object, copy it
                if (Node is ObjectNode sourceObject)
                {
                    objectInstance = (ObjectNode)sourceObject.Copy(false);
                }
                else //otherwise, create a new one
                { 
                    // When no source object exists, this fallback sets only NodeClass. Description
                    // and TypeDefinitionId are filled in below.
                    objectInstance =  new ObjectNode
                    {
                        NodeClass = NodeClass.Object
                    };
                }

                // The description and type definition always come from the type. This overrides
                // whatever the copied node carried.
                objectInstance.Description = TypeNode.Description;
                objectInstance.TypeDefinitionId = TypeNode.NodeId;
                return objectInstance;
            }

            if (TypeNode.NodeClass == NodeClass.VariableType)
            {
                VariableNode variableInstance;

                //If the source node is a variable, copy it
                if (Node is VariableNode sourceVariable)
                {
                    variableInstance = (VariableNode)sourceVariable.Copy(false);
                }
                else
                {
                    // These defaults apply only when no source variable exists. When a variable is
                    // copied, its own access level and sampling settings are kept.
                    variableInstance = new VariableNode
                    {
                        NodeClass = NodeClass.Variable,
                        AccessLevel = AccessLevels.CurrentRead | AccessLevels.CurrentWrite,
                        MinimumSamplingInterval = 0,
                        Historizing = false
                    };
                }

                variableInstance.Description = TypeNode.Description;
                variableInstance.TypeDefinitionId = TypeNode.NodeId;

                // DataType, ValueRank and ArrayDimensions are taken from the type only when no
                // source variable was copied, so a declaration that refines them keeps its own.
                if (!(Node is VariableNode) && TypeNode is VariableTypeNode variableType)
                {
                    variableInstance.DataType = variableType.DataType;
                    variableInstance.ValueRank = variableType.ValueRank;
                    variableInstance.ArrayDimensions = variableType.ArrayDimensions;
                }

                return variableInstance;
            }

            // Only ObjectType and VariableType can be instantiated. Any other class of type node
            // is an error.
            throw new InvalidOperationException($"Cannot create node for type node {TypeNode.NodeId}");
        }
    }

    /// <summary>
    /// Internal representation of a reference type.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    internal class FullyInstantiatedReference
    {
        public string SourcePath { get; }
        public NodeId ReferenceTypeId { get; }
        public bool IsInverse { get; }
        public string TargetPath { get; }

        public FullyInstantiatedReference(string sourcePath, NodeId referenceTypeId, bool isInverse, string targetPath)
        {
            SourcePath = sourcePath;
            ReferenceTypeId = referenceTypeId;
            IsInverse = isInverse;
            TargetPath = targetPath;
        }

        internal string DebuggerDisplay => IsInverse ? $"{SourcePath} <- {TargetPath}" : $"{SourcePath} -> {TargetPath}";

        public override bool Equals(object obj) => obj is FullyInstantiatedReference reference &&
            SourcePath == reference.SourcePath &&
            EqualityComparer<NodeId>.Default.Equals(ReferenceTypeId, reference.ReferenceTypeId) &&
            IsInverse == reference.IsInverse &&
            TargetPath == reference.TargetPath;

        public override int GetHashCode()
        {
            // This is a standard multiply-and-add hash over the same four fields that Equals
            // compares, so references that are equal always hash alike. Arithmetic overflow wraps
            // here, because the project is not compiled as checked.
            int hashCode = 1136274824;
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(SourcePath);
            hashCode = (hashCode * -1521134295) + EqualityComparer<NodeId>.Default.GetHashCode(ReferenceTypeId);
            hashCode = (hashCode * -1521134295) + IsInverse.GetHashCode();
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(TargetPath);
            return hashCode;
        }
    }
}
