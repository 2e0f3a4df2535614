using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
    //============================================================================
    /// <summary>
    /// Stores information about the node and how it is represented.
    /// </summary>
    public class NodeAttributeConfiguration
    {

        #region Public Properties
        /// <summary>
        /// Gets or sets the node.
        /// </summary>
        /// <value>The node.</value>
        public Node Node { get; set; }

        /// <summary>
        /// Gets or sets the type of the handle.
        /// </summary>
        /// <value>The type of the handle.</value>
        public uint HandleType { get; set; }

        /// <summary>
        /// Gets or sets the handle data.
        /// </summary>
        /// <value>The handle data.</value>
        public object HandleData { get; set; }
        #endregion
    }
}
