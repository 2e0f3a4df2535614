namespace NormeTra.UaServer
{
    #region BrowseCompletedEventHandler Delegate
    /// <summary>
    /// The callback called when a browse operation completes.
    /// </summary>
    /// <param name="operationHandle">The operation handle.</param>
    /// <param name="callbackData">The data passed when the transaction was started.</param>
    /// <param name="browseResult">The browse result.</param>
    /// <param name="continuationPoint">The continuation point, if more results are available.</param>
    /// <param name="doNotBlockThread">if set to true the calling thread must not be blocked.</param>
    public delegate void BrowseCompletedEventHandler(
        BrowseOperationHandle operationHandle,
        object callbackData,
        NormeTra.UaBase.BrowseResult browseResult,
        ContinuationPoint continuationPoint,
        bool doNotBlockThread);
    #endregion

}
