namespace NormeTra.UaServer
{
    #region HandleType Class
    /// <summary>
    /// The handle types (HandleBase.Type) as the monitoring code names them; the values are those of <see cref="NodeHandleType"/>.
    /// </summary>
    public static class HandleType
    {
        /// <summary>
        /// A handle without a special type (browse, method and notifier handles; in-memory nodes).
        /// </summary>
        public const uint None = NodeHandleType.Internal;

        /// <summary>
        /// A node kept in memory.
        /// </summary>
        public const uint MemoryNode = NodeHandleType.Internal;

        /// <summary>
        /// An in-memory attribute whose changes are pushed.
        /// </summary>
        public const uint MemoryAttribute = NodeHandleType.InternalPush;

        /// <summary>
        /// A node whose value is sampled (a node linked to a model).
        /// </summary>
        public const uint SampledNode = NodeHandleType.InternalPolled;

        /// <summary>
        /// An attribute whose value is sampled from an external source.
        /// </summary>
        public const uint SampledAttribute = NodeHandleType.ExternalPolled;
    }
    #endregion

    #region NodeHandle Class
    /// <summary>
    /// Holds the handle types as the read/write code names them.
    /// </summary>
    public static class NodeHandle
    {
        /// <summary>
        /// The handle types of a node attribute handle; the values are those of <see cref="NodeHandleType"/>.
        /// </summary>
        public static class HandleType
        {
            /// <summary>
            /// A node kept in memory.
            /// </summary>
            public const uint InMemoryNode = NodeHandleType.Internal;

            /// <summary>
            /// A node whose value is polled.
            /// </summary>
            public const uint InternalPollNode = NodeHandleType.InternalPolled;

            /// <summary>
            /// An in-memory node whose changes are pushed.
            /// </summary>
            public const uint InternalPushNode = NodeHandleType.InternalPush;

            /// <summary>
            /// A node read and written through a model mapper (the node manager's I/O for linked models).
            /// </summary>
            public const uint ExternalIOManager = NodeHandleType.InternalPolled;
        }
    }
    #endregion
}
