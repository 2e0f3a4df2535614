using SyslogNet.Client;

namespace Evritor.Reviewer.Data
{
    /// <summary>
    /// Syslog message data for Syslog writer
    /// </summary>
    public class SyslogMessageData
    {
        /// <summary>
        /// Gets or sets the severity.
        /// </summary>
        /// <value>
        /// The severity.
        /// </value>
        public Severity Severity { get; set; }
        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; set; }
    }
}
