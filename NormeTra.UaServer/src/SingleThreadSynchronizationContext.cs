/*
 * A synchronization context that runs each posted or sent callback in order on one dedicated
 * thread, fed from a blocking queue. Copies share the queue, the thread and the cancellation
 * source, so every copy feeds the same loop. Send returns only after the loop has run its item, so
 * Start must have been called. Stop cancels the loop, and items still in the queue are not run.
 * RunAsync runs an async function on the loop thread and returns a task that mirrors its outcome.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace NormeTra.UaServer
{
    public class SingleThreadSynchronizationContext : SynchronizationContext
    {
        private readonly BlockingCollection<WorkItem> m_queue;

        private CancellationTokenSource m_cancellationTokenSource;

        private Thread m_thread;

        public SingleThreadSynchronizationContext()
        {
            m_queue = new BlockingCollection<WorkItem>();
            m_thread = new Thread(Loop);
            m_cancellationTokenSource = new CancellationTokenSource();
        }

        private SingleThreadSynchronizationContext(BlockingCollection<WorkItem> queue, Thread thread, CancellationTokenSource cancellationToken)
        {
            m_queue = queue;
            m_thread = thread;
            m_cancellationTokenSource = cancellationToken;
        }

        #region SynchronizationContext
        public override SynchronizationContext CreateCopy()
        {
            return new SingleThreadSynchronizationContext(m_queue, m_thread, m_cancellationTokenSource);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            var item = new WorkItem { m_action = d, m_state = state };
            m_queue.Add(item);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            var ev = new ManualResetEventSlim();
            Exception error = null;
            // The wrapper records any exception and signals the caller in finally, so a failing
            // callback still releases the waiting caller.
            var item = new WorkItem { m_action = _ => { try { d(state); } catch (Exception ex) { error = ex; } finally { ev.Set(); } }, m_state = null };
            m_queue.Add(item);
            ev.Wait();
            if (error != null)
            {
                // Rethrows on the caller's thread while keeping the original stack trace.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        #endregion

        public void Start()
        {
            m_thread.Start();
        }

        public void Stop()
        {
            m_cancellationTokenSource.Cancel();
        }

        private void Loop()
        {
            var oldContext = Current;
            var cancellationToken = m_cancellationTokenSource.Token;
            try
            {
                // With this context installed on the loop thread, awaits inside callbacks resume
                // on that same thread.
                SetSynchronizationContext(this);
                // Cancellation interrupts only the wait for the next item, not a callback that is
                // already running. The filter below swallows only this token's cancellation, so
                // any other exception, including one thrown by a posted callback, leaves the loop.
                foreach (var workItem in m_queue.GetConsumingEnumerable(cancellationToken))
                {
                    var action = workItem.m_action;
                    var state = workItem.m_state;
                    action(state);
                }
            }
            catch (OperationCanceledException ex) when (ex.CancellationToken == cancellationToken)
            {
            }
            finally
            {
                SetSynchronizationContext(oldContext);
            }
        }

        public Task RunAsync(Func<Task> func)
        {
            var tcs = new TaskCompletionSource<bool>();

            // func is called on the loop thread, so its continuations also come back to that
            // thread through this context.
            Post(
                _ =>
                {
                    Task task;
                    try
                    {
                        task = func();
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                        return;
                    }

                    task.ContinueWith(
                        t => {
                            // A fault is checked before cancellation; the returned task then
                            // faults with the task's AggregateException.
                            if (task.Exception != null)
                            {
                                tcs.SetException(task.Exception);
                                return;
                            }

                            if (task.IsCanceled)
                            {
                                tcs.SetCanceled();
                                return;
                            }

                            tcs.SetResult(true);
                        });
                }, null);

            return tcs.Task;
        }

        private struct WorkItem
        {
            internal SendOrPostCallback m_action;
            internal object m_state;
        }
    }
}
