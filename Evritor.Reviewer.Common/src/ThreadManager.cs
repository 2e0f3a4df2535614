/*
 * Runs work off the calling thread and lets the caller wait for it. AsyncUtil blocks on an async
 * delegate by starting it on the default thread-pool scheduler. ThreadManager queues a delegate on
 * the thread pool and returns a ThreadWaiter whose ManualResetEvent is signalled when the delegate
 * finishes, whether it succeeds or fails.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evritor.Reviewer.Common
{
    public static class AsyncUtil
    {
        private static readonly TaskFactory _taskFactory = new
            TaskFactory(CancellationToken.None,
                TaskCreationOptions.None,
                TaskContinuationOptions.None,
                TaskScheduler.Default);
        
        /// <summary>
        /// StartNew on a Func&lt;Task&gt; yields a Task&lt;Task&gt;. Unwrap follows the inner task,
        /// and GetAwaiter().GetResult() rethrows its exception directly rather than wrapped in an
        /// AggregateException. Starting on the default scheduler keeps the delegate off the
        /// caller's synchronization context, which avoids the deadlock that blocking on such a
        /// context can cause.
        /// </summary>
        public static void RunSync(Func<Task> task)
            => _taskFactory
                .StartNew(task)
                .Unwrap()
                .GetAwaiter()
                .GetResult();

        public static TResult RunSync<TResult>(Func<Task<TResult>> task)
            => _taskFactory
                .StartNew(task)
                .Unwrap()
                .GetAwaiter()
                .GetResult();
    }
        
    public class DaylightSavingsTimes
    {
        public DateTimeOffset DstStart { get; set; }
        public DateTimeOffset DstEnd { get; set; }
    }

    public class ThreadManager
    {
        public static ThreadWaiter RunThread(Action action)
        {
            ThreadWaiter waiter = new ThreadWaiter();
            // Returns at once. An exception is stored on the waiter instead of escaping the pool
            // thread, and IsComplete stays false when the action throws.
            ThreadPool.QueueUserWorkItem(delegate (object x)
            {
                try
                {
                    action.Invoke();
                    waiter.IsComplete = true;
                }
                catch (Exception e)
                {
                    waiter.Exception = e;
                }
                finally
                {
                    // The event is set in finally, so Wait returns after both success and failure;
                    // callers must check Exception themselves.
                    waiter._handles[0].Set();
                }
            });
            return waiter;
        }
        public static ThreadWaiter<TResult> RunThread<TResult>(Func<TResult> action)
        {
            ThreadWaiter<TResult> waiter = new ThreadWaiter<TResult>();
            ThreadPool.QueueUserWorkItem(delegate (object x)
            {
                try
                {
                    waiter.Result = action.Invoke();
                    waiter.IsComplete = true;
                }
                catch (Exception e)
                {
                    waiter.Exception = e;
                }
                finally
                {
                    waiter._handles[0].Set();
                }
            });
            return waiter;
        }
    }
    public class ThreadWaiter
    {
        public bool IsComplete { get; internal set; }
        public Exception? Exception { get; internal set; }

        internal ManualResetEvent[] _handles = new ManualResetEvent[1];
        public ThreadWaiter()
        {
            this._handles[0] = new ManualResetEvent(false);
        }
        public void Wait()
        {
            WaitHandle[] handles = this._handles;
            
            WaitHandle.WaitAll(handles);
        }
    }
    public class ThreadWaiter<TResult> : ThreadWaiter
    {
        public TResult? Result { get; internal set; }

        /// <summary>
        /// This method hides the base Wait with new, so only a reference typed as
        /// ThreadWaiter&lt;TResult&gt; returns the result. If the action threw, Result is still its
        /// default.
        /// </summary>
        public new TResult Wait()
        {
            WaitHandle[] handles = this._handles;
            WaitHandle.WaitAll(handles);
            
            return this.Result;
        }
    }
}
