using System;
using System.Linq;
using System.Globalization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// An exception that stores a service status code.
    /// </summary>
    [Serializable]
    public class StatusException : ApplicationException
    {
        #region Public Members

        /// <summary>
        /// Initializes the object with a status code.
        /// </summary>
        public StatusException(StatusCode status)
            : base(status.Message)
        {
            // The exception message comes from the status code's own Message.
            StatusCode = status;
        }

        /// <summary>
        /// Initializes the exception with an error code and a description.
        /// </summary>
        public StatusException(uint code, string message, params object[] args)
            : base(Format(message, args))
        {
            // The exception message is the formatted text, while the status code receives the raw
            // format string and arguments separately.
            StatusCode = new StatusCode(code, message, args);
        }

        /// <summary>
        /// Initializes an object from another exception and a default status code.
        /// </summary>
        public StatusException(Exception e, uint defaultCode)
            : base(e.Message, e)
        {
            // The wrapped exception's message becomes both the exception message and the status
            // code text; e must not be null, because e.Message is read before the body runs.
            StatusCode = new StatusCode(e, defaultCode, e.Message);
        }

        /// <summary>
        /// Initializes an object from another exception and a default status code.
        /// </summary>
        public StatusException(Exception e, uint defaultCode, string message, params object[] args)
            : base(Format(message, args), e)
        {
            // Message here is the newly formatted text passed to the base constructor, not
            // e.Message.
            StatusCode = new StatusCode(e, defaultCode, Message);
        }

        /// <summary>
        /// The status codes associated with the exception.
        /// </summary>
        public StatusCode StatusCode { get; private set; }

        /// <summary>
        /// The symbolic id associated with the status code.
        /// </summary>
        public string SymbolicId
        {
            get
            {
                // Diagnostics may be null, so each diagnostic accessor returns null in that case
                // instead of throwing.
                return (StatusCode.Diagnostics != null) ? StatusCode.Diagnostics.SymbolicId : null;
            }
        }

        /// <summary>
        /// The namespace uri for the symbolic id associated with the status code.
        /// </summary>
        public string NamespaceUri
        {
            get
            {
                return (StatusCode.Diagnostics != null) ? StatusCode.Diagnostics.NamespaceUri : null;
            }
        }

        /// <summary>
        /// The locale and localized text description associated with the status code.
        /// </summary>
        public LocalizedText LocalizedText
        {
            get
            {
                return (StatusCode.Diagnostics != null) ? StatusCode.Diagnostics.LocalizedText : null;
            }
        }

        /// <summary>
        /// Additional diagnostic information associated with the status code.
        /// </summary>
        public string AdditionalInfo
        {
            get
            {
                return (StatusCode.Diagnostics != null) ? StatusCode.Diagnostics.AdditionalInfo : null;
            }
        }

        /// <summary>
        /// Inner status code.
        /// </summary>
        public StatusCode InnerStatus
        {
            get
            {
                // Unlike the other accessors, this returns StatusCodes.Good rather than null when
                // there are no diagnostics.
                return (StatusCode.Diagnostics != null) ? StatusCode.Diagnostics.InnerStatus : StatusCodes.Good;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Formats a message with the correct culture.
        /// </summary>
        private static string Format(string format, params object[] args)
        {
            // With no arguments the text is returned unchanged, so literal braces in a plain
            // message do not cause a FormatException.
            if (args == null || args.Length == 0)
            {
                return format;
            }

            // Numbers and dates use the current culture; for example, 1500.5 formats as "1500,5"
            // under de-DE. Unbalanced braces in the format string throw a FormatException.
            return string.Format(CultureInfo.CurrentCulture, format, args);
        }
        #endregion
    }
}
