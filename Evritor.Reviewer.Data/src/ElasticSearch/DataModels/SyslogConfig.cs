using SyslogNet.Client;

namespace Evritor.Reviewer.Data.ElasticSearch.DataModels
{
    /// <summary>
    /// Where and how audit entries are forwarded to a syslog server, kept in the global options.
    /// ConfigIsValid records whether the last test message went out; SmtpSettingIsOk is filled on
    /// reading from the e-mail settings.
    /// </summary>
    public class SyslogConfig
    {
        public bool Enable { get; set; }
        public string ServerAddress { get; set; }
        public int Port { get; set; }
        public SyslogProtocols Protocol { get; set; }
        public SyslogFormat Formatter { get; set; }
        public FramingType FramingType { get; set; }
        public Facility Facility { get; set; }
        public SyslogEncoding Encoding { get; set; }
        public string ApplicationName { get; set; }
        public bool ConfigIsValid { get; set; }
        public bool SmtpSettingIsOk { get; set; }

        /// <summary>
        /// When sending fails, a warning goes to SendWarningEmail.
        /// </summary>
        public bool SendWarning { get; set; }
        public string SendWarningEmail { get; set; }
    }
}
