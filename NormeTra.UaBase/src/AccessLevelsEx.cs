// Extended access-level flags and the value-handle type that the web service's OPC UA model (OpcUaServerConfigService) sets on its variables.
namespace NormeTra.UaBase
{
    #region AccessLevelsEx Constants
    /// <summary>
    /// The server's own flags for a variable's AccessLevelEx attribute. They stand in the bits the
    /// specification leaves reserved (above Constant), so the standard bits keep their meaning.
    /// </summary>
    public static class AccessLevelsEx
    {
        /// <summary>
        /// The variable's history is served (set together with the HistoryRead access level).
        /// </summary>
        public const uint Historical = 0x10000;

        /// <summary>
        /// The server stamps each value it serves with its own timestamp.
        /// </summary>
        public const uint ServerTimestampRequired = 0x20000;

        /// <summary>
        /// A write must carry a value of the variable's own data type.
        /// </summary>
        public const uint TypedWriteable = 0x40000;
    }
    #endregion

    #region AttributeIds Constants
    /// <summary>
    /// The value-handle types a node manager's SetVariableConfiguration takes.
    /// </summary>
    public static class AttributeIds
    {
        /// <summary>
        /// The value is read and written through the node manager's own I/O with the handle data
        /// given (the mapped-node handle type, sampled for monitoring), not kept in memory.
        /// </summary>
        public const uint InstanceInitializationRecord = 1;
    }
    #endregion
}
