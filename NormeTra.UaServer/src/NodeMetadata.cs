using System.Collections.Generic;

using NormeTra.UaBase;

namespace NormeTra.UaServer
{

    //============================================================================
    /// <summary>
    /// Stores information about a node.
    /// </summary>
    public class NodeMetadata
    {

        #region Public Properties
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public NodeId NodeId { get; set; }

        /// <summary>
        /// Gets or sets the class.
        /// </summary>
        /// <value>The class.</value>
        public NodeClass NodeClass { get; set; }

        /// <summary>
        /// Gets or sets the name of the browse.
        /// </summary>
        /// <value>The name of the browse.</value>
        public QualifiedName BrowseName { get; set; }

        /// <summary>
        /// Gets or sets the display text of the name.
        /// </summary>
        /// <value>The display name.</value>
        public LocalizedText DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the type definition id.
        /// </summary>
        /// <value>The id of the type definition.</value>
        public NodeId TypeDefinitionId { get; set; }

        /// <summary>
        /// Gets or sets the data type id.
        /// </summary>
        /// <value>The id of the data type.</value>
        public NodeId DataTypeId { get; set; }

        /// <summary>
        /// Gets or sets the value rank.
        /// </summary>
        /// <value>The value rank.</value>
        public int ValueRank { get; set; }

        /// <summary>
        /// Gets or sets the array dimensions.
        /// </summary>
        /// <value>The array dimensions.</value>
        public IList<uint> ArrayDimensions { get; set; }
        #endregion
    }
}
