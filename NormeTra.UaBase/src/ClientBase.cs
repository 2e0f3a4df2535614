/*
 * Serves as the base for client proxies. It holds one transport channel, stamps and traces
 * outgoing request headers, checks the SDK license, and validates replies from the server. The
 * constructor needs a non-null channel and looks up the license at once, so construction itself
 * can throw a licensing error. UpdateRequestHeader prepares and traces a request, RequestCompleted
 * traces the reply, and the static ValidateResponse helpers check the reply's header and array
 * sizes. One lock guards channel replacement and header stamping. After Dispose the channel
 * accessors throw; after Close or CloseChannel they return null.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A base class for generated client proxies.
    /// </summary>
    public class ClientBase : IDisposable
    {
        #region Private Fields
        /// <summary>
        /// Set to null by Close, CloseChannel, Dispose and the TransportChannel setter. Readers go
        /// through TransportChannel, which reports null rather than throwing unless the object is
        /// disposed.
        /// </summary>
        private ITransportChannel m_channel;
        /// <summary>
        /// Once true, the TransportChannel getter throws, and so does every property built on it.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// The only constructor sets this to true, and UseTransportChannel returns it only while a
        /// channel is present.
        /// </summary>
        private readonly bool m_useTransportChannel;
        /// <summary>
        /// Null is allowed here; UpdateRequestHeader treats a null license the same as a trial
        /// license.
        /// </summary>
        private ApplicationLicense m_license;
        /// <summary>
        /// Shared by the TransportChannel accessors and the header stamping in UpdateRequestHeader.
        /// </summary>
        private readonly object m_lock = new object();
        #endregion

        #region Constructors, Destructor, Initialization
        /// <summary>
        /// Initializes the object with a transport channel.
        /// </summary>
        /// <param name="channel">The channel.</param>
        public ClientBase(ITransportChannel channel)
        {
            if (channel == null)
            {
                throw new ArgumentNullException("channel");
            }

            m_channel = channel;
            m_useTransportChannel = true;

            // Can throw ApplicationLicenseException, so a license without client SDK rights stops
            // construction.
            FindSdkLicense();
        }

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> disposes of all resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Set before the channel is released, so a concurrent TransportChannel read throws
            // instead of returning a channel that is being disposed.
            m_disposed = true;

            if (disposing)
            {
                // Only an explicit Dispose releases the channel; a call with disposing false just
                // marks the object disposed.
                IDisposable channel = m_channel;

                if (channel != null)
                {
                    channel.Dispose();
                    m_channel = null;
                }
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the transport channel.
        /// </summary>
        /// <value>The transport channel.</value>
        public ITransportChannel TransportChannel
        {
            get
            {
                lock (m_lock)
                {
                    // Disposal is checked first, so after Dispose this throws even though
                    // m_channel is already null.
                    if (m_disposed)
                    {
                        throw new ObjectDisposedException("The channel has been disposed.");
                    }

                    return m_channel;
                }
            }

            protected set
            {
                lock (m_lock)
                {
                    // The field is cleared before the old channel is disposed, so a Dispose that
                    // throws cannot leave the old channel in place; its exceptions are swallowed.
                    ITransportChannel channel = m_channel;
                    m_channel = null;

                    if (channel != null)
                    {
                        try
                        {
                            channel.Dispose();
                        }
                        catch (Exception)
                        {
                        }
                    }

                    m_channel = value;
                }
            }
        }

        /// <summary>
        /// Gets the endpoint description.
        /// </summary>
        /// <value>The endpoint description.</value>
        public EndpointDescription EndpointDescription
        {
            get
            {
                // Reads through the checked getter, so this throws after Dispose and returns null
                // after Close or CloseChannel.
                ITransportChannel channel = TransportChannel;

                if (channel != null)
                {
                    return channel.EndpointDescription;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the endpoint configuration.
        /// </summary>
        /// <value>The endpoint configuration.</value>
        public EndpointConfiguration EndpointConfiguration
        {
            get
            {
                // The getter only guards the call; the value itself is read from the field.
                if (TransportChannel != null)
                {
                    return m_channel.EndpointConfiguration;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the message context.
        /// </summary>
        /// <value>The message context.</value>
        public MessageContext MessageContext
        {
            get
            {
                ITransportChannel channel = TransportChannel;

                if (channel != null)
                {
                    return channel.MessageContext;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets or sets the default operation timeout.
        /// </summary>
        /// <value>The default operation timeout.</value>
        public int DefaultOperationTimeout
        {
            get { return TransportChannel.DefaultOperationTimeout; }
            set { TransportChannel.DefaultOperationTimeout = value; }
        }
        #endregion

        #region Protected Members
        /// <summary>
        /// Gets a value indicating whether use transport channel.
        /// </summary>
        protected bool UseTransportChannel
        {
            get
            {
                // A closed channel is reported here as ObjectDisposedException, even though
                // m_disposed may still be false.
                if (TransportChannel == null)
                {
                    throw new ObjectDisposedException("TransportChannel is not available.");
                }

                return m_useTransportChannel;
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public virtual void Close()
        {
            // If channel.Close throws, the field is not cleared and the exception reaches the
            // caller. Unlike Dispose, this does not mark the object disposed.
            ITransportChannel channel = m_channel;

            if (channel != null)
            {
                channel.Close();
                m_channel = null;
            }
        }

        /// <summary>
        /// Whether the object has been disposed.
        /// </summary>
        public bool Disposed
        {
            get { return m_disposed; }
        }

        /// <summary>
        /// Closes the channel.
        /// </summary>
        protected void CloseChannel()
        {
            // Disposes rather than closes, and ignores any failure so the field is always cleared.
            if (m_channel != null)
            {
                try { m_channel.Dispose(); }
                catch { }
                m_channel = null;
            }
        }

        /// <summary>
        /// Updates the request header.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="useDefaults">if set to <c>true</c> [use defaults].</param>
        /// <param name="serviceName">Name of the service.</param>
        protected void UpdateRequestHeader(IServiceRequest request, bool useDefaults, string serviceName)
        {
            // An existing header is reused and only its Timestamp is overwritten.
            lock (m_lock)
            {
                if (request.RequestHeader == null)
                {
                    request.RequestHeader = new RequestHeader();
                }

                request.RequestHeader.Timestamp = DateTime.UtcNow;
            }

            // A session-creation request reloads the license, so a license installed while the
            // process runs is picked up on the next session.
            if (request is CreateSessionRequest)
            {
                FindSdkLicense();
            }

            // ExpiryDate equal to DateTime.MinValue means no expiry. For example, a non-trial
            // license that expired yesterday still takes the trial path.
            if (m_license == null || m_license.IsTrial || (m_license.ExpiryDate != DateTime.MinValue && m_license.ExpiryDate < DateTime.UtcNow))
            {
                // check trial license
                using (Process proc = Process.GetCurrentProcess())
                {
                    DateTime startTime = proc.StartTime;
                    startTime = startTime.ToUniversalTime();
                    // Process start time is converted to UTC before the comparison. For example,
                    // with a start at 10:00 UTC, a request at 11:00:01 UTC throws, while one at
                    // 10:59 passes.
                    if (startTime.AddMinutes(60) < DateTime.UtcNow)
                    {
                        throw new ApplicationLicenseException("Time trial has ended.");
                    }
                }
            }

            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceStackModuleInfo>.ProgramFlow("=> ClientBase.{0}", serviceName);
            }

            if (TraceBase<TraceStackModuleInfo>.IncludeData)
            {
                // The timestamp was stamped in UTC above and is printed in local time.
                TraceBase<TraceStackModuleInfo>.Data("-- RequestHeader {{ RequestHandle={0} Timestamp={1:HH:mm:ss.fff} TimeoutHint={2} }}", request.RequestHeader.RequestHandle, request.RequestHeader.Timestamp.ToLocalTime(), request.RequestHeader.TimeoutHint);
            }
        }


        private void FindSdkLicense()
        {
            m_license = ApplicationLicenseManager.FindLicense("<SDK_LICENSE_CERTIFICATE>");
            // A missing license passes here and is caught by the trial check in
            // UpdateRequestHeader; a found license without ClientSDK fails at once.
            if (m_license != null && !m_license.ClientSDK)
            {
                throw new ApplicationLicenseException("License is not enabled for client side SDK.");
            }
        }

        /// <summary>
        /// Called when the request completes.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <param name="response">The response.</param>
        /// <param name="serviceName">Name of the service.</param>
        protected virtual void RequestCompleted(IServiceRequest request, IServiceResponse response, string serviceName)
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeProgramFlow)
            {
                // A null request selects the End-prefixed message.
                if (request != null)
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= ClientBase.{0}", serviceName);
                }
                else
                {
                    TraceBase<TraceStackModuleInfo>.ProgramFlow("<= ClientBase.End{0}", serviceName);
                }
            }

            if (TraceBase<TraceStackModuleInfo>.IncludeData)
            {
                // A null response is logged with an exception marker instead of header fields.
                if (response != null)
                {
                    TraceBase<TraceStackModuleInfo>.Data("-- ResponseHeader {{ RequestHandle={0} Timestamp={1:HH:mm:ss.fff} StatusCode={2} }}", response.ResponseHeader.RequestHandle, response.ResponseHeader.Timestamp.ToLocalTime(), response.ResponseHeader.ServiceResult);
                }
                else
                {
                    TraceBase<TraceStackModuleInfo>.Data("-- {0}.ResponseHeader {{ ***EXCEPTION*** }}", serviceName);
                }
            }
        }

        /// <summary>
        /// Validates the response header.
        /// </summary>
        /// <param name="header">The header.</param>
        protected static void ValidateResponse(ResponseHeader header)
        {
            if (header == null)
            {
                throw new StatusException(StatusCodes.BadUnknownResponse, "Null header in response.");
            }

            // Results that are not bad pass without error. A bad result is rethrown along with its
            // diagnostics and string table.
            if (StatusCode.IsBad(header.ServiceResult))
            {
                throw new StatusException(new StatusCode(header.ServiceResult, header.ServiceDiagnostics, header.StringTable));
            }
        }

        /// <summary>
        /// Determines whether [is transport channel required] [the specified endpoint].
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <returns>
        /// 	<c>true</c> if [is transport channel required] [the specified endpoint]; otherwise, <c>false</c>.
        /// </returns>
        protected static bool IsTransportChannelRequired(EndpointDescription endpoint)
        {
            bool isTransportChannelRequired = false;
            bool isUriMatch = false;

            // Throws UriFormatException before any profile check if EndpointUrl is not an absolute
            // URI.
            Uri url = new Uri(endpoint.EndpointUrl);

            // isUriMatch set to true means the scheme does not fit the profile, which leads to the
            // ArgumentException below.
            switch (endpoint.TransportProfileUri)
            {
                case Profiles.UaTcpTransport:
                {
                    // UA TCP needs the opc.tcp scheme and a transport channel.
                    if (url.Scheme != Utils.UriSchemeOpcTcp)
                    {
                        isUriMatch = true;
                    }

                    isTransportChannelRequired = true;
                    break;
                }

                // These four binary or mixed HTTP profiles accept http or https and need a
                // transport channel. For example, an https URL returns true, while an opc.tcp URL
                // throws.
                case "http://opcfoundation.org/UA-Profile/Transport/https-uabinary":
                case "http://opcfoundation.org/UA-Profile/Transport/https-uasoapxml-uabinary":
                case "http://opcfoundation.org/UA-Profile/Transport/https-uasoapxml":
                case "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary":
                {
                    if (url.Scheme != Utils.UriSchemeHttps && url.Scheme != Utils.UriSchemeHttp)
                    {
                        isUriMatch = true;
                    }

                    isTransportChannelRequired = true;
                    break;
                }

                // The XML-only SOAP profile accepts http or https but returns false, the only path
                // that does not need a transport channel.
                case "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml":
                {
                    if (url.Scheme != Utils.UriSchemeHttps && url.Scheme != Utils.UriSchemeHttp)
                    {
                        isUriMatch = true;
                    }

                    isTransportChannelRequired = false;
                    break;
                }

                // Any other profile URI throws, whatever the scheme is.
                default:
                {
                    isUriMatch = true;
                    break;
                }
            }

            if (isUriMatch)
            {
                throw new ArgumentException(String.Format(
                    "TransportProfileUri is not valid for URI scheme. (Scheme={0}/TransportProfileUri={1})",
                    url.Scheme,
                    endpoint.TransportProfileUri), "endpoint");
            }

            return isTransportChannelRequired;
        }

        /// <summary>
        /// Validates the response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="request">The request.</param>
        public static void ValidateResponse(IList response, IList request)
        {
            // Diagnostic arrays may be empty, so their size rule is checked in
            // ValidateDiagnosticInfos instead.
            if (response is DiagnosticInfoCollection)
            {
                throw new ArgumentException("Must call ValidateDiagnosticInfos() for DiagnosticInfoCollections.", "response");
            }

            // A null response counts as a size mismatch. For example, 3 requests with 2 results
            // throws BadUnexpectedError.
            if (response == null || response.Count != request.Count)
            {
                throw new StatusException(StatusCodes.BadUnexpectedError, "The server returned a result without the expected number of elements.");
            }
        }

        /// <summary>
        /// Validates the diagnostic infos.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="request">The request.</param>
        public static void ValidateDiagnosticInfos(DiagnosticInfoCollection response, IList request)
        {
            // A null or empty array means the server returned no diagnostics and is accepted.
            // Otherwise the sizes must match: with 3 requests, 0 or 3 entries pass, while 1 entry
            // throws.
            if (response != null && response.Count != 0 && response.Count != request.Count)
            {
                throw new StatusException(StatusCodes.BadUnexpectedError, "The server forgot to fill in the DiagnosticInfos array correctly when returning an operation level error.");
            }
        }
        #endregion
    }
}
