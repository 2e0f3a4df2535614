namespace NormeTra.UaServer
{
    #region ServiceType Enumeration
    /// <summary>
    /// The OPC UA service a request belongs to.
    /// </summary>
    public enum ServiceType
    {
        /// <summary>An internal request or a request type the server does not know.</summary>
        Unknown = 0,
        FindServers,
        GetEndpoints,
        CreateSession,
        ActivateSession,
        CloseSession,
        Cancel,
        AddNodes,
        AddReferences,
        DeleteNodes,
        DeleteReferences,
        Browse,
        BrowseNext,
        TranslateBrowsePathsToNodeIds,
        RegisterNodes,
        UnregisterNodes,
        QueryFirst,
        QueryNext,
        Read,
        HistoryRead,
        Write,
        HistoryUpdate,
        Call,
        CreateMonitoredItems,
        ModifyMonitoredItems,
        SetMonitoringMode,
        SetTriggering,
        DeleteMonitoredItems,
        CreateSubscription,
        ModifySubscription,
        SetPublishingMode,
        Publish,
        Republish,
        TransferSubscriptions,
        DeleteSubscriptions
    }
    #endregion
}
