using System;
using System.Threading;

namespace NormeTra.UaBase
{
    #region AsyncResultBase Class

    /// <summary>
    /// A base class for async results.
    /// </summary>
    public class AsyncResultBase : IAsyncResult, IDisposable
    {
        #region IDisposable Members

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Prevents a finalizer in a derived class from running after explicit disposal.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// An overrideable version of the Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // stop the timeout timer.
                var timer = m_timer;
                // The field is cleared before the timer is disposed, so later null checks of
                // m_timer skip it.
                m_timer = null;

                if (timer != null)
                {
                    timer.Dispose();
                }

                if (m_waitHandle != null)
                {
                    // A thread blocked on this handle gets ObjectDisposedException, which
                    // WaitForComplete turns into false.
                    m_waitHandle.Close();
                    m_waitHandle = null;
                }

                m_callback = null;
                m_innerResult = null;
                m_asyncState = null;
            }
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Gets the lock object for the instance.
        /// </summary>
        public object Lock => m_lock;
        private AsyncCallback m_callback;
        private object m_asyncState;
        private ManualResetEvent m_waitHandle;
        private bool m_isCompleted;
        private IAsyncResult m_innerResult;
        private readonly DateTime m_deadline;
        private readonly int m_timeout;
        private Timer m_timer;
        private StatusCode m_error;
        private Exception m_exception;
        private readonly object m_lock = new object();
        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public AsyncResultBase(AsyncCallback callback, object callbackData, int timeout)
        {
            m_callback = callback;
            m_asyncState = callbackData;
            // MinValue means no deadline. A timeout of zero or less waits without limit.
            m_deadline = DateTime.MinValue;

            if (timeout > 0)
            {
                m_deadline = DateTime.UtcNow.AddMilliseconds(timeout);
                m_timeout = timeout;

                // The timer is created only when there is a callback, and it fires once because
                // the period is infinite. Without a callback the timeout applies only through the
                // deadline in WaitForComplete. For example, 5000 sets the deadline 5 seconds
                // ahead.
                if (m_callback != null)
                {
                    m_timer = new Timer(OnTimeout, null, timeout, Timeout.Infinite);
                }
            }
        }

        /// <summary>
        /// Gets the delegate to call when the operation is complete.
        /// </summary>
        public AsyncCallback Callback => m_callback;

        /// <summary>
        /// Gets or sets the inner async result.
        /// </summary>
        public IAsyncResult InnerResult
        {
            get => m_innerResult;
            set => m_innerResult = value;
        }

        /// <summary>
        /// Gets the error status associated with the result.
        /// </summary>
        public StatusCode Error => m_error;

        /// <summary>
        /// Gets the exception associated with the result.
        /// </summary>
        public Exception Exception => m_exception;

        /// <summary>
        /// Checks that the argument is the AsyncResult object returned by a Begin method.
        /// </summary>
        public static void WaitForComplete(IAsyncResult ar)
        {
            var result = ar as AsyncResultBase;

            // A null argument also fails this test and gets ArgumentException.
            if (ar is not AsyncResultBase)
            {
                throw new ArgumentException("IAsyncResult passed to the call is not the one returned from the Begin method.");
            }

            if (!result.WaitForComplete())
            {
                // False means the deadline passed or the handle was disposed during the wait.
                throw new TimeoutException();
            }
        }

        /// <summary>
        /// Waits for the operation to finish.
        /// </summary>
        public bool WaitForComplete()
        {
            WaitHandle wait = null;

            try
            {
                // -1 makes WaitOne wait indefinitely when no deadline was set.
                var timeout = -1;

                // grab the handles while in a lock.
                lock (m_lock)
                {
                    // rethrow the exception.
                    ThrowOnError();

                    // check if the deadline has passed.
                    if (m_deadline != DateTime.MinValue)
                    {
                        // This is the time left before the deadline. The fraction is truncated, so
                        // 0.6 ms left becomes 0 and returns false. A recorded error throws before
                        // this check, and a passed deadline wins over completion.
                        timeout = (int)(m_deadline - DateTime.UtcNow).TotalMilliseconds;

                        if (timeout <= 0)
                        {
                            return false;
                        }
                    }

                    if (m_isCompleted)
                    {
                        return true;
                    }

                    if (m_waitHandle == null)
                    {
                        // The handle is created under the lock, so OperationCompleted either sees
                        // it and sets it or has already marked completion.
                        m_waitHandle = new ManualResetEvent(false);
                    }

                    // The handle is copied out so the wait happens outside the lock.
                    // OperationCompleted needs the lock to signal it.
                    wait = m_waitHandle;
                }

                // wait for operation to complete.
                if (wait != null)
                {
                    try
                    {
                        if (!wait.WaitOne(timeout))
                        {
                            return false;
                        }

                        // the wait handle might not have been the one being set so
                        // need to check for IsCompleted.
                        lock (m_lock)
                        {
                            // Rethrows an error recorded by Fault or OnTimeout before the handle
                            // was set. A timeout surfaces as TimeoutException.
                            ThrowOnError();
                        }

                        return true;
                    }
                    catch (ObjectDisposedException)
                    {
                        // Dispose, or another waiter's finally block, closed the handle during the
                        // wait.
                        return false;
                    }
                }
            }
            finally
            {
                // free any unnecessary waits.
                lock (m_lock)
                {
                    // stop the timeout timer.
                    if (m_timer != null)
                    {
                        // This runs on every exit, including throws. After any wait ends, the
                        // timer can no longer report a timeout.
                        try
                        {
                            m_timer.Dispose();
                            m_timer = null;
                        }
                        catch (Exception)
                        {
                            // do nothing.
                        }
                    }

                    if (m_waitHandle != null && m_isCompleted)
                    {
                        // The handle has already been set by OperationCompleted, so threads
                        // blocked on it have been woken.
                        m_waitHandle.Dispose();
                        m_waitHandle = null;
                    }
                }
            }

            return true;
        }

        private void ThrowOnError()
        {
            // Good means no error. BadTimeout maps to TimeoutException. A stored exception is
            // wrapped together with the code bits. Otherwise the status alone is thrown.
            if (m_error != StatusCodes.Good)
            {
                if (m_error == StatusCodes.BadTimeout)
                {
                    throw new TimeoutException();
                }
                else if (m_exception != null)
                {
                    throw new StatusException(m_exception, m_error.CodeBits);
                }
                else
                {
                    throw new StatusException(m_error);
                }
            }
        }

        /// <summary>
        /// Signals the the operation has completed and that the callback should be called if it has been specified.
        /// </summary>
        public void OperationCompleted()
        {
            lock (m_lock)
            {
                // Only the first call marks completion and invokes the callback. Later calls from
                // Fault or OnTimeout return here.
                if (m_isCompleted)
                {
                    return;
                }

                m_isCompleted = true;

                if (m_timer != null)
                {
                    m_timer.Dispose();
                    m_timer = null;
                }

                if (m_waitHandle != null)
                {
                    try
                    {
                        // A handle already closed by Dispose is ignored.
                        m_waitHandle.Set();
                    }
                    catch (ObjectDisposedException)
                    {

                    }
                }
            }

            // The callback runs outside the lock, on the completing thread, which is the timer
            // thread for timeouts.
            m_callback?.Invoke(this);
        }

        /// <summary>
        /// Signals that the operation has completed and that any error occurred.
        /// </summary>
        public void Fault(StatusCode statusCode)
        {
            // The error is set before completion so that woken waiters see it in ThrowOnError.
            m_error = statusCode;
            m_exception = null;
            OperationCompleted();
        }

        /// <summary>
        /// Signals that the operation has failed with the specified exception.
        /// </summary>
        public void Fault(Exception e)
        {
            // Any exception is reported as BadUnexpectedError. ThrowOnError wraps it in
            // StatusException with these code bits.
            m_error = StatusCodes.BadUnexpectedError;
            m_exception = e;
            OperationCompleted();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Handles a timeout event.
        /// </summary>
        private void OnTimeout(object state)
        {
            try
            {
                // BadTimeout makes ThrowOnError throw TimeoutException rather than
                // StatusException.
                m_error = StatusCodes.BadTimeout;
                m_exception = null;

                OperationCompleted();

                lock (m_lock)
                {
                    if (m_timer != null)
                    {
                        m_timer.Dispose();
                        m_timer = null;
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions are logged here because an unhandled exception on a timer thread
                // would end the process.
                TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error handling timeout for AsyncResult operation.");
            }
        }
        #endregion

        #region IAsyncResult Members

        /// <summary>
        /// Gets the object passed to the begin operation.
        /// </summary>
        public object AsyncState
        {
            get => m_asyncState;
            set => m_asyncState = value;
        }

        /// <summary>
        /// Gets a handle that can be used to wait for the operation to complete.
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                lock (m_lock)
                {
                    if (m_waitHandle == null)
                    {
                        m_waitHandle = new ManualResetEvent(false);
                    }

                    return m_waitHandle;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the begin operation completed synchronously.
        /// </summary>
        public bool CompletedSynchronously => false;

        /// <summary>
        /// Gets a value indicating whether the begin operation has completed.
        /// </summary>
        public bool IsCompleted => m_isCompleted;
        #endregion
    }
}
#endregion
