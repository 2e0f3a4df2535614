using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Maps the data type ids and the encoding ids of the encodeable types to their system types,
    /// so a decoder can create the object an encoded extension object holds. The global factory
    /// knows every encodeable type of this assembly.
    /// </summary>
    public class EncodeableFactory
    {
        #region Constructors
        /// <summary>
        /// Creates an empty factory.
        /// </summary>
        public EncodeableFactory()
        {
        }

        /// <summary>
        /// Creates a factory that starts with the types of another factory.
        /// </summary>
        public EncodeableFactory(EncodeableFactory factory)
        {
            if (factory != null)
            {
                lock (factory.m_lock)
                {
                    m_encodeableTypes = new Dictionary<string, Type>(factory.m_encodeableTypes);
                    m_genericDataTypes = new Dictionary<string, GenericStructureDataType>(factory.m_genericDataTypes);
                }
            }
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The factory that holds the encodeable types of this assembly and the types added by the
        /// application.
        /// </summary>
        public static EncodeableFactory GlobalFactory
        {
            get
            {
                lock (s_globalLock)
                {
                    if (s_globalFactory == null)
                    {
                        // published before it is filled: a type whose constructor asks for the
                        // global factory (on this thread, under the lock) gets this one instead
                        // of starting another scan.
                        EncodeableFactory factory = new EncodeableFactory();
                        s_globalFactory = factory;
                        factory.AddEncodeableTypes(typeof(EncodeableFactory).Assembly);
                    }

                    return s_globalFactory;
                }
            }
        }

        /// <summary>
        /// Registers an encodeable type under its data type id and its binary and XML encoding
        /// ids. Types that are not encodeable or cannot be created are ignored.
        /// </summary>
        public void AddEncodeableType(Type systemType)
        {
            if (systemType == null || systemType.IsAbstract || systemType.IsGenericTypeDefinition || !typeof(IEncodeable).IsAssignableFrom(systemType))
            {
                return;
            }

            if (systemType.GetConstructor(Type.EmptyTypes) == null)
            {
                return;
            }

            IEncodeable encodeable;

            try
            {
                encodeable = Activator.CreateInstance(systemType) as IEncodeable;
            }
            catch (Exception)
            {
                // a type whose constructor needs more context cannot be created from the wire.
                return;
            }

            if (encodeable == null)
            {
                return;
            }

            lock (m_lock)
            {
                AddId(encodeable.TypeId, systemType);
                AddId(encodeable.BinaryEncodingId, systemType);
                AddId(encodeable.XmlEncodingId, systemType);
            }
        }

        /// <summary>
        /// Registers all exported encodeable types of an assembly.
        /// </summary>
        public void AddEncodeableTypes(Assembly assembly)
        {
            if (assembly == null)
            {
                return;
            }

            Type[] types;

            try
            {
                types = assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }

            foreach (Type type in types)
            {
                if (type != null)
                {
                    AddEncodeableType(type);
                }
            }
        }

        /// <summary>
        /// Registers a structure known only by its generic description, so that values with its
        /// encoding ids are decoded as <see cref="GenericEncodeableObject"/>.
        /// </summary>
        public void AddGenericDataTypeMapping(GenericStructureDataType dataType)
        {
            if (dataType == null)
            {
                return;
            }

            lock (m_lock)
            {
                foreach (ExpandedNodeId id in new ExpandedNodeId[] { dataType.DataTypeId, dataType.BinaryEncodingNodeId, dataType.XmlEncodingNodeId })
                {
                    string key = GetKey(id, null);

                    if (key != null)
                    {
                        m_genericDataTypes[key] = dataType;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the system type registered for a data type id or an encoding id (null if none).
        /// </summary>
        public Type GetSystemType(ExpandedNodeId typeId)
        {
            return GetSystemType(typeId, null);
        }

        /// <summary>
        /// Returns the system type registered for an id whose namespace index refers to the table.
        /// </summary>
        public Type GetSystemType(ExpandedNodeId typeId, NamespaceTable namespaceUris)
        {
            string key = GetKey(typeId, namespaceUris);

            if (key == null)
            {
                return null;
            }

            lock (m_lock)
            {
                m_encodeableTypes.TryGetValue(key, out Type systemType);
                return systemType;
            }
        }

        /// <summary>
        /// Returns the generic description registered for an id (null if none).
        /// </summary>
        public GenericStructureDataType GetGenericDataType(ExpandedNodeId typeId, NamespaceTable namespaceUris)
        {
            string key = GetKey(typeId, namespaceUris);

            if (key == null)
            {
                return null;
            }

            lock (m_lock)
            {
                m_genericDataTypes.TryGetValue(key, out GenericStructureDataType dataType);
                return dataType;
            }
        }

        /// <summary>
        /// Returns the XML name of a type: the name and namespace of its data contract or XML
        /// serialization attributes, else the type name.
        /// </summary>
        public static XmlQualifiedName GetXmlName(Type type)
        {
            if (type == null)
            {
                return null;
            }

            foreach (object attribute in type.GetCustomAttributes(false))
            {
                if (attribute is DataContractAttribute contract)
                {
                    return new XmlQualifiedName(String.IsNullOrEmpty(contract.Name) ? type.Name : contract.Name, contract.Namespace ?? String.Empty);
                }

                if (attribute is CollectionDataContractAttribute collection)
                {
                    return new XmlQualifiedName(String.IsNullOrEmpty(collection.Name) ? type.Name : collection.Name, collection.Namespace ?? String.Empty);
                }
            }

            XmlRootAttribute root = type.GetCustomAttribute<XmlRootAttribute>(false);

            if (root != null)
            {
                return new XmlQualifiedName(String.IsNullOrEmpty(root.ElementName) ? type.Name : root.ElementName, root.Namespace ?? String.Empty);
            }

            XmlTypeAttribute xmlType = type.GetCustomAttribute<XmlTypeAttribute>(false);

            if (xmlType != null)
            {
                return new XmlQualifiedName(String.IsNullOrEmpty(xmlType.TypeName) ? type.Name : xmlType.TypeName, xmlType.Namespace ?? String.Empty);
            }

            return new XmlQualifiedName(type.Name, type.Namespace ?? String.Empty);
        }
        #endregion

        #region Private Methods
        private void AddId(ExpandedNodeId id, Type systemType)
        {
            string key = GetKey(id, null);

            if (key != null)
            {
                m_encodeableTypes[key] = systemType;
            }
        }

        /// <summary>
        /// Returns a key that is the same for an id given by namespace URI and by an index that
        /// refers to that URI.
        /// </summary>
        internal static string GetKey(ExpandedNodeId id, NamespaceTable namespaceUris)
        {
            if (NodeId.IsNull(id) || id.Identifier == null)
            {
                return null;
            }

            string prefix;

            if (!String.IsNullOrEmpty(id.NamespaceUri))
            {
                prefix = "nsu=" + id.NamespaceUri;
            }
            else if (id.NamespaceIndex == 0)
            {
                prefix = "nsu=" + Namespaces.OpcUa;
            }
            else if (namespaceUris != null && id.NamespaceIndex < namespaceUris.Count && namespaceUris[id.NamespaceIndex] != null)
            {
                prefix = "nsu=" + namespaceUris[id.NamespaceIndex];
            }
            else
            {
                prefix = "ns=" + id.NamespaceIndex;
            }

            switch (id.IdType)
            {
                case IdType.Numeric: return prefix + ";i=" + ((uint)id.Identifier).ToString(System.Globalization.CultureInfo.InvariantCulture);
                case IdType.String: return prefix + ";s=" + (string)id.Identifier;
                case IdType.Guid: return prefix + ";g=" + id.Identifier.ToString();
                case IdType.Opaque: return prefix + ";b=" + Convert.ToBase64String((byte[])id.Identifier);
            }

            return null;
        }
        #endregion

        #region Private Fields
        private readonly object m_lock = new object();
        private Dictionary<string, Type> m_encodeableTypes = new Dictionary<string, Type>();
        private Dictionary<string, GenericStructureDataType> m_genericDataTypes = new Dictionary<string, GenericStructureDataType>();

        private static readonly object s_globalLock = new object();
        private static EncodeableFactory s_globalFactory;
        #endregion
    }
}
