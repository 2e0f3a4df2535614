using System;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Stores the metadata associated with a method.
    /// </summary>
    public class MethodDescription
    {
        #region Public Members

        /// <summary>
        /// The id for the method node.
        /// </summary>
        public NodeId MethodId
        {
            // Node id of the method node, used to call it.
            get; set;
        }

        /// <summary>
        /// The browse name for the method node.
        /// </summary>
        public QualifiedName BrowseName
        {
            // Browse name of the method node, qualified by its namespace.
            get; set;
        }

        /// <summary>
        /// The display name for the method node.
        /// </summary>
        public LocalizedText DisplayName
        {
            // Localized name of the method, for display.
            get; set;
        }

        /// <summary>
        /// The description for the method node.
        /// </summary>
        public LocalizedText Description
        {
            // Localized description of the method.
            get; set;
        }

        /// <summary>
        /// The input arguments.
        /// </summary>
        public Argument[] InputArguments
        {
            // Metadata for each input argument the method takes.
            get; set;
        }

        /// <summary>
        /// The output arguments.
        /// </summary>
        public Argument[] OutputArguments
        {
            // Metadata for each output argument the method returns.
            get; set;
        }

        /// <summary>
        /// User-defined data attached to the object.
        /// </summary>
        public Object UserData
        {
            // Held for the caller; nothing in this class reads it.
            get; set;
        }
        #endregion
    }
}
