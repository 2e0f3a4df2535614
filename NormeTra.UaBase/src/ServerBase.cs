using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security;
using System.Text;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using System.Diagnostics.CodeAnalysis;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A server for OPC UA services. 
    /// Note: an UA server is a communication and/or discovery interface only, it does 
    /// not have anything to do with instance.
    /// </summary>
    [SuppressMessage("Microsoft.Security", "CA2004:RemoveCallsToGCKeepAlive")]
    [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
    [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Do not dispose licenses")]
    public class ServerBase : IServerBase, IDisposable
    {     
        #region Protected Members
        /// <summary>
        /// Starts in the BadServerHalted state, so ServerError reports a halted server until Start
        /// finishes without an exception.
        /// </summary>
        public ServerBase()
        {
            m_serverError = StatusCodes.BadServerHalted;
            m_listeners = new List<ITransportListener>();

            // m_application is still null here, so only the server SDK check in FindSdkLicense
            // applies; the product URI restriction is checked again from Start. A license without
            // server SDK rights already makes the constructor throw.
            FindSdkLicense();

            // One session endpoint is shared by every IncomingRequest built in
            // Listener_MessageReceived, and all of them hand their requests to it.
            m_endpoint = new SessionEndpoint(this);
        }

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Dispose(true) already released everything, so the runtime need not call a finalizer
            // for this instance.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Frees any unmanaged resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the managed path does work; a call with false releases nothing.
            if (disposing)
            {
                // shutdown active listeners.
                if (m_listeners != null)
                {
                    // Unlike Stop, listeners are only disposed here and not closed first.
                    for (int ii = 0; ii < m_listeners.Count; ii++)
                    {
                        m_listeners[ii].Dispose();
                    }

                    m_listeners.Clear();
                }
                
                ApplicationThreadPool threadPool = m_threadPool;
                // The field is cleared before disposal, so the ThreadPool property no longer hands
                // out a pool that is being released.
                m_threadPool = null;
                
                // cleanup the request queue.
                if (threadPool != null)
                {
                    // A pool taken from the application's own ThreadPool in InitializeRequestQueue
                    // belongs to the application and stays running; only a pool this server
                    // created, or any pool when no application is set, is disposed.
                    if (Application == null || !Object.ReferenceEquals(threadPool, Application.ThreadPool))
                    {
                        threadPool.Dispose();
                    }
                }
            }
        }
        #endregion

        #region IServerBase Members

        /// <summary>
        /// Gets the configuration associated with the server instance.
        /// </summary>
        public ApplicationInstanceBase Application
        {
            get { return m_application; }
        }

        /// <summary>
        /// Gets the context used when marshalling messages sent to or received from the server.
        /// </summary>
        /// <value>The context used when marshalling messages received from or transmitted to.</value>
        public MessageContext MessageContext
        {
            // Set in Start from the application's server message context and null before that;
            // CreateListener copies its namespace URIs into each listener's own context.
            get { return m_messageContext; }
        }

        /// <summary>
        /// Gets the OPC UA 
        /// Threadpool started by the OPC UA Server 
        /// </summary>
        public ApplicationThreadPool ThreadPool
        {
            // Either the application's own pool or one built by InitializeRequestQueue; null
            // before Start and after Dispose.
            get { return m_threadPool; }
        }

        /// <summary>
        /// Gets the error state of the server.
        /// </summary>
        public StatusCode ServerError
        { 
            // BadServerHalted until Start completes, Good afterwards; Stop replaces it with the
            // status of any exception thrown by OnServerStopping.
            get { return m_serverError; }
        }

        /// <summary>
        /// Schedules a thread to dispatch the incoming message.
        /// </summary>
        public void ScheduleIncomingRequest(IEndpointIncomingRequest request)
        {
            // reload the license when a session is created.
            if (request.Request is CreateSessionRequest)
            {
                // The license is looked up again for every new session, so the check below uses
                // the current result of the license manager rather than the one found at start.
                FindSdkLicense();
            }

            // check if there is a valid license.
            if (m_license == null || m_license.IsTrial || (m_license.ExpiryDate != DateTime.MinValue && m_license.ExpiryDate < DateTime.UtcNow))
            {
                // The license counts as unusable when none was found, it is a trial, or its expiry
                // date is set (not MinValue) and lies in the past. Even then requests are served
                // while the process is younger than 60 minutes. Example: process started at 10:00
                // UTC; at 10:59 the request passes, at 11:01 the sum 11:00 is earlier than now and
                // the request is refused.
                using (Process process = Process.GetCurrentProcess())
                {
                    // Converted to UTC so it compares correctly with DateTime.UtcNow.
                    DateTime startTime = process.StartTime.ToUniversalTime();

                    if (startTime.AddMinutes(60) < DateTime.UtcNow)
                    {
                        // The suffix added below names which of the three license conditions
                        // failed.
                        string message = "Time trial has ended ";

                        if (m_license == null)
                        {
                            message += "(No license found).";
                        }
                        else if (m_license.IsTrial)
                        {
                            message += "(Trial license added).";
                        }
                        else
                        {
                            message += " (License expired).";
                        }

                        // The exception reaches the caller and the request is never dispatched.
                        throw new ApplicationLicenseException(message);
                    }
                }
            }

            // Only requests that passed the license gate reach the thread pool.
            DispatchRequest(request);
        }

        /// <summary>
        /// Looks up the same license identifier as FindSdkLicense but returns it as is, without the
        /// server SDK or product URI checks and without storing it in m_license.
        /// </summary>
        public ApplicationLicense GetProductLicense()
        {
            return ApplicationLicenseManager.FindLicense("<LICENSE_ID>");
        }

        /// <summary>
        /// Starts the server instance.
        /// </summary>
        public virtual void Start(ApplicationInstanceBase application)
        {
            // Entry and exit traces are paired through the finally block, so the exit trace is
            // written even when Start throws.
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> ServerBase.Start");
            }

            // Steps run in a fixed order: configuration saved, thread pool ready, license checked,
            // OnServerStarting, InitializeServices (which opens the listeners), then
            // StartApplication. ServerError becomes Good only if all of them return; any exception
            // leaves it at its earlier value, BadServerHalted on a first start.
            try
            {   
                if (application == null)
	            {
                    throw new ArgumentNullException(nameof(application));
	            }

                // At least one endpoint is required; the discovery fallback in
                // Listener_MessageReceived reads Application.Endpoints[0] and relies on this.
                if (application.Endpoints == null || application.Endpoints.Count == 0)
                {
                    throw new ArgumentException("Server configuration does not have any endpoints defined.", nameof(application));
                }

                // save the configuration.
                m_application = application;
                // Must be set before InitializeServices, because CreateListener copies the
                // namespace URIs of this context into every listener.
                m_messageContext = application.GetServerMessageContext();

                // initialize the request queue.
                InitializeRequestQueue(application);

                // With m_application now set, FindSdkLicense can compare a product URI restriction
                // in the license with Application.ProductUri; a mismatch throws here, before any
                // listener is opened.
                FindSdkLicense();

                // perform any custom processing.
                OnServerStarting(application);

                // initialize the server before starting the listener. 
                InitializeServices(application);

                // start application.
                StartApplication(application);
                                
                // all done.
                m_serverError = StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= ServerBase.Start");
                }
            }
        }

        /// <summary>
        /// Stops the server instance.
        /// </summary>
        public virtual void Stop()
        {
            if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceStackModuleInfo>.InterfaceCall("=> ServerBase.Stop");
            }

            // Stop reads m_application.Endpoints, so it relies on Start having set m_application.
            try
            {
                // perform any custom processing.
                try
                {
                    // An exception from the subclass hook is kept in ServerError and not rethrown,
                    // so the listeners are still closed below.
                    OnServerStopping();
                }
                catch (Exception e)
                {
                    m_serverError = new StatusCode(e);
                }

                // close all listeners.
                List<ITransportListener> listeners = m_listeners;
                if (listeners != null)
                {
                    // Each listener is closed and disposed inside its own try, so a failure is
                    // logged and the remaining listeners still close.
                    for (int ii = 0; ii < listeners.Count; ii++)
                    {
                        try
                        {
                            listeners[ii].Close();
                            listeners[ii].Dispose();
                        }
                        catch (Exception e)
                        {
                            TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error closing a listener. {0}", listeners[ii].GetType().FullName);
                        }
                    }

                    // The list is emptied so a later Dispose finds no listener left to release.
                    listeners.Clear();
                }

                if (m_application.Endpoints != null)
                {
                    foreach (EndpointDescription description in m_application.Endpoints)
                    {
                        // Every configured endpoint is marked BadShutdown, replacing the Good or
                        // error status CreateListener set when it opened the listeners.
                        m_application.SetEndpointStatus(description, StatusCodes.BadShutdown);
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceStackModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceStackModuleInfo>.InterfaceCall("<= ServerBase.Stop");
                }
            }
        }
        #endregion


        #region Protected Members

        /// <summary>
        /// Initializes the queue used to process incoming requests.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1821:RemoveEmptyFinalizers", Justification = "By design")]
        protected void InitializeRequestQueue(ApplicationInstanceBase configuration)
        {
            // check if the application has a specific threadpool.
            if (configuration.ThreadPool != null)
            {
                // An application-supplied pool is used as is, with no sizing applied; Dispose
                // leaves it running.
                m_threadPool = configuration.ThreadPool;
                return;
            }

            // Defaults used when no thread pool settings are configured or a setting is zero.
            uint minThreadCount = 10;
            uint maxRequestCount = 65536;

            // ApplicationSettings may be absent, in which case both defaults stay.
            ThreadPoolSettings threadPoolSettings = (configuration.ApplicationSettings == null) ? null : configuration.ApplicationSettings.ThreadPoolSettings;

            if (threadPoolSettings != null)
            {
                // Zero keeps the default of 10; other values are raised to at least 10. Example: 4
                // gives 10, 25 gives 25, 0 gives 10.
                minThreadCount = (threadPoolSettings.MinThreadCount != 0) ? //NOSONAR
                    Math.Max(threadPoolSettings.MinThreadCount, 10u) : minThreadCount;

                // Zero keeps the default of 65536; other values are raised to at least 128.
                // Example: 50 gives 128, 1000 gives 1000.
                maxRequestCount = (threadPoolSettings.MaxRequestCount != 0) ? //NOSONAR
                    Math.Max(threadPoolSettings.MaxRequestCount, 128u) : maxRequestCount;
            }

            // Any pool still held from an earlier call is disposed before it is replaced.
            if (m_threadPool != null)
            {
                m_threadPool.Dispose();
            }

            m_threadPool = new ApplicationThreadPool((int)minThreadCount, (int)maxRequestCount);
            // The pool is named after the application.
            m_threadPool.PoolName = configuration.ApplicationName;
        }

        /// <summary>
        /// Queues a call to a threadpool thread which invokes the specified callback.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void RunInThreadPool(ThreadPoolEventHandler callback, object request)
        {
            // Uses the same pool as incoming requests, so it works only after Start has set
            // m_threadPool.
            m_threadPool.Queue(request, callback);
        }        
        
        /// <summary>
        /// Gets the security provider.
        /// </summary>
        public ISecurityProvider SecurityProvider => m_application.SecurityProvider;

        /// <summary>
        /// Gets the transport listeners.
        /// </summary>
        protected IEnumerable<ITransportListener> TransportListeners => m_listeners;

        /// <summary>
        /// Finds the none endpoint.
        /// </summary>
        private EndpointDescription FindNoneEndpoint(ITransportListenerMessage message)
        {
            // Only unsecured messages may be matched here; callers check SecurityMode first.
            if (message.SecurityMode != MessageSecurityMode.None)
            {
                throw new ArgumentException("message.SecurityMode != MessageSecurityMode.None");
            }

            EndpointDescription match = null;

            // The first endpoint in configuration order wins. A match needs no security, a
            // security policy URI equal to the message's security profile URI and an equal
            // transport profile URI; null is returned when nothing matches.
            foreach (EndpointDescription description in Application.Endpoints)
            {
                // find endpoint that supports no security and the correct profile uris.
                if (MessageSecurityMode.None != description.SecurityMode)
                {
                    continue;
                }

                if (message.SecurityProfileUri != description.SecurityPolicyUri)
                {
                    continue;
                }

                if (message.TransportProfileUri != description.TransportProfileUri)
                {
                    continue;
                }

                // found a match.
                match = description;
                break;
            }

            return match;
        }

        /// <summary>
        /// Called when a message is received.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is logged to the console.")]
        private void Listener_MessageReceived(object sender, TransportMessageEventArgs e)
        {
            // Runs for every message a listener receives. Every failure in the try, including
            // lookup and license failures, is turned into a ServiceFault in the catch, so the
            // client receives a response instead of the exception leaving the event handler.
            ITransportListenerMessage message = e.Message;

            try
            {
                if (message.SecurityMode == MessageSecurityMode.None)
                {
                    // Secured messages skip this check. The matched description only decides
                    // whether an unsecured message is accepted; the channel context below is built
                    // from message.EndpointDescription.
                    EndpointDescription description = FindNoneEndpoint(message);

                    // get the descriptions that are used when no security is in effect.
                    if (description == null)
                    {
                        // FindServers and GetEndpoints requests are still accepted without a
                        // matching unsecured endpoint by taking the first configured endpoint, so
                        // these two requests can be served over an unsecured channel even when
                        // every endpoint requires security.
                        if (e.Message.Request.TypeId == DataTypeIds.FindServersRequest || e.Message.Request.TypeId == DataTypeIds.GetEndpointsRequest)
                        {
                            description = Application.Endpoints[0];
                        }
                    }

                    // ignore messages when no endpoint is found (can happen during a reconnect or a security change).
                    if (description == null)
                    {
                        // Other unsecured requests with no matching endpoint are logged and
                        // rejected with BadNotSupported, which the catch below sends back as a
                        // fault.
                        TraceBase<TraceStackModuleInfo>.Warning("Ignoring messages because no endpoint found. EndpointUrl={0}", message.EndpointUrl);

                        // return fault for the request.
                        throw new StatusException(StatusCodes.BadNotSupported, "Request cannot be processed on this channel.");
                    }
                }

                // create context for incoming request.
                SecureChannelContext context = new SecureChannelContext(
                    message.SecureChannelId,
                    message.EndpointDescription,
                    message.LocalCertificate,
                    message.RemoteCertificate,
                    message.Encoding);

                // create object that allows service handler to result response.
                IncomingRequest incoming = new IncomingRequest(m_endpoint, context, message);

                // reload the license when a session is created.
                if (DataTypes.CreateSessionRequest.Equals(message.Request.TypeId.Identifier))
                {
                    // Same license refresh as ScheduleIncomingRequest, here detected by comparing
                    // the request's type id identifier.
                    FindSdkLicense();
                }

                // Check if there is a valid license
                if (m_license == null || m_license.IsTrial || (m_license.ExpiryDate != DateTime.MinValue && m_license.ExpiryDate < DateTime.UtcNow))
                {
                    // Same rule as ScheduleIncomingRequest: without a usable license, requests are
                    // served only during the first 60 minutes after process start.
                    using (Process process = Process.GetCurrentProcess())
                    {
                        DateTime startTime = process.StartTime.ToUniversalTime();

                        if (startTime.AddMinutes(60) < DateTime.UtcNow)
                        {
                            // Thrown inside the try, so the client gets a ServiceFault carrying
                            // this exception and the request is not dispatched.
                            throw new ApplicationLicenseException("Time trial has ended.");
                        }
                    }
                }

                // dispatch the request.
                DispatchRequest(incoming);
            }
            catch (Exception exception)
            {
                // Builds the fault from the original request and the exception and completes the
                // transport message with it, so exceptions from DispatchRequest are answered the
                // same way.
                ServiceFault response = EndpointBase.CreateFault(message.Request, exception);
                message.ProcessingComplete(response);
            }
        }

        /// <summary>
        /// Object that is used to encapsulate incoming request.
        /// </summary>
        protected class IncomingRequest : IEndpointIncomingRequest
        {
            /// <summary>
            /// The transport message the response is handed back to once processing ends.
            /// </summary>
            private readonly ITransportListenerMessage m_message;
            private readonly SessionEndpoint m_endpoint;

            /// <summary>
            /// The context records the secure channel id, endpoint description, both certificates
            /// and the encoding of the received message.
            /// </summary>
            public IncomingRequest(SessionEndpoint endpoint, SecureChannelContext context, ITransportListenerMessage message)
            {
                SecureChannelContext = context;
                m_endpoint = endpoint;
                m_message = message;
            }

            public SecureChannelContext SecureChannelContext { get; private set; }

            /// <summary>
            /// Gets or sets the response.
            /// </summary>
            public IServiceResponse Response { get; set; }

            /// <summary>
            /// The request is read from the transport message on each access.
            /// </summary>
            public IServiceRequest Request
            {
                get { return m_message.Request; }
            }

            /// <summary>
            /// Runs on a pool worker via OnProcessRequest and ProcessRequest. Whatever happens,
            /// OperationCompleted is called once here, with either the service response, a fault
            /// built from a Bad result, or a fault built from an exception.
            /// </summary>
            public void CallSynchronously()
            {
                IServiceResponse response = null;
                try
                {
                    response = m_endpoint.ProcessRequest(Request, SecureChannelContext);
                    // A Bad service result is answered as a ServiceFault that keeps the original
                    // response header, so its status and request handle still reach the client. A
                    // null response throws here and is answered with a fault by the catch.
                    if (response.ResponseHeader.ServiceResult.IsBad())
                    {
                        response = new ServiceFault { ResponseHeader = response.ResponseHeader };
                    }
                }
                catch (Exception e)
                {
                    response = EndpointBase.CreateFault(Request, e);
                }

                // The status passed is always Good; failures are carried inside the response
                // itself.
                OperationCompleted(response, StatusCodes.Good);
            }

            /// <summary>
            /// Signals the hosting process that the request has completed.
            /// </summary>
            /// <param name="response">The response.</param>
            /// <param name="error">The error encountered while processing the request.</param>
            public void OperationCompleted(IServiceResponse response, StatusCode error)
            {
                // The response goes back to the transport before it is stored in Response.
                m_message.ProcessingComplete(response);
                Response = response;
            }
        }
        
        /// <summary>
        /// Dispatches the request to a worker thread in the request pool.
        /// </summary>
        protected virtual void DispatchRequest(IEndpointIncomingRequest request)
        {
            // Both entry points, Listener_MessageReceived and ScheduleIncomingRequest, end here;
            // OnProcessRequest runs later on a pool thread. Subclasses may override to process
            // requests another way.
            m_threadPool.Queue(request, OnProcessRequest);
        }

        /// <summary>
        /// Called when a request is removed from the queue.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Exception is logged to the console.")]
        private void OnProcessRequest(object request, StatusCode error)
        {
            try
            {
                IEndpointIncomingRequest incomingRequest = request as IEndpointIncomingRequest;

                // When the pool reports a Bad status for the queued item, the request is completed
                // with no response and BadTooManyOperations instead of being processed.
                if (StatusCode.IsBad(error))
                {
                    // return error.
                    incomingRequest.OperationCompleted(null, StatusCodes.BadTooManyOperations);
                    return;
                }

                // process request.
                ProcessRequest(incomingRequest);
            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown, so they do not escape into the pool's
                // worker thread.
                TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error processing incoming request.");
            }
        }

        /// <summary>
        /// Processes the request.
        /// </summary>
        protected virtual void ProcessRequest(IEndpointIncomingRequest request)
        {   
            // Processing happens on the current pool thread and blocks it until the response has
            // been handed back.
            request.CallSynchronously();
        }

        /// <summary>
        /// Creates a listener with the provided endpoint descriptions.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Error saved so that other processing will not be affected.")]
        protected void CreateListener(ApplicationInstanceBase application)
        {
            Dictionary<Uri, EndpointDescriptionCollection> listeners = new Dictionary<Uri, EndpointDescriptionCollection>();
            Dictionary<Uri, IList<OutgoingReverseConnectionConfiguration>> reverseConnects = new Dictionary<Uri, IList<OutgoingReverseConnectionConfiguration>>();

            foreach (EndpointDescription description in application.Endpoints)
            {
                // build endpoint url with the path.
                UriBuilder url = new UriBuilder(description.EndpointUrl);
                // The query part would otherwise make equal addresses produce different keys.
                url.Query = null;

                // check for endpoint restricted to a specific network interface.
                UaSchema.EndpointConfiguration endpointConfiguration = description.UserData as UaSchema.EndpointConfiguration;

                if (endpointConfiguration != null && !string.IsNullOrEmpty(endpointConfiguration.NetworkInterface))
                {
                    // A configured network interface replaces the host, so the same URL bound to
                    // different interfaces produces separate listeners.
                    url.Host = endpointConfiguration.NetworkInterface;
                }

                if (endpointConfiguration != null && endpointConfiguration.OutgoingReverseConnections != null)
                {
                    // Only the first endpoint with reverse connections for a URL counts; lists on
                    // later endpoints with the same key are not used.
                    if (!reverseConnects.ContainsKey(url.Uri))
                    {
                        reverseConnects[url.Uri] = endpointConfiguration.OutgoingReverseConnections;
                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info($"ReverseConnectUrl {endpointConfiguration.EndpointUrl} for Endpoint {url.Uri} configured.");
                            for (int i = 0; i < endpointConfiguration.OutgoingReverseConnections.Length; ++i)
                            {
                                TraceBase<TraceStackModuleInfo>.Info($"  OutgoingReverseConnections[{i}]");
                                TraceBase<TraceStackModuleInfo>.Info($"    RemoteClientUrl = {endpointConfiguration.OutgoingReverseConnections[i].RemoteClientUrl}");
                                TraceBase<TraceStackModuleInfo>.Info($"    ConnectCount = {endpointConfiguration.OutgoingReverseConnections[i].ConnectCount}");
                                TraceBase<TraceStackModuleInfo>.Info($"    ConnectRetryInterval = {endpointConfiguration.OutgoingReverseConnections[i].ConnectRetryInterval}");
                            }
                        }
                    }
                }

                // create a listener for the endpoints.
                EndpointDescriptionCollection endpoints = null;

                // Creates the group on first sight of a URL, then appends every description with
                // that key.
                if (!listeners.TryGetValue(url.Uri, out endpoints))
                {   
                    listeners[url.Uri] = endpoints = new EndpointDescriptionCollection();
                }

                endpoints.Add(description);
            }

            // create listeners.
            if (listeners.Count == 0)
            {
                // With no endpoints, no listener is created and nothing is added to m_listeners.
                return;
            }

            foreach (KeyValuePair<Uri, EndpointDescriptionCollection> entry in listeners)
            {
                // Status is tracked per URL, so a failure opening one listener affects only its
                // own endpoints and the loop continues with the others.
                StatusCode error = StatusCodes.Good;
                EndpointDescriptionCollection endpoints = entry.Value;

                try
                {
                    // Each listener gets its own context that shares the server context's
                    // namespace URIs and adds the application URI to the server URIs.
                    MessageContext context = new MessageContext(application.DefaultEndpointConfiguration);
                    context.NamespaceUris = MessageContext.NamespaceUris;
                    context.ServerUris.Add(application.ApplicationUri);
                    context.Factory = application.KnownTypeFactory;
                    
                    // The listener type is fixed to UaTcpTransportListener; the first
                    // description's transport profile only feeds the protocol factory's listener
                    // settings.
                    string transportProfileUri = endpoints[0].TransportProfileUri;
                    ITransportListener listener = new UaTcpTransportListener();

                    IProtocolFactory protocolFactory = application.ProtocolFactory;

                    // The endpoint configuration is cloned, so the MaxChannelCount change below
                    // affects only this listener and not the application's default.
                    TransportListenerSettings listenerSettings = new TransportListenerSettings
                    {
                        ProtocolFactory = protocolFactory,
                        ProtocolSettings = protocolFactory.CreateListenerSettings(application, transportProfileUri, entry.Key),
                        SecurityProvider = application.SecurityProvider,
                        CertificateValidator = application.CertificateValidator,
                        Descriptions = entry.Value,
                        Configuration = (EndpointConfiguration) application.DefaultEndpointConfiguration.Clone(),
                        DisableIncludeChains = false,
                        MessageContext = context
                    };
                    
                    // Listener-wide settings come from the first description's configuration only;
                    // the same settings on later descriptions in the group are not applied.
                    bool firstDescription = true;
                    // Certificates are deduplicated by thumbprint. Example: three endpoints, two
                    // using the application certificate and one its own, give two server
                    // certificates.
                    HashSet<string> certificateThumbprints = new HashSet<string>();
                    List<ICertificate> serverCertificates = new List<ICertificate>();
                    foreach (EndpointDescription description in endpoints)
                    {
                        // get endpoint configuration with overrides.
                        UaSchema.EndpointConfiguration endpointConfiguration = description.UserData as UaSchema.EndpointConfiguration;
                        // The application certificate is used unless the endpoint configuration
                        // sets its own.
                        ICertificate serverCertificate = application.ApplicationCertificate;
                        
                        if (endpointConfiguration != null && endpointConfiguration.Certificate != null)
                        {
                            serverCertificate = endpointConfiguration.Certificate;
                        }
                        
                        // Collect required server certificates. Adding them here instead of using always the same
                        // (application.ApplicationCertificate) to support individual certificates per endpoint
                        if (serverCertificate != null && !certificateThumbprints.Contains(serverCertificate.Thumbprint))
                        {
                            certificateThumbprints.Add(serverCertificate.Thumbprint);
                            serverCertificates.Add(serverCertificate);
                        }

                        // Set global configuration settings, e.g. shared by all endpoints.
                        if (firstDescription)
                        {
                            if (endpointConfiguration != null)
                            {
                                listenerSettings.DisableIncludeChains = endpointConfiguration.DisableIncludeChains;
                                if (endpointConfiguration.CertificateValidator != null)
                                {
                                    listenerSettings.CertificateValidator = endpointConfiguration.CertificateValidator; //NOSONAR
                                }
                                // A maximum of zero keeps the channel count of the cloned default
                                // configuration.
                                if (endpointConfiguration.MaxSecureChannelCount > 0)
                                {
                                    listenerSettings.Configuration.MaxChannelCount = (int) endpointConfiguration.MaxSecureChannelCount; //NOSONAR
                                }
                            }

                            firstDescription = false;
                        }

                        // always include the serverCertificate.
                        byte[] serverCertificateBlob = description.ServerCertificate;

                        // Issuers are loaded only for a CA-signed certificate that has none yet.
                        // Once loaded, Issuers is no longer empty, so later descriptions sharing
                        // that certificate do not add the chain again.
                        if (serverCertificateBlob != null && serverCertificate != null && !serverCertificate.IsSelfSigned && serverCertificate.Issuers.Count == 0)
                        {
                            // optionally disable including the cert chain (before revision 1.03.154)
                            if (endpointConfiguration == null || !endpointConfiguration.DisableIncludeChains)
                            {
                                // load issuers.
                                ICertificate[] issuers = SecurityUtils.LoadCertificateChain(serverCertificateBlob);
                                // A null result from loading the chain leaves the issuer list
                                // unchanged.
                                if (issuers != null)
                                {
                                    foreach (ICertificate issuer in issuers)
                                    {
                                        serverCertificate.Issuers.Add(issuer);
                                    }
                                }
                            }
                        }
                    }

                    // add server certificates
                    listenerSettings.ServerCertificates = serverCertificates;

                    // The handler is attached before Open, so messages the listener raises once
                    // open reach Listener_MessageReceived.
                    listener.MessageReceived += Listener_MessageReceived;
                    listener.Open(entry.Key, listenerSettings);

                    IList<OutgoingReverseConnectionConfiguration> reverseConnections;

                    // Reverse connections are keyed by the same query-free URL as the listener
                    // groups.
                    if (reverseConnects.TryGetValue(entry.Key, out reverseConnections))
                    {
                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info($"{reverseConnections.Count} configured reverse connection(s) for {entry.Key} found");
                        }

                        // Open and close events of reverse connections go to the virtual hooks
                        // below.
                        listener.OutgoingReverseConnectionOpened += OnOutgoingReverseConnectionOpened;
                        listener.OutgoingReverseConnectionClosed += OnOutgoingReverseConnectionClosed;

                        foreach (OutgoingReverseConnectionConfiguration conf in reverseConnections)
                        {
                            // A ConnectCount of 0 becomes 2, other values are kept. Example: 0
                            // gives 2, 1 gives 1, 5 gives 5; the retry interval is passed on as
                            // the retry timeout.
                            listener.OpenReverseConnect(new ReverseConnectionSettings
                            {
                                RemoteEndpointUrl = conf.RemoteClientUrl,
                                LocalServerUri = Application.ApplicationUri,
                                LocalEndpointUrl = entry.Key.ToString(),
                                RetryTimeout = (int)conf.ConnectRetryInterval,
                                ConnectionCount = (int)(conf.ConnectCount < 1U ? 2U : conf.ConnectCount)
                            });
                        }
                    }
                    else
                    {
                        if (TraceBase<TraceStackModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceStackModuleInfo>.Info($"No configured reverse connections for {entry.Key} found");
                        }
                    }

                    // save listener.
                    m_listeners.Add(listener);
                }
                catch (Exception e)
                {
                    // If anything above throws, the listener is not added to m_listeners and its
                    // endpoints receive this status.
                    error = new StatusCode(e);
                }

                // update status
                foreach (EndpointDescription description in endpoints)
                {
                    // Every endpoint of the group gets Good or the same failure status.
                    application.SetEndpointStatus(description, error);
                }
            }
        }

        /// <summary>
        /// Empty hooks; subclasses override them to observe reverse connections being closed or
        /// opened.
        /// </summary>
        protected virtual void OnOutgoingReverseConnectionClosed(object sender, OutgoingReverseConnectionUpdateEventArgs e) { }
        protected virtual void OnOutgoingReverseConnectionOpened(object sender, OutgoingReverseConnectionUpdateEventArgs e) { }

        /// <summary>
        /// Verifies that the request header is valid.
        /// </summary>
        protected virtual void ValidateRequest(RequestHeader requestHeader)
        {
            // Only a missing header is rejected here.
            if (requestHeader == null)
            {
                throw new StatusException(StatusCodes.BadRequestHeaderInvalid);
            }
        }

        /// <summary>
        /// Creates a response header for request.
        /// </summary>
        protected virtual ResponseHeader CreateResponse(RequestHeader requestHeader, uint statusCode)
        {
            // A Bad status code is thrown as a StatusException instead of being returned in a
            // header.
            if (StatusCode.IsBad(statusCode))
            {
                throw new StatusException(statusCode);
            }

            // Uses the current UTC time and echoes the request handle, so requestHeader must not
            // be null.
            ResponseHeader header = new ResponseHeader
            {
                Timestamp = DateTime.UtcNow,
                RequestHandle = requestHeader.RequestHandle
            };

            return header;
        }

        /// <summary>
        /// Called when updates to the configuration occur in a thread safe manner.
        /// </summary>
        protected virtual void OnUpdateConfiguration(ApplicationInstanceBase configuration)
        {   
        }

        /// <summary>
        /// Called when the server starts but before it iniitializes its services.
        /// </summary>
        protected virtual void OnServerStarting(ApplicationInstanceBase configuration)
        {
        }

        /// <summary>
        /// Initializes the services.
        /// </summary>
        protected virtual void InitializeServices(ApplicationInstanceBase application)
        {
            CreateListener(application);
        }

        /// <summary>
        /// Called when the server is started.
        /// </summary>
        protected virtual void StartApplication(ApplicationInstanceBase configuration)
        {
        }

        /// <summary>
        /// Called when the server is stopped.
        /// </summary>
        protected virtual void OnServerStopping()
        {
        }

        /// <summary>
        /// Returns the normalized host name. This is the capitalized host name. 
        /// If the host name is a alias "localhost" or a network address that 
        /// matches the local machine the DNS host name is returned.
        /// </summary>
        protected string NormalizeHostname(string hostname)
        {
            string dnsHostName = Dns.GetHostName();

            if (SecurityUtils.AreDomainsEqual(hostname, "localhost"))
            {
                return dnsHostName.ToUpper();
            }

            IPAddress address = null;

            if (IPAddress.TryParse(hostname, out address))
            {
                if (IPAddress.IsLoopback(address))
                {
                    return dnsHostName.ToUpper();
                }

                // The machine's addresses are resolved from its own host name and compared one by
                // one with the literal.
                foreach (IPAddress nic in Dns.GetHostAddresses(Dns.GetHostName()))
                {
                    if (nic.Equals(address))
                    {
                        return dnsHostName.ToUpper();
                    }
                }

                // A foreign IP literal is returned as is, uppercased, without a name lookup.
                return hostname.ToUpper();
            }

            // A non-IP name is compared against the aliases of the local host entry.
            IPHostEntry host = Dns.GetHostEntry(dnsHostName);

            for (int ii = 0; ii < host.Aliases.Length; ii++)
            {
                if (SecurityUtils.AreDomainsEqual(hostname, host.Aliases[ii]))
                {
                    return dnsHostName.ToUpper();
                }
            }

            return hostname.ToUpper();
        } 


        /// <summary>
        /// Appends the discovery path to discovery URLs that use a SOAP/HTTP transport profile.
        /// </summary>
        private string GetDiscoveryUrl(Uri clientUrl, string discoveryUrl)
        {
            // The input is returned unchanged unless it equals one of the two SOAP/HTTP transport
            // profile strings below, in which case /discovery is appended unless it already ends
            // in discovery.
            string result = discoveryUrl;

            if (result == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml" ||
                result == "http://opcfoundation.org/UA-Profile/Transport/soaphttp-wssc-uaxml-uabinary")
            {
                if (!result.EndsWith("discovery", StringComparison.Ordinal) && !result.EndsWith("discovery/", StringComparison.Ordinal))
                {
                    result += "/discovery";
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the application description that matches the client url.
        /// </summary>
        protected ApplicationDescription GetApplicationDescription(Uri clientUrl, ApplicationDescription description, LocalizedText applicationName)
        {
            // check the product uri.
            ApplicationLicenseManager.CheckProductUri(description);

            // determine wether the client is running localy.
            bool useNumericIp = true;

            // Without a client URL, useNumericIp stays true and every well-formed discovery URL is
            // returned unchanged. With one, it is true only when some discovery URL matches the
            // client's scheme and port.
            if (clientUrl != null)
            {
                useNumericIp = false;

                foreach (string discoveryUrl in description.DiscoveryUrls)
                {
                    // Discovery URLs that are not absolute and well formed are ignored both here
                    // and in the output.
                    if (Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
                    {
                        Uri serverUrl = new Uri(discoveryUrl);

                        if (serverUrl.Scheme == clientUrl.Scheme)
                        {
                            if (serverUrl.Port == clientUrl.Port)
                            {
                                useNumericIp = true;
                                break;
                            }
                        }
                    }
                }
            }

            // construct the application description based on the client's request.
            string localHostName = Dns.GetHostName().ToUpperInvariant();

            StringCollection discoveryUrls = new StringCollection();

            foreach (string discoveryUrl in description.DiscoveryUrls)
            {
                if (Uri.IsWellFormedUriString(discoveryUrl, UriKind.Absolute))
                {
                    UriBuilder builder = new UriBuilder(discoveryUrl);

                    // skip URLs that use a different transport than the client's.
                    if (!useNumericIp && clientUrl != null)
                    {
                        if (builder.Scheme != clientUrl.Scheme)
                        {
                            continue;
                        }
                    }

                    // ensure only URLs that the client can access are returned (NAT could mean the server is multi-homed).
                    if (clientUrl != null)
                    {
                        if (builder.Host == "localhost" || builder.Host.ToUpperInvariant() == localHostName)
                        {
                            builder.Host = clientUrl.Host;
                        }
                    }

                    // The URL from the builder is added, so the host change made above is
                    // included in the result.
                    discoveryUrls.Add(builder.ToString());
                }
            }

            // A new description is built, so the caller's description is left unchanged.
            ApplicationDescription copy = new ApplicationDescription();
            copy.ApplicationName = applicationName;
            copy.ApplicationUri = description.ApplicationUri;
            copy.ApplicationType = description.ApplicationType;
            copy.ProductUri = description.ProductUri;
            copy.GatewayServerUri = description.DiscoveryProfileUri;
            copy.DiscoveryUrls = discoveryUrls;

            // set the application name.
            if (!LocalizedText.IsNullOrEmpty(applicationName))
            {
                copy.ApplicationName = applicationName;
            }

            // done.
            return copy;
        }

        /// <summary>
        /// Get the endpoint descriptions for the server.
        /// </summary>
        protected EndpointDescriptionCollection GetEndpointDescriptions(Uri clientUrl, ApplicationDescription application)
        {
            // Every configured endpoint whose URL is absolute and well formed is returned; others
            // are skipped.
            EndpointDescriptionCollection endpoints = new EndpointDescriptionCollection();

            foreach (EndpointDescription endpoint in Application.Endpoints)
            {
                if (Uri.IsWellFormedUriString(endpoint.EndpointUrl, UriKind.Absolute))
                {
                    endpoints.Add(endpoint);
                }
            }

            return endpoints;
        }
        #endregion

        #region Server License

        internal virtual void FindSdkLicense()
        {
            // A missing license is allowed here and handled by the 60-minute rule. m_license is
            // assigned before the checks, so it keeps the license even when a check below throws.
            m_license = ApplicationLicenseManager.FindLicense("<LICENSE_ID>");

            if (m_license != null && !m_license.ServerSDK)
            {
                // A license that exists but lacks server SDK rights is rejected outright.
                throw new ApplicationLicenseException("License is not enabled for server side SDK.");
            }

            if (m_license != null && !string.IsNullOrEmpty(m_license.ProductUriServer))
            {
                // A product URI restriction is checked only once Start has set Application; before
                // that it passes.
                if (Application != null)
                {
                    if (m_license.ProductUriServer != Application.ProductUri)
                    {
                        throw new ApplicationLicenseException("License is restricted to the Product URI '" + m_license.ProductUriServer + "'.");
                    }
                }
            }
        }

        #endregion
               
        #region Protected Members

        /// <summary>
        /// Set in Start; CreateListener copies its namespace URIs.
        /// </summary>
        protected MessageContext m_messageContext;
        /// <summary>
        /// Read through ServerError.
        /// </summary>
        private StatusCode m_serverError;
        protected ApplicationInstanceBase m_application;
        /// <summary>
        /// Holds only listeners that opened without an exception; Stop and Dispose empty it.
        /// </summary>
        protected List<ITransportListener> m_listeners;
        /// <summary>
        /// Created or taken from the application in InitializeRequestQueue; cleared in Dispose.
        /// </summary>
        private ApplicationThreadPool m_threadPool;
        /// <summary>
        /// The result of the most recent FindSdkLicense call, read by both license checks.
        /// </summary>
        protected ApplicationLicense m_license;
        /// <summary>
        /// The shared endpoint that processes the request of every IncomingRequest.
        /// </summary>
        private readonly SessionEndpoint m_endpoint;

        [SecurityCritical]
        private readonly ApplicationLicense m_unusedLicense = new ApplicationLicense();

        #endregion
    }
}
