using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A trace listener that writes to the console.
    /// </summary>
    public class TraceConsoleListener : ITraceListener
    {
        #region ITraceListener Implementation

        /// <summary>
        /// Opens the output device handled by this listener.
        /// </summary>
        public void Open()
        {
        }

        /// <summary>
        /// Writes the specified trace entry.
        /// </summary>
        /// <param name="entry">The entry.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods")]
        public void Output(TraceEntry entry)
        {
            var message = new StringBuilder();

            // Console timestamps are always shown in local time, unlike the file listener, where
            // the LocalTime property decides.
            message.Append(entry.Timestamp.ToLocalTime().ToString(TimestampFormat));
            message.Append("|");
            // The fields are separated by '|', in the same order as the file listener uses. A
            // thread id of 7 is written as "0007".
            message.Append(entry.ThreadId.ToString("0000"));
            message.Append("|");
            message.Append(entry.ModuleId.ToString("00"));
            message.Append("|");
            // The level is written as its numeric value, not its name.
            message.Append((int)entry.Level);
            message.Append("|");

            // A status code is shown only when it is not Good, so an ordinary message has no
            // bracketed prefix.
            if (entry.StatusCode != CommonStatusCodes.Good)
            {
                message.Append("[");
                message.Append(entry.StatusCode);
                message.Append("] ");
            }

            if (entry.Args == null || entry.Args.Length == 0)
            {
                message.Append(entry.Message);
            }
            else
            {
                // Arguments are formatted with the invariant culture, so numbers and dates look
                // the same on every machine.
                message.AppendFormat(CultureInfo.InvariantCulture, entry.Message, entry.Args);
            }

            if (entry.Exception != null)
            {
                // For an exception only its type name and message are added; the stack trace is
                // left out.
                message.Append("|");
                message.Append(entry.Exception.GetType().Name);
                message.Append("|");
                message.Append(entry.Exception.Message);
            }

            Console.WriteLine(message.ToString());
        }

        /// <summary>
        /// Closes the output device handled by this listener.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Gets or sets the format used to format timestamps in log entries.
        /// </summary>
        /// <value>
        /// The timestamp format.
        /// </value>
        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
        public string TimestampFormat { get; set; }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this <see cref="TraceConsoleListener"/>.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2213:DisposableFieldsShouldBeDisposed")]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        #endregion
    }
}
