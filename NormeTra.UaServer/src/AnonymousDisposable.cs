/*
 * Wraps a callback as an IDisposable; the atomic swap in Dispose makes it run at most once, even
 * when Dispose is called repeatedly or from several threads.
 */
using System;
using System.Threading;

namespace NormeTra.UaServer
{
    internal class AnonymousDisposable : IDisposable
    {
        private Action m_action;

        public AnonymousDisposable(Action action)
        {
            m_action = action;
        }

        public void Dispose()
        {
            var action = Interlocked.Exchange(ref m_action, null);

            action?.Invoke();
        }
    }
}
