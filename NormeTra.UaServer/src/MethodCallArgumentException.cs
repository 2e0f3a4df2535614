using System;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{

    /// <summary>
    /// An exception thrown for a invalid argument.
    /// </summary>
    public class MethodCallArgumentException : ArgumentException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MethodCallArgumentException"/> class.
        /// </summary>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="error">The error.</param>
        public MethodCallArgumentException(string argumentName, StatusCode error)
        :base(error.Message, argumentName)
        {
            // The exception message comes from the status code, so the OPC UA error and the
            // message stay in step.
            Error = error;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodCallArgumentException"/> class.
        /// </summary>
        /// <param name="argumentName">Name of the argument.</param>
        /// <param name="message">The message.</param>
        public MethodCallArgumentException(string argumentName, string message)
        :base(message, argumentName)
        {
            // A plain message always maps to BadOutOfRange, whatever the argument's actual fault.
            Error = new StatusCode(StatusCodes.BadOutOfRange, message);
        }

        #region Public Properties
        /// <summary>
        /// Gets the error status code.
        /// </summary>
        /// <value>The error.</value>
        public StatusCode Error { get; private set; }
        #endregion
    }
}
