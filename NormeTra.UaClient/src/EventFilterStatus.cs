using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// Stores error information about an event filter.
    /// </summary>
    public class EventFilterStatus
    {
        #region Constructors
        /// <summary>
        /// Initializes the event filter status
        /// by allocating memory for the list of select clauses and where clauses.
        /// </summary>
        public EventFilterStatus()
        {
            SelectClauses = new List<StatusCode>();
            WhereClauses = new List<StatusCode>();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The list of <see cref="StatusCode"/> objects that show the status code for each select clause
        /// in the event filter.
        /// </summary>
        public List<StatusCode> SelectClauses { get; private set; }

        /// <summary>
        /// The list of <see cref="StatusCode"/> objects that show the status code for each where clause
        /// in the event filter.
        /// </summary>
        public List<StatusCode> WhereClauses { get; private set; }
        #endregion
    }
}
