/*
 * Posts callbacks to the synchronization context captured at construction, runs them inline when
 * there is none, and drops them after Dispose.
 */
using System;
using System.Threading;

namespace NormeTra.UaServer
{
    internal class SynchronizationContextPoster : IDisposable
    {
        private SynchronizationContext m_synchronizationContext;

        private readonly SynchronizationContext s_disposed = new SynchronizationContext();

        public SynchronizationContextPoster(SynchronizationContext synchronizationContext)
        {
            m_synchronizationContext = synchronizationContext;
        }

        /// <summary>
        /// Captures the calling thread's current context; on a thread without one, later posts run
        /// synchronously on the posting thread.
        /// </summary>
        public static SynchronizationContextPoster Create()
        {
            return new SynchronizationContextPoster(SynchronizationContext.Current);
        }

        public void Post(SendOrPostCallback d, object state)
        {
            var synchronizationContext = m_synchronizationContext;

            // Null means no context was captured, so the callback runs inline on the caller's
            // thread.
            if (synchronizationContext == null)
            {
                d(state);
                return;
            }

            if (synchronizationContext != s_disposed)
            {
                m_synchronizationContext.Post(d, state);
            }
        }

        public void Post(Action action)
        {
            if (m_synchronizationContext == s_disposed)
            {
                return;
            }

            if (m_synchronizationContext != null)
            {
                // ReSharper disable once AccessToModifiedClosure
                m_synchronizationContext.Post(a => ((Action)a)(), action);
            }
            else
            {
                action();
            }
        }

        /// <summary>
        /// Swapping in the sentinel makes later posts silently ignored; callbacks that were already
        /// posted are not withdrawn.
        /// </summary>
        public void Dispose()
        {
            Interlocked.Exchange(ref m_synchronizationContext, s_disposed);
        }
    }
}
