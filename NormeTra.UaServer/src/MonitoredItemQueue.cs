using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The queue of values of a data monitored item with a queue size above one. When the queue is
    /// full the oldest (or the newest) value is discarded and the overflow bit is set, as OPC UA
    /// Part 4 describes for monitored item queues.
    /// </summary>
    public class MonitoredItemQueue
    {
        #region Constructors
        /// <summary>
        /// Creates an empty queue for a monitored item of a subscription.
        /// </summary>
        public MonitoredItemQueue(Subscription subscription)
        {
            m_subscription = subscription;
            m_values = new LinkedList<DataValue>();
            m_queueSize = 1;
            m_discardOldest = true;
            IsInitialDataChange = true;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The number of values the queue holds at most.
        /// </summary>
        public uint QueueSize => m_queueSize;

        /// <summary>
        /// The number of values waiting to be published.
        /// </summary>
        public int ItemsInQueue => m_values.Count;

        /// <summary>
        /// True while values are waiting to be published.
        /// </summary>
        public bool IsCurrentValueSet => m_values.Count > 0;

        /// <summary>
        /// True if the queue has a value to publish.
        /// </summary>
        public bool CanPublishValue => m_values.Count > 0;

        /// <summary>
        /// True until the first value of the item has been published.
        /// </summary>
        public bool IsInitialDataChange { get; set; }

        /// <summary>
        /// The tick count (Utils.GetTickCount) of the next sample.
        /// </summary>
        public long NextSampleTime { get; set; }

        /// <summary>
        /// The sampling interval of the item (milliseconds).
        /// </summary>
        public double SamplingInterval => m_samplingInterval;
        #endregion

        #region Public Methods
        /// <summary>
        /// Changes the size of the queue (dropping values that no longer fit, oldest or newest first)
        /// and queues the last value of the item if one is given.
        /// </summary>
        public void SetQueueSize(uint queueSize, bool discardOldest, DataValue lastValue)
        {
            m_queueSize = Math.Max(queueSize, 1u);
            m_discardOldest = discardOldest;

            while (m_values.Count > m_queueSize)
            {
                Discard();
            }

            if (lastValue != null)
            {
                QueueValue(lastValue);
            }
        }

        /// <summary>
        /// Sets the sampling interval; the next sample is due one interval after the last.
        /// </summary>
        public void SetSamplingInterval(double samplingInterval)
        {
            if (samplingInterval > 0 && NextSampleTime > 0 && m_samplingInterval > 0)
            {
                NextSampleTime += (long)(samplingInterval - m_samplingInterval);
            }

            m_samplingInterval = samplingInterval;
        }

        /// <summary>
        /// Adds a value; a full queue first discards a value and marks the overflow.
        /// </summary>
        public void QueueValue(DataValue value)
        {
            if (value == null)
            {
                return;
            }

            if (m_values.Count >= m_queueSize && !m_discardOldest)
            {
                // the newest value is replaced and carries the overflow bit.
                m_values.RemoveLast();
                CountOverflow();

                if (m_queueSize > 1)
                {
                    value.StatusCode = value.StatusCode.SetOverflow(true);
                }
            }
            else if (m_values.Count >= m_queueSize)
            {
                Discard();
            }

            m_values.AddLast(value);
        }

        /// <summary>
        /// Takes the oldest value; false when the queue is empty.
        /// </summary>
        public bool Publish(out DataValue value)
        {
            if (m_values.Count == 0)
            {
                value = null;
                return false;
            }

            value = m_values.First.Value;
            m_values.RemoveFirst();
            return true;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Drops one value and sets the overflow bit on the value next to it (Part 4: the oldest
        /// remaining value when the oldest is discarded, the newest otherwise).
        /// </summary>
        private void Discard()
        {
            if (m_values.Count == 0)
            {
                return;
            }

            DataValue flagged = null;

            if (m_discardOldest)
            {
                m_values.RemoveFirst();
                flagged = (m_values.Count > 0) ? m_values.First.Value : null;
            }
            else
            {
                m_values.RemoveLast();
                flagged = (m_values.Count > 0) ? m_values.Last.Value : null;
            }

            if (flagged != null && m_queueSize > 1)
            {
                flagged.StatusCode = flagged.StatusCode.SetOverflow(true);
            }

            CountOverflow();
        }

        /// <summary>
        /// Counts a discarded value in the subscription's diagnostics.
        /// </summary>
        private void CountOverflow()
        {
            if (m_subscription != null)
            {
                lock (m_subscription.DiagnosticsLock)
                {
                    m_subscription.Diagnostics.MonitoringQueueOverflowCount++;
                }
            }
        }
        #endregion

        #region Private Fields
        private readonly Subscription m_subscription;
        private readonly LinkedList<DataValue> m_values;
        private uint m_queueSize;
        private bool m_discardOldest;
        private double m_samplingInterval;
        #endregion
    }
}
