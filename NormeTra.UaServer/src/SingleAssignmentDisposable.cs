/*
 * Holds one disposable that may be assigned only once. A sentinel marks the disposed state, so a
 * value assigned after Dispose is disposed immediately, and calling Dispose again does nothing
 * further.
 */
using System;
using System.Threading;

namespace NormeTra.UaServer
{
    internal class SingleAssignmentDisposable : IDisposable
    {
        private static readonly IDisposable s_alreadyDisposed = new AnonymousDisposable(() => { });

        private IDisposable m_disposable;

        public IDisposable Disposable
        {
            get
            {
                var disposable = m_disposable;

                // After disposal the getter returns null, never the sentinel.
                if (disposable == s_alreadyDisposed)
                {
                    return null;
                }
                return disposable;
            }
            set
            {
                // Stores the value only when the slot is empty; assigning null to an empty slot
                // leaves it empty, so it can still be assigned.
                var old = Interlocked.CompareExchange(ref m_disposable, value, null);

                if (old == null)
                {
                    return;
                }

                if (old != s_alreadyDisposed)
                {
                    throw new InvalidOperationException("Disposable property was already assigned before.");
                }

                value?.Dispose();
            }
        }

        public void Dispose()
        {
            var disposable = Interlocked.Exchange(ref m_disposable, s_alreadyDisposed);

            disposable?.Dispose();
        }
    }
}
