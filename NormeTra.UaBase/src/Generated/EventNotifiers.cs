namespace NormeTra.UaBase
{
    #region EventNotifiers Constants
    /// <summary>
    /// The bits of the EventNotifier attribute of objects and views (the EventNotifierType of the specification).
    /// </summary>
    public static class EventNotifiers
    {
        /// <summary>
        /// The node produces no events and has no event history.
        /// </summary>
        public const byte None = 0x0;

        /// <summary>
        /// Clients can subscribe to the events of the node.
        /// </summary>
        public const byte SubscribeToEvents = 0x1;

        /// <summary>
        /// The history of the events of the node can be read.
        /// </summary>
        public const byte HistoryRead = 0x4;

        /// <summary>
        /// The history of the events of the node can be updated.
        /// </summary>
        public const byte HistoryWrite = 0x8;
    }
    #endregion
}
