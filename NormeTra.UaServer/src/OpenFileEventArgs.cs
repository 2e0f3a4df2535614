using System;
using NormeTra.UaBase;
using System.IO;
using NormeTra.UaServer;

#pragma warning disable 4014

namespace NormeTra.UaServer
{
    #region OpenFileEventArgs Class
    /// <summary>
    /// Provides access to the stream and any error returned when a method defined on the FileType object type is called.
    /// </summary>
    public class OpenFileEventArgs : EventArgs
    {
        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="mode">The mode in which the file should be opened.</param>
        /// <param name="file">The file on disk.</param>
        public OpenFileEventArgs(RequestContext context, FileAccessModes mode, FileInfo file)
        {
            // Stream and StatusCode start unset. After OpenRequested, FileModel.Open treats a bad
            // StatusCode as a refused open. A Stream left null makes it open its own disk or
            // memory stream. File is null when the model has no file on disk.
            Context = context;
            Mode = mode;
            File = file;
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
        /// Gets the mode the file is being opened with.
        /// </summary>
        /// <value>
        /// The mode in which the file should be opened.
        /// </value>
        public FileAccessModes Mode { get; private set; }

        /// <summary>
        /// Gets the file on disk.
        /// </summary>
        /// <value>
        /// The file on disk.
        /// </value>
        public FileInfo File { get; private set; }

        /// <summary>
        /// The stream representing the file contents.
        /// </summary>
        /// <value>
        /// A Stream containing the file data.
        /// </value>
        public Stream Stream { get; set; }

        /// <summary>
        /// The status code for the method call.
        /// </summary>
        /// <value>
        /// The status code for the method call.
        /// </value>
        public StatusCode StatusCode { get; set; }

        #endregion
    }
    #endregion
}
