using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A helper class to enumerator raw values.
    /// </summary>
    public class HistoryDataRawReader
    {
        #region public

        /// <summary>
        /// Initializes a new instances with a datasource and a set of parameters.
        /// </summary>
        /// <param name="context">Information about the context in which the service is being called.</param>
        /// <param name="datasource">The data source used as destination for the updates.</param>
        /// <param name="details">The parameters for the read operation.</param>
        public void Initialize(RequestContext context, IHistoryDataSource datasource, ReadRawModifiedDetails details)
        {
            // Only examine if there is a Bound because both parameters are needed for filter logic (default is 0). Otherwise there is no limitation.
            m_sizeLimited = (details.StartTime == DateTime.MinValue || details.EndTime == DateTime.MinValue);

            // the server returns the bounding values if requests
            m_returnBounds = (!details.IsReadModified && details.ReturnBounds);

            // A StartTime of MinValue means the walk goes backward from EndTime. Otherwise it goes
            // backward only when EndTime is set and earlier than StartTime. For example, a start
            // at 10:00 with an end at 09:00 runs backward.
            m_timeFlowsBackward = (details.StartTime == DateTime.MinValue || (details.EndTime != DateTime.MinValue && details.EndTime < details.StartTime));
            // With StartTime unset, the walk starts at EndTime and has no lower time limit.
            m_startTime = (details.StartTime == DateTime.MinValue) ? details.EndTime : details.StartTime;
            m_endTime = (details.StartTime == DateTime.MinValue) ? DateTime.MinValue : details.EndTime;
            m_numValuesPerNode = details.NumValuesPerNode;
            m_isReadModified = details.IsReadModified;

            // create an enumerator - clients of the service can set the starting position.
            m_datasource = datasource;
            // The enumerator is positioned at StartTime. Next and Back then step from there.
            m_enumerator = m_datasource.GetEnumerator(context, m_startTime);
            m_count = 0;
            m_done = false;
        }

        /// <summary>
        /// Moves to the next value in the sequence.
        /// </summary>
        /// <returns>True if there is a value.</returns>
        public bool Next()
        {
            // m_done carries one pending end. The call after a final bound returns false and
            // clears the flag, so a later call can continue from the enumerator's position.
            if (m_done)
            {
                m_done = false;
                return false;
            }

            // Once a timestamp exists, the limits are checked before stepping. The count includes
            // any bound value that was returned.
            DataValue dataValue = null;

            // Check for at least one previous Timestamp. Uninitialized Value is DateTime.MinValue.
            if (m_timestamp != DateTime.MinValue)
            {
                // check if we have reached the any of the upper limits
                if (m_sizeLimited && m_count >= m_numValuesPerNode)
                {
                    return false;
                }

                // Prior Client Request Filter Logic
                if (m_timeFlowsBackward)
                {
                    if (m_endTime != DateTime.MinValue && m_timestamp <= m_endTime)
                    {
                        return false;
                    }
                }
                else
                {
                    if (m_endTime != DateTime.MinValue && m_timestamp >= m_endTime)
                    {
                        return false;
                    }
                }
            }
            // first value
            else
            {
                // The first call uses StartTime as the reference. The bound value it finds then
                // replaces m_timestamp through SaveDataValue.
                m_timestamp = m_startTime;

                // return the previous value as the bounding value
                if (m_returnBounds)
                {
                    dataValue = m_enumerator.GetValue();

                    // Check if value followed 
                    if (!m_timeFlowsBackward && dataValue != null && dataValue.SourceTimestamp > m_timestamp)
                    {
                        // Retrieve previous batch Element - there is still a chance that the start time equals the first element in the new batch
                        dataValue = m_enumerator.MoveBack() ? m_enumerator.GetValue() : null;
                    }
                    // If no value exists on that side of StartTime, a BadBoundNotFound value
                    // stamped with StartTime is returned instead.
                    if (dataValue == null)
                    {
                        dataValue = new DataValue
                        {
                            StatusCode = StatusCodes.BadBoundNotFound,
                            ServerTimestamp = m_timestamp,
                            SourceTimestamp = m_timestamp
                        };
                    }

                    SaveDataValue(dataValue);
                    return true;
                }
                // An enumerator like GraphEnum is already prepared. All other implementations need to move back to access the last "previous" value (StartValue) 
                if (!m_timeFlowsBackward)
                {
                    // Without bounds, going forward steps back once so that the MoveNext below
                    // lands on the first value at or after the enumerator position.
                    m_enumerator.MoveBack();
                }
                else
                {
                    dataValue = m_enumerator.GetValue();

                    if (dataValue != null)
                    {
                        // check if StartValue is inclusive
                        if (dataValue.SourceTimestamp == m_timestamp)
                        {
                            SaveDataValue(dataValue);
                            return true;
                        }
                    }
                }
            }

            dataValue = null;

            if (m_timeFlowsBackward)
            {
                if (m_enumerator.MoveBack())
                {
                    dataValue = m_enumerator.GetValue();
                }
            }
            else
            {
                if (m_enumerator.MoveNext())
                {
                    dataValue = m_enumerator.GetValue();
                }
            }

            // The data has run out. With bounds, a BadBoundNotFound placeholder at the last
            // timestamp is returned as the end bound, and m_done makes the next call return false.
            if (dataValue == null)
            {
                m_done = true;

                if (m_returnBounds)
                {
                    dataValue = new DataValue
                    {
                        StatusCode = StatusCodes.BadBoundNotFound,
                        ServerTimestamp = m_timestamp,
                        SourceTimestamp = m_timestamp
                    };

                    SaveDataValue(dataValue);
                    return true;
                }

                return false;
            }

            m_timestamp = dataValue.SourceTimestamp;

            // check if we have reached the end
            if (m_timeFlowsBackward)
            {
                // Reaching EndTime ends the walk. The value at or past EndTime is returned only as
                // a bound.
                if (m_endTime != DateTime.MinValue && m_timestamp <= m_endTime)
                {
                    m_done = true;

                    if (m_returnBounds)
                    {
                        SaveDataValue(dataValue);
                        return true;
                    }

                    return false;
                }
            }
            else
            {
                if (m_endTime != DateTime.MinValue && m_timestamp >= m_endTime)
                {
                    m_done = true;

                    if (m_returnBounds)
                    {
                        SaveDataValue(dataValue);
                        return true;
                    }

                    return false;
                }
            }

            SaveDataValue(dataValue);
            return true;
        }

        /// <summary>
        /// Moves to the previous value in the sequence.
        /// </summary>
        /// <returns>True if there is a previous value.</returns>
        public bool Back()
        {
            if (m_done)
            {
                m_done = false;
                return false;
            }

            DataValue dataValue = null;

            if (m_timestamp != DateTime.MinValue)
            {
                // check if we have reached the limits
                if (m_sizeLimited && m_count >= m_numValuesPerNode)
                {
                    return false;
                }

                // Return data interval inside client request
                if (m_timeFlowsBackward)
                {
                    if (m_endTime != DateTime.MinValue && m_timestamp <= m_endTime)
                    {
                        return false;
                    }
                }
                else
                {
                    if (m_endTime != DateTime.MinValue && m_timestamp >= m_endTime)
                    {
                        return false;
                    }
                }
            }
            // first value
            else
            {
                m_timestamp = m_startTime;

                // return the previous or next value as the bounding value
                if (m_returnBounds)
                {
                    dataValue = m_enumerator.GetValue();

                    // retrieve first matching back-item in batch database or report start-size StateCode Bad_BoundNotFound
                    if (!m_timeFlowsBackward && dataValue != null && dataValue.SourceTimestamp > m_timestamp)
                    {
                        // The same before-start lookup as in Next.
                        dataValue = m_enumerator.MoveBack() ? m_enumerator.GetValue() : null;
                    }

                    if (dataValue == null)
                    {
                        dataValue = new DataValue
                        {
                            StatusCode = StatusCodes.BadBoundNotFound,
                            ServerTimestamp = m_timestamp,
                            SourceTimestamp = m_timestamp
                        };
                    }

                    SaveDataValue(dataValue);
                    return true;
                }
            }

            dataValue = null;

            if (m_timeFlowsBackward)
            {
                if (m_enumerator.MoveBack())
                {
                    dataValue = m_enumerator.GetValue();
                }
            }
            else
            {
                if (m_enumerator.MoveNext())
                {
                    dataValue = m_enumerator.GetValue();
                }
            }

            if (dataValue == null)
            {
                m_done = true;

                if (m_returnBounds)
                {
                    dataValue = new DataValue
                    {
                        StatusCode = StatusCodes.BadBoundNotFound,
                        ServerTimestamp = m_timestamp,
                        SourceTimestamp = m_timestamp
                    };

                    SaveDataValue(dataValue);
                    return true;
                }

                return false;
            }

            m_timestamp = dataValue.SourceTimestamp;

            // check if we have reached the end
            if (m_timeFlowsBackward)
            {
                if (m_endTime != DateTime.MinValue && m_timestamp <= m_endTime)
                {
                    m_done = true;

                    if (m_returnBounds)
                    {
                        SaveDataValue(dataValue);
                        return true;
                    }

                    return false;
                }
            }
            else
            {
                if (m_endTime != DateTime.MinValue && m_timestamp >= m_endTime)
                {
                    m_done = true;

                    if (m_returnBounds)
                    {
                        SaveDataValue(dataValue);
                        return true;
                    }

                    return false;
                }
            }

            SaveDataValue(dataValue);
            return true;
        }

        /// <summary>
        /// Moves to the specified sample.
        /// </summary>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="treatUncertainAsBad">if set to <c>true</c> this method treats uncertain values as Bad.</param>
        /// <param name="useSimpleBounds">if set to <c>true</c> simple bounds are used.</param>
        public void Move(DateTime timestamp, bool treatUncertainAsBad, bool useSimpleBounds)
        {
            // setup the enumerator ready for processing,
            m_enumerator.Reset(timestamp);

            DataValue dataValue = null;

            // the current timestamp is unknown
            m_timestamp = DateTime.MinValue;
            // Reset count of all returned sets
            m_count = 0;

            do
            {
                // get the current value.
                dataValue = m_enumerator.GetValue();

                if (dataValue == null)
                {
                    break;
                }

                // skip bad values unless simple bounds are used.
                if (!useSimpleBounds)
                {
                    // When uncertain values count as bad, only good values can be chosen.
                    // Otherwise only bad values are skipped.
                    if (treatUncertainAsBad)
                    {
                        if (!dataValue.StatusCode.IsGood())
                        {
                            continue;
                        }
                    }

                    if (!treatUncertainAsBad)
                    {
                        if (dataValue.StatusCode.IsBad())
                        {
                            continue;
                        }
                    }
                }

                // This walks backward to the latest usable value at or before the requested time.
                if (dataValue.SourceTimestamp <= timestamp)
                {
                    SaveDataValue(dataValue);
                    return;
                }
            }
            while (m_enumerator.MoveBack());

            // timestamp is before of the first value in the set.
            dataValue = new DataValue
            {
                StatusCode = StatusCodes.BadBoundNotFound,
                ServerTimestamp = timestamp,
                SourceTimestamp = timestamp
            };

            SaveDataValue(dataValue);
        }

        /// <summary>
        /// Gets the current data value.
        /// </summary>
        /// <returns>The data value.</returns>
        public DataValue GetValue()
        {
            return m_currentValue;
        }

        /// <summary>
        /// Gets the modification info.
        /// </summary>
        /// <returns>The info.</returns>
        public ModificationInfo GetModificationInfo()
        {
            return m_modificationInfo;
        }
        #endregion

        #region Internal

        /// <summary>
        /// Saves the data value and completes any other bookkeeping.
        /// </summary>
        /// <param name="dv">The dv.</param>
        private void SaveDataValue(DataValue dv)
        {
            // Every value that is returned, including a bound or placeholder, advances m_timestamp
            // and counts toward NumValuesPerNode.
            m_timestamp = dv.SourceTimestamp;
            m_currentValue = dv;
            m_count++;

            if (m_isReadModified)
            {
                // Modification info is taken from the enumerator's current position, so it matches
                // the value only when the value came from that position.
                m_modificationInfo = m_enumerator.GetModificationInfo();
            }
        }
        #endregion

        #region Private Fields

        // Variables used by the reader
        private IHistoryDataSource m_datasource;
        private IHistoryDataEnumerator m_enumerator;
        /// <summary>
        /// This is true when StartTime or EndTime is unset. In that case NumValuesPerNode caps the
        /// number of values returned.
        /// </summary>
        private bool m_sizeLimited;
        // If true, server returns at StartTime and EndTime the previous neighbor time
        private bool m_returnBounds;
        // The time direction - If not true StartTime is less than EndTime
        private bool m_timeFlowsBackward;
        private bool m_isReadModified;
        // Is used to specify a single return that is bounding
        private bool m_done;
        private DateTime m_startTime;
        private DateTime m_endTime;
        private uint m_numValuesPerNode;
        private DateTime m_timestamp;
        private int m_count;
        private DataValue m_currentValue;
        private ModificationInfo m_modificationInfo;
        #endregion
    }

    /// <summary>
    /// Stores information about a history read continuation point.
    /// </summary>
    public class HistoryDataReadContinuationPoint : HistoryContinuationPoint
    {
        /// <summary>
        /// The timestamps to return in the request.
        /// </summary>
        public TimestampsToReturn TimestampsToReturn;

        /// <summary>
        /// Flag indicating whether index range and data encoding should be applied.
        /// </summary>
        public bool ApplyIndexRangeAndEncoding;

        /// <summary>
        /// Optional Index Range argument (e.g. [1:2]).
        /// </summary>
        public string IndexRange;

        /// <summary>
        /// Optional DataEncoding reference.
        /// </summary>
        public QualifiedName DataEncoding;

        /// <summary>
        /// The original filter.
        /// </summary>
        public HistoryDataRawReader Reader;
    }

    /// <summary>
    /// Stores information about a ReadRaw continuation point.
    /// </summary>
    public class HistoryDataReadRawContinuationPoint : HistoryDataReadContinuationPoint
    {
        /// <summary>
        /// The type of data sample to return.
        /// </summary>
        public bool IsReadModified;

        /// <summary>
        /// The maximum number of data samples to return.
        /// </summary>
        public uint NumValuesPerNode;

        /// <summary>
        /// The last data value read (available in the case of raw data only).
        /// </summary>
        public DataValue SavedValue;
    }

    /// <summary>
    /// Stores information about a ReadProcessed continuation point.
    /// </summary>
    public class HistoryDataReadProcessedContinuationPoint : HistoryDataReadContinuationPoint
    {
        /// <summary>
        /// The object used to calculated aggregates over a bucket.
        /// </summary>
        public IAggregateCalculator Calculator;
    }

    /// <summary>
    /// Stores information about a ReadRatAtTime continuation point.
    /// </summary>
    public class HistoryDataReadAtTimeContinuationPoint : HistoryDataReadContinuationPoint
    {
        /// <summary>
        /// The requested timestamps.
        /// </summary>
        public IList<DateTime> ReqTimes;

        /// <summary>
        /// Flag that indicates whether the server should determine the value before or after the requested time
        /// if the details do not provide samples at the requested times.
        /// </summary>
        public bool Stepped;

        /// <summary>
        /// Flag that indicates whether only good values should be returned.
        /// </summary>
        public bool UseSimpleBounds;
    }
}
