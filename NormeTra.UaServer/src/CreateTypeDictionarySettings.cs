using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The writable predefined properties of a dictionary.
    /// </summary>
    public class CreateTypeDictionarySettings
    {
        /// <summary>
        /// Gets or sets the namespace uri for schema.
        /// </summary>
        public string NamespaceUriForSchema;

        /// <summary>
        /// Gets or sets the namespace uri for nodes.
        /// </summary>
        public string NamespaceUriForNodes;

        /// <summary>
        /// Gets or sets the browse name.
        /// </summary>
        public QualifiedName BrowseName;

        /// <summary>
        /// Gets or sets the id of the XML dictionary.
        /// </summary>
        public NodeId XmlDictionaryNodeId;

        /// <summary>
        /// Gets or sets the id of the binary dictionary.
        /// </summary>
        public NodeId BinaryDictionaryNodeId;
    }
}
