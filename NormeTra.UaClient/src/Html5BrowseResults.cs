using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Stores the result of a history data read operation.
    /// </summary>
    public class HistoryDataReadResult
    {
        #region public members, properties
        /// <summary>
        /// The status code for the read operation.
        /// </summary>
        public StatusCode StatusCode
        {
            // Status for the whole read; per-value quality is carried in each DataValue.
            get; set;
        }
        /// <summary>
        /// The continuation point for subsequent requests to read additional data.
        /// </summary>
        public Byte[] ContinuationPoint
        {
            // Passed back in a later read request to get more data.
            get; set;
        }
        /// <summary>
        /// The historical values read.
        /// </summary>
        public List<DataValue> DataValues
        {
            get; set;
        }
        /// <summary>
        /// The list of modifications associated with the history.
        /// </summary>
        public List<ModificationInfo> ModificationInfo
        {
            // The modification entries, as the summary gives them.
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Stores the result of a history data update operation.
    /// </summary>
    public class HistoryDataUpdateResult
    {
        #region public members, properties
        /// <summary>
        /// The status code for the update operation.
        /// </summary>
        public StatusCode StatusCode
        {
            // Status for the whole update request.
            get; set;
        }
        /// <summary>
        /// The result for each value to be inserted, replaced or updated.
        /// </summary>
        public List<StatusCode> OperationResults
        {
            // One status per value in the update.
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Stores the result of a history event read operation.
    /// </summary>
    public class HistoryEventReadResult
    {
        #region public members, properties
        /// <summary>
        /// The status code for the read operation.
        /// </summary>
        public StatusCode StatusCode
        {
            // Status for the whole event read.
            get; set;
        }
        /// <summary>
        /// The continuation point for subsequent requests to read additional events.
        /// </summary>
        public Byte[] ContinuationPoint
        {
            // Passed back in a later read request to get more events.
            get; set;
        }
        /// <summary>
        /// The historical events read.
        /// </summary>
        public List<HistoryEventFieldList> Events
        {
            // Each entry holds the fields of one event.
            get; set;
        }
        #endregion
    }

    /// <summary>
    /// Store the status code associated with each update operation.
    /// </summary>
    public class HistoryEventUpdateResult
    {
        #region public members, properties
        /// <summary>
        /// The status code for the update operation.
        /// </summary>
        public StatusCode StatusCode
        {
            // Status for the whole event update.
            get; set;
        }
        /// <summary>
        /// The result for each event to be updated or deleted.
        /// </summary>
        public List<StatusCode> OperationResults
        {
            // One status per event to be updated or deleted.
            get; set;
        }
        #endregion
    };
}
