/*
 * Builds one-line audit trace messages about secure channels and writes them through Trace. Each
 * method returns early when Trace.Level is below its threshold, so no string is built.
 * SecureChannelCreated logs at info level and adds security mode, policy and certificate
 * identities only when an endpoint is supplied. SecureChannelRenewed logs through the
 * interface-call channel, which needs both a higher level and Trace.IncludeInterfaceCall.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Provides methods for logging audit events.
    /// </summary>
    public static class Audit
    {
        #region Public Methods

        /// <summary>
        /// Reports the state of an open secure channel on the server.
        /// </summary>
        public static void SecureChannelCreated(
            string implementationInfo,
            string endpointUrl,
            string secureChannelId,
            EndpointDescription? endpoint,
            X509Certificate2? clientCertificate,
            X509Certificate2? serverCertificate)
        {
            // Creation events are written only when the level is at least StateChangeOnly; below
            // that the method does no work at all.
            if (Trace.Level < TraceLevels.StateChangeOnly)
            {
                return;
            }

            var buffer = new StringBuilder();

            buffer.Append("SECURE CHANNEL CREATED");
            buffer.Append(" [");
            buffer.Append(implementationInfo);
            buffer.Append("] [");
            buffer.Append(secureChannelId);
            buffer.Append("]");
            buffer.Append(" Connected To: ");
            buffer.Append(endpointUrl);

            // Without an endpoint description the message ends after the URL, e.g. "SECURE CHANNEL
            // CREATED [info] [id] Connected To: url".
            if (endpoint != null)
            {
                buffer.Append(" [");
                // The mode is formatted with the invariant culture so the log text does not vary
                // with the thread's culture.
                buffer.AppendFormat(CultureInfo.InvariantCulture, "{0}", endpoint.SecurityMode);
                buffer.Append("/");
                buffer.Append(SecurityProfiles.GetDisplayName(endpoint.SecurityPolicyUri));
                buffer.Append("/");
                buffer.Append("]");

                // Certificate details are appended only for a secured channel; with
                // MessageSecurityMode.None any certificates passed in are ignored. Each
                // certificate that is present adds its subject and thumbprint in brackets.
                if (endpoint.SecurityMode != MessageSecurityMode.None)
                {
                    if (clientCertificate != null)
                    {
                        buffer.Append(" Client Certificate: [");
                        buffer.Append(clientCertificate.Subject);
                        buffer.Append("] [");
                        buffer.Append(clientCertificate.Thumbprint);
                        buffer.Append("]");
                    }

                    if (serverCertificate != null)
                    {
                        buffer.Append(" Server Certificate: [");
                        buffer.Append(serverCertificate.Subject);
                        buffer.Append("] [");
                        buffer.Append(serverCertificate.Thumbprint);
                        buffer.Append("]");
                    }
                }
            }

            Trace.Info(buffer.ToString());
        }

        /// <summary>
        /// Reports the renewal of a secure channel on the server.
        /// </summary>
        public static void SecureChannelRenewed(
            string implementationInfo,
            string secureChannelId)
        {
            // Renewals use the InterfaceCallOnly threshold rather than StateChangeOnly. The
            // message is emitted only when IncludeInterfaceCall is also set, so it can be built
            // and then discarded.
            if (Trace.Level < TraceLevels.InterfaceCallOnly)
            {
                return;
            }

            var buffer = new StringBuilder();

            buffer.Append("SECURE CHANNEL RENEWED");
            buffer.Append(" [");
            buffer.Append(implementationInfo);
            buffer.Append("] [");
            buffer.Append(secureChannelId);
            buffer.Append("]");

            if (Trace.IncludeInterfaceCall)
            {
                Trace.InterfaceCall(buffer.ToString());
            }
        }
        #endregion
    }
}
