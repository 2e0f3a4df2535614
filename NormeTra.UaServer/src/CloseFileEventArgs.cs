using System;
using System.IO;
using NormeTra.UaBase;
using NormeTra.UaServer;

#pragma warning disable 4014

namespace NormeTra.UaServer
{
    #region CloseFileEventArgs Class
    /// <summary>
    /// Provides access to the opened file stream.
    /// </summary>
    public class CloseFileEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="stream">The stream being closed.</param>
        public CloseFileEventArgs(RequestContext context, Stream stream)
        {
            // Stream is the open handle's stream. After CloseRequested, a bad StatusCode cancels
            // the close and leaves the handle registered. DoNotCloseStream set to true drops the
            // handle without closing this stream.
            Context = context;
            Stream = stream;
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Gets the request context.
        /// </summary>
        /// <value>
        /// The request context.
        /// </value>
        public RequestContext Context { get; private set; }

        /// <summary>
        /// The stream being closed.
        /// </summary>
        /// <value>
        /// A Stream containing the file data.
        /// </value>
        public Stream Stream { get; private set; }

        /// <summary>
        /// The status code for the method call.
        /// </summary>
        /// <value>
        /// The status code for the method call.
        /// </value>
        public StatusCode StatusCode { get; set; }

        /// <summary>
        /// Whether the stream should not be closed.
        /// </summary>
        /// <value>
        /// A setting indicating whether the stream is being closed.
        /// </value>
        public bool DoNotCloseStream { get; set; }

        #endregion
    }
    #endregion
}
