using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A queue of jobs run one after the other, in the order they were queued, on the application's thread pool.
    /// </summary>
    /// <typeparam name="T">The type of the queued items.</typeparam>
    public class JobQueue<T>
    {
        #region Constructors
        /// <summary>
        /// Initializes the queue on a thread pool.
        /// </summary>
        public JobQueue(ApplicationThreadPool threadPool)
        {
            if (threadPool == null) throw new ArgumentNullException(nameof(threadPool));

            m_threadPool = threadPool;
            m_jobs = new Queue<KeyValuePair<T, Action<T>>>();
            MaxCount = Int32.MaxValue;
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The number of jobs that may wait in the queue.
        /// </summary>
        public int MaxCount { get; set; }

        /// <summary>
        /// The number of jobs waiting.
        /// </summary>
        public int Count
        {
            get
            {
                lock (m_jobs)
                {
                    return m_jobs.Count;
                }
            }
        }

        /// <summary>
        /// Queues a job; BadTooManyOperations when MaxCount jobs are already waiting.
        /// </summary>
        public StatusCode TryEnqueue(T item, Action<T> callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));

            lock (m_jobs)
            {
                if (m_jobs.Count >= MaxCount)
                {
                    return StatusCodes.BadTooManyOperations;
                }

                m_jobs.Enqueue(new KeyValuePair<T, Action<T>>(item, callback));

                if (m_running)
                {
                    return StatusCodes.Good;
                }

                m_running = true;
            }

            try
            {
                m_threadPool.Queue(null, OnRunJobs);
            }
            catch (Exception)
            {
                lock (m_jobs)
                {
                    m_running = false;
                }

                throw;
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Drops the jobs that have not started.
        /// </summary>
        public void Clear()
        {
            lock (m_jobs)
            {
                m_jobs.Clear();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs the queued jobs until the queue is empty.
        /// </summary>
        private void OnRunJobs(object state, StatusCode error)
        {
            while (true)
            {
                KeyValuePair<T, Action<T>> job;

                lock (m_jobs)
                {
                    if (StatusCode.IsBad(error) || m_jobs.Count == 0)
                    {
                        // the pool refused the work: the jobs wait for the next TryEnqueue.
                        m_running = false;
                        return;
                    }

                    job = m_jobs.Dequeue();
                }

                try
                {
                    job.Value(job.Key);
                }
                catch (Exception e)
                {
                    TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error running a queued job.");
                }
            }
        }
        #endregion

        #region Private Fields
        private readonly ApplicationThreadPool m_threadPool;
        private readonly Queue<KeyValuePair<T, Action<T>>> m_jobs;
        private bool m_running;
        #endregion
    }
}
