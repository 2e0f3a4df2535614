using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores information about a Query operation that must be continued.
    /// </summary>
    /// <remarks>
    /// Every QueryManager is free to subclass this object to store any additional data as needed.
    /// </remarks>
    public class QueryContinuationPoint : IDisposable
    {
        #region Constructors

        /// <summary>
        /// Creates an empty instance.
        /// </summary>
        public QueryContinuationPoint()
        {
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // Same disposal pattern as ContinuationPoint: UserData is released and the finalizer
            // is suppressed.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> the managed resources are released.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // UserData is disposed only when it implements IDisposable, and only on the
                // managed path.
                if (UserData is IDisposable disposable)
                {
                    disposable.Dispose();
                    // Cleared so a repeated Dispose does not dispose the same UserData again.
                    UserData = null;
                }
            }
        }

        #endregion

        #region Public Methods and Properties

        /// <summary>
        /// A unique identifier for the continuation point.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The query manager that owns the continuation point.
        /// </summary>
        public IQueryManager QueryManager => QueryHandle?.QueryManager;

        /// <summary>
        /// The handle of the query being continued.
        /// </summary>
        public QueryHandle QueryHandle { get; set; }

        /// <summary>
        /// The view being queried.
        /// </summary>
        public ViewHandle ViewToQuery { get; set; }

        /// <summary>
        /// The node types being queried.
        /// </summary>
        public List<NodeTypeDescription> NodeTypes { get; set; }

        /// <summary>
        /// Criteria used to select the matching nodes that should be returned.
        /// </summary>
        public ContentFilter Filter { get; set; }

        /// <summary>
        /// The maximum number of data sets to return.
        /// </summary>
        public uint MaxDataSetsToReturn { get; set; }

        /// <summary>
        /// The maximum number of refrences to return per node in the set.
        /// </summary>
        public uint MaxReferencesToReturn { get; set; }

        /// <summary>
        /// An index indicating which step of the process was completed.
        /// </summary>
        public int Stage { get; set; }

        /// <summary>
        /// Data stored on behalf of the calling node manager.
        /// </summary>
        public object UserData { get; set; }

        /// <summary>
        /// Data Sets that have been fetch from source, but have not been returned to client.
        /// </summary>
        public List<QueryDataSet> UnprocessedDataSets { get; set; }
        #endregion
    }
}
