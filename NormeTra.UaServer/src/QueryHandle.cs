#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region QueryCompletedEventHandler

    /// <summary>
    /// Called when a query has been completed.
    /// </summary>
    public delegate void QueryCompletedEventHandler(
        QueryHandle queryHandle,
        object callbackData,
        QueryDataSetCollection queryDataSets,
        QueryContinuationPoint continuationPoint,
        ParsingResultCollection parsingResults,
        ContentFilterResult filterResult,
        bool doNotBlockThread);
    #endregion

    #region IQueryManager Interface

    /// <summary>
    /// Provides the methods for executing queries.
    /// </summary>
    public interface IQueryManager
    {
        /// <summary>
        /// Begins an asynchronous query operation.
        /// </summary>
        StatusCode BeginQuery(
            RequestContext context,
            QueryContinuationPoint continuationPoint,
            bool releaseContinuationPoint,
            QueryCompletedEventHandler callback,
            object callbackData);
    }
    #endregion
}
