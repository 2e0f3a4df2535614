using System;
using System.Threading;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Called for a queued request: with Good when a thread picks it up, with an error when the
    /// pool refuses it.
    /// </summary>
    public delegate void ThreadPoolEventHandler(object state, StatusCode error);

    /// <summary>
    /// Runs the requests of an application on the .NET thread pool, with a limit on the requests
    /// that wait or run at the same time.
    /// </summary>
    public class ApplicationThreadPool : IDisposable
    {
        #region Constructors
        /// <summary>
        /// Creates the pool.
        /// </summary>
        /// <param name="minThreadCount">The threads kept ready for requests.</param>
        /// <param name="maxRequestCount">The largest number of requests queued or running.</param>
        public ApplicationThreadPool(int minThreadCount, int maxRequestCount)
        {
            MinThreadCount = Math.Max(minThreadCount, 1);
            MaxRequestCount = Math.Max(maxRequestCount, 1);

            // The .NET pool grows slowly past its minimum, so the minimum is raised to the
            // threads the application asks for (never lowered).
            ThreadPool.GetMinThreads(out int workerThreads, out int completionPortThreads);

            if (workerThreads < MinThreadCount)
            {
                ThreadPool.SetMinThreads(MinThreadCount, completionPortThreads);
            }
        }
        #endregion

        #region Public Members
        /// <summary>The name of the pool (used in the trace).</summary>
        public string PoolName { get; set; }

        /// <summary>The threads kept ready for requests.</summary>
        public int MinThreadCount { get; }

        /// <summary>The largest number of requests queued or running.</summary>
        public int MaxRequestCount { get; }

        /// <summary>The requests queued or running.</summary>
        public int RequestCount => Volatile.Read(ref m_requestCount);

        /// <summary>
        /// Queues a request. When the pool is full or disposed the callback is called at once with
        /// the error.
        /// </summary>
        public void Queue(object state, ThreadPoolEventHandler callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            if (m_disposed)
            {
                callback(state, StatusCodes.BadServerHalted);
                return;
            }

            if (Interlocked.Increment(ref m_requestCount) > MaxRequestCount)
            {
                Interlocked.Decrement(ref m_requestCount);

                if (TraceBase<TraceStackModuleInfo>.IncludeWarning)
                {
                    TraceBase<TraceStackModuleInfo>.Warning("Thread pool {0} is full ({1} requests).", PoolName, MaxRequestCount);
                }

                callback(state, StatusCodes.BadTooManyOperations);
                return;
            }

            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    callback(state, m_disposed ? (StatusCode)StatusCodes.BadServerHalted : StatusCodes.Good);
                }
                catch (Exception e)
                {
                    TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error in thread pool {0}.", PoolName);
                }
                finally
                {
                    Interlocked.Decrement(ref m_requestCount);
                }
            });
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Stops the pool: requests still waiting get BadServerHalted.
        /// </summary>
        public void Dispose()
        {
            m_disposed = true;
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Private Fields
        private int m_requestCount;
        private volatile bool m_disposed;
        #endregion
    }
}
