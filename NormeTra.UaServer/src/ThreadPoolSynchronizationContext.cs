using System;
using System.Threading;
using System.Threading.Tasks;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Allows the thread pool to be used as a synchronization context.
    /// </summary>
    public class ThreadPoolSynchronizationContext : SynchronizationContext
    {
        #region WorkItem Struct
        /// <summary>
        /// Pairs a callback with its state so both can travel through the job queue as one item.
        /// </summary>
        private struct WorkItem
        {
            internal SendOrPostCallback m_action;
            internal object m_state;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the object.
        /// </summary>
        /// <param name="pool">The pool.</param>
        public ThreadPoolSynchronizationContext(ApplicationThreadPool pool)
        {
            m_queue = new JobQueue<WorkItem>(pool);
            // Caches the delegate once so each enqueue does not allocate a new delegate for the
            // same method.
            m_executeWorkItem = ExecuteWorkItem;
        }

        /// <summary>
        /// Initializes the object with another instance.
        /// </summary>
        /// <param name="queue">The queue.</param>
        private ThreadPoolSynchronizationContext(JobQueue<WorkItem> queue)
        {
            m_queue = queue;
            m_executeWorkItem = ExecuteWorkItem;
        }
        #endregion

        #region Overridden Members
        /// <summary>
        /// Creates a copy.
        /// </summary>
        /// <returns>A new instance sharing the internal queue.</returns>
        public override SynchronizationContext CreateCopy()
        {
            // The copy shares the same queue, so work posted through either instance goes to the
            // same pool.
            return new ThreadPoolSynchronizationContext(m_queue);
        }

        /// <summary>
        /// Dispatches an asynchronous message to a synchronization context.
        /// </summary>
        /// <param name="d">The SendOrPostCallback delegate to call.</param>
        /// <param name="state">The object passed to the delegate.</param>
        public override void Post(SendOrPostCallback d, object state)
        {
            var item = new WorkItem { m_action = d, m_state = state };
            StatusCode status = m_queue.TryEnqueue(item, m_executeWorkItem);

            // A rejected enqueue surfaces as an exception, because Post has no return value to
            // report it.
            if (status.IsBad())
            {
                throw new StatusException(status);
            }
        }

        /// <summary>
        /// Dispatches a synchronous message to a synchronization context.
        /// </summary>
        /// <param name="d">The System.Threading.SendOrPostCallback delegate to call.</param>
        /// <param name="state">The object passed to the delegate.</param>
        public override void Send(SendOrPostCallback d, object state)
        {
            ManualResetEventSlim ev = new ManualResetEventSlim();
            // The state is captured in the closure, so the queued item carries null state and the
            // wrapper ignores its argument.
            var item = new WorkItem { m_action = (object _1) => { try { d(state); } finally { ev.Set(); } }, m_state = null };
            StatusCode status = m_queue.TryEnqueue(item, m_executeWorkItem);

            if (status.IsBad())
            {
                throw new StatusException(status);
            }

            // Blocks the caller until the callback has finished, including when it throws, because
            // the event is set in a finally block; the callback's exception is not passed back to
            // the caller.
            ev.Wait();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Posts a task to execute on the thread pool.
        /// </summary>
        /// <param name="func">The function to execute.</param>
        /// <returns>The task.</returns>
        public Task RunAsync(Func<Task> func)
        {
            // The returned task completes only when the task produced by func completes, not when
            // the posted callback returns.
            var tcs = new TaskCompletionSource<bool>();
            // ReSharper disable once SuspiciousTypeConversion.Global
            Post(_ =>
            {
                Task t2;
                try
                {
                    // A synchronous throw from func faults the returned task instead of escaping
                    // into the pool callback.
                    t2 = func();
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                    return;
                }

                // ReSharper disable once SuspiciousTypeConversion.Global
                t2.ContinueWith(_2 =>
                {
                    // Faults carry the whole AggregateException; a canceled inner task has no
                    // exception and so completes successfully.
                    if (t2.Exception != null)
                    {
                        tcs.SetException(t2.Exception);
                    }
                    else
                    {
                        tcs.SetResult(true);
                    }
                });
            }, null);

            return tcs.Task;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Executes the work item.
        /// </summary>
        /// <param name="item">The item.</param>
        private void ExecuteWorkItem(WorkItem item)
        {
            SendOrPostCallback callback = item.m_action;
            object state = item.m_state;

            SynchronizationContext prior = Current;
            // Makes this context current for the callback's duration so awaits inside it post
            // their continuations back to the pool; the prior context is restored in the finally
            // block even if the callback throws.
            SetSynchronizationContext(this);

            try
            {
                callback(state);
            }
            finally
            {
                SetSynchronizationContext(prior);
            }
        }
        #endregion

        #region Private Fields
        private readonly JobQueue<WorkItem> m_queue;
        private readonly Action<WorkItem> m_executeWorkItem;
        #endregion
    }
}
