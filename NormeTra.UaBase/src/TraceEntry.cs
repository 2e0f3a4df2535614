using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A single entry that is passed to the trace listeners.
    /// </summary>
    public class TraceEntry
    {
        #region Public Members

        /// <summary>
        /// Gets or sets the time when the entry was created.
        /// </summary>
        /// <value>
        /// The timestamp.
        /// </value>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the id of the process that created the entry.
        /// </summary>
        /// <value>
        /// The process id.
        /// </value>
        public int ProcessId { get; set; }

        /// <summary>
        /// Gets or sets the id of the thread that created the entry.
        /// </summary>
        /// <value>
        /// The thread id.
        /// </value>
        public int ThreadId { get; set; }

        /// <summary>
        /// Gets or sets the id of the trace module that created the entry.
        /// </summary>
        /// <value>
        /// The module id.
        /// </value>
        public int ModuleId { get; set; }

        /// <summary>
        /// Gets or sets the trace level of the entry.
        /// </summary>
        /// <value>
        /// The trace level.
        /// </value>
        public TraceLevel Level { get; set; }

        /// <summary>
        /// Gets or sets the status code associated with the entry.
        /// </summary>
        /// <value>
        /// The status code.
        /// </value>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// Gets or sets the exception associated with the entry.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public Exception Exception { get; set; }

        /// <summary>
        /// Gets or sets the message or format string.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the arguments used to format the message.
        /// </summary>
        /// <value>
        /// The arguments.
        /// </value>
        public object[] Args { get; set; }
        #endregion
    }
}
