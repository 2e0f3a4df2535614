/*
 * Runs the client end of a UA TCP secure channel, driven by calls from the owner and by chunks
 * that the connection pushes through its MessageReceived event. Open sends Hello and waits.
 * OnMessageReceived answers the Acknowledge with an OpenSecureChannel Issue request, and the
 * OpenSecureChannel response sets m_open, starts the renew timer and completes the task that Open
 * awaits. Each request gets a TaskCompletionSource, stored in m_requests under the id that the
 * secure channel assigns, and the MSG handler completes it when the matching response arrives.
 * Close and Fail both check and set m_closed under m_lock, so only the first of them runs
 * Shutdown, which fails pending work and releases the socket, the listener and the secure channel.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The client side of an opc.tcp connection (UA TCP with UA Secure Conversation and UA Binary):
    /// it connects, exchanges Hello and Acknowledge, opens the secure channel, sends the service
    /// requests as MSG chunks and matches the responses to them by request id, renews the security
    /// token and closes the channel with CloseSecureChannel.
    /// </summary>
    /// <remarks>
    /// The messages are built and parsed by the <see cref="ISecureChannel"/> that the security
    /// provider creates; the socket is an <see cref="IProtocolConnection"/> opened by a listener of
    /// the protocol factory (or a reverse connection that a server opened to this client).
    /// </remarks>
    public class UaTcpTransportChannel : ITransportChannel
    {
        #region Private Fields
        /// <summary>
        /// Guards the state fields, the pending-request table and the calls into m_channel that
        /// build or parse chunks.
        /// </summary>
        private readonly object m_lock = new object();
        private readonly TransportChannelSettings m_settings;
        /// <summary>
        /// Pending requests keyed by the id that m_channel.CreateRequest returns. An entry leaves
        /// when its response arrives, when its wait times out or is cancelled, when its send fails,
        /// or when Shutdown fails it.
        /// </summary>
        private readonly Dictionary<uint, TaskCompletionSource<IServiceResponse>> m_requests = new Dictionary<uint, TaskCompletionSource<IServiceResponse>>();
        /// <summary>
        /// Set only when this channel opened the connection itself; it stays null for a reverse
        /// connection, and Shutdown closes and clears it.
        /// </summary>
        private IProtocolListener m_listener;
        private IProtocolConnection m_connection;
        private ISecureChannel m_channel;
        /// <summary>
        /// Completed by the OpenSecureChannel response, failed by Shutdown and cancelled by the
        /// open token; OpenAsync awaits it.
        /// </summary>
        private TaskCompletionSource<bool> m_opening;
        /// <summary>
        /// One-shot timer that sends the Renew request; it is replaced on each OpenSecureChannel
        /// response and disposed by Shutdown.
        /// </summary>
        private Timer m_renewTimer;
        /// <summary>
        /// Becomes true on the first OpenSecureChannel response; Close and Fail set it back to
        /// false.
        /// </summary>
        private bool m_open;
        /// <summary>
        /// Set once and never cleared, so a closed instance refuses requests and cannot be opened
        /// again.
        /// </summary>
        private bool m_closed;
        /// <summary>
        /// Used for the open wait, the reverse-connection wait and any request that has no
        /// TimeoutHint.
        /// </summary>
        private int m_defaultOperationTimeout;
        /// <summary>
        /// Optional pool for BeginSendRequest callbacks; only Create sets it.
        /// </summary>
        private ApplicationThreadPool m_threadPool;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a channel; <see cref="Open"/> connects it.
        /// </summary>
        /// <param name="settings">The endpoint, configuration, certificates and factories of the channel.</param>
        public UaTcpTransportChannel(TransportChannelSettings settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            if (settings.Description == null) throw new ArgumentNullException(nameof(settings.Description));

            m_settings = settings;

            // A MessageContext is built from the configuration only when the settings carry none,
            // and it is written back into the caller's settings object.
            if (m_settings.MessageContext == null)
            {
                m_settings.MessageContext = new MessageContext(settings.Configuration);
            }

            // Without a positive configured OperationTimeout the default is 120000 ms.
            m_defaultOperationTimeout = (settings.Configuration != null && settings.Configuration.OperationTimeout > 0) ? settings.Configuration.OperationTimeout : 120000;
        }
        #endregion

        /// <summary>
        /// Creates a channel to an endpoint with the factories, certificates and encodeable types
        /// of the application, and opens it.
        /// </summary>
        /// <param name="application">The application; null takes the default factories.</param>
        /// <param name="endpoint">The endpoint to connect to.</param>
        /// <param name="configuration">The limits and timeouts; null takes the application's defaults.</param>
        /// <param name="threadPool">The pool that runs the request callbacks; null runs them on the .NET pool.</param>
        /// <param name="connectionGroup">The reverse connections of the server, or null to connect to the endpoint URL.</param>
        /// <param name="timeout">The timeout of the open in milliseconds; zero or less takes the operation timeout.</param>
        public static UaTcpTransportChannel Create(
            ApplicationInstanceBase application,
            EndpointDescription endpoint,
            EndpointConfiguration configuration,
            ApplicationThreadPool threadPool,
            IncomingReverseConnectionGroup connectionGroup,
            int timeout)
        {
            if (endpoint == null) throw new ArgumentNullException(nameof(endpoint));

            // The configuration falls back from the argument to the application's default, and
            // then to a new instance filled by SetDefaults.
            if (configuration == null)
            {
                configuration = (application != null) ? application.DefaultEndpointConfiguration : null;
            }

            if (configuration == null)
            {
                configuration = new EndpointConfiguration();
                configuration.SetDefaults();
            }

            // Certificates are attached only when both the mode and the policy ask for security;
            // mode None or policy None gets no client or server certificate.
            bool secured = endpoint.SecurityMode != MessageSecurityMode.None && endpoint.SecurityPolicyUri != SecurityPolicies.None;
            var settings = new TransportChannelSettings
            {
                ProtocolFactory = (application != null && application.ProtocolFactory != null) ? application.ProtocolFactory : new DefaultProtocolFactory(),
                SecurityProvider = (application != null && application.SecurityProvider != null) ? application.SecurityProvider : new DefaultSecurityProvider(),
                Description = endpoint,
                Configuration = configuration,
                ClientCertificates = (secured && application != null && application.ApplicationCertificate != null) ? new List<ICertificate> { application.ApplicationCertificate } : null,
                ServerCertificate = (secured && endpoint.ServerCertificate != null) ? new Certificate(endpoint.ServerCertificate, true) : null,
                CertificateValidator = (application != null) ? application.FindCertificateValidator(endpoint.EndpointUrl) : null,
                MessageContext = new MessageContext(configuration)
                {
                    Factory = (application != null && application.KnownTypeFactory != null) ? application.KnownTypeFactory : EncodeableFactory.GlobalFactory
                }
            };

            // Listener settings are prepared only for an outgoing connection; a reverse connection
            // brings its own socket.
            if (connectionGroup == null)
            {
                settings.ProtocolSettings = settings.ProtocolFactory.CreateListenerSettings(application, endpoint.TransportProfileUri, new Uri(endpoint.EndpointUrl));
            }

            // m_threadPool has no constructor parameter, so it is set through the object
            // initializer before the open.
            var channel = new UaTcpTransportChannel(settings) { m_threadPool = threadPool };
            // If the open fails, Open has already closed the channel and the exception leaves
            // Create, so no half-open channel is returned.
            channel.Open(connectionGroup, timeout);
            return channel;
        }

        #region ITransportChannel Members
        /// <inheritdoc/>
        public EndpointDescription EndpointDescription
        {
            get { return m_settings.Description; }
        }

        /// <inheritdoc/>
        public EndpointConfiguration EndpointConfiguration
        {
            get { return m_settings.Configuration; }
        }

        /// <inheritdoc/>
        public MessageContext MessageContext
        {
            get { return m_settings.MessageContext; }
        }

        /// <inheritdoc/>
        public int DefaultOperationTimeout
        {
            get { return m_defaultOperationTimeout; }
            set { m_defaultOperationTimeout = value; }
        }

        /// <inheritdoc/>
        public event EventHandler<ConnectionStateChangeEventArgs> Closed;

        /// <summary>
        /// Whether the secure channel is open.
        /// </summary>
        public bool IsOpen
        {
            // True only between the OpenSecureChannel response and the first Close or Fail.
            get { lock (m_lock) { return m_open && !m_closed; } }
        }

        /// <inheritdoc/>
        public void Close()
        {
            IProtocolConnection connection;
            // Stays default when no close request is built, and Shutdown then disconnects without
            // a last message.
            ArraySegment<byte> closeMessage = default;

            lock (m_lock)
            {
                if (m_closed)
                {
                    return;
                }

                // Setting this first makes Close run once; it also stops a later Fail, OnRenew and
                // new requests from going ahead.
                m_closed = true;
                connection = m_connection;

                // CloseSecureChannel is sent only on an open channel; the server answers it by
                // closing the socket.
                if (m_open && m_channel != null && connection != null)
                {
                    try
                    {
                        closeMessage = m_channel.CreateCloseRequest();
                    }
                    catch (Exception e)
                    {
                        // A failure here only drops the CloseSecureChannel message; the socket is
                        // still shut down.
                        TraceBase<TraceStackModuleInfo>.Warning(e, "UaTcpTransportChannel: could not create the CloseSecureChannel request.");
                    }
                }

                m_open = false;
            }

            // Runs outside the lock because it waits up to 5000 ms each for the disconnect and the
            // listener close. Unlike Fail, Close does not raise Closed.
            Shutdown(connection, closeMessage, new StatusCode(StatusCodes.BadSecureChannelClosed));
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Close();
        }
        #endregion

        #region Open
        /// <summary>
        /// Connects to the endpoint and opens the secure channel, waiting at most the timeout.
        /// </summary>
        /// <param name="connectionGroup">The reverse connections of the server, or null to connect to the endpoint URL.</param>
        /// <param name="timeout">The timeout in milliseconds; zero or less takes <see cref="DefaultOperationTimeout"/>.</param>
        public void Open(IncomingReverseConnectionGroup connectionGroup, int timeout)
        {
            // Example: timeout 0 with the default setting gives a 120000 ms token; timeout 5000
            // gives 5000 ms.
            using (var cts = new CancellationTokenSource((timeout > 0) ? timeout : m_defaultOperationTimeout))
            {
                try
                {
                    // Blocks the calling thread until OpenAsync finishes.
                    OpenAsync(connectionGroup, cts.Token).GetAwaiter().GetResult();
                }
                catch (OperationCanceledException)
                {
                    // The token comes from cts, so a cancellation here is reported as BadTimeout
                    // after the channel is closed.
                    Close();
                    throw new StatusException(StatusCodes.BadTimeout, "Timeout while connecting to {0}.", EndpointDescription.EndpointUrl);
                }
                catch (Exception)
                {
                    // Other failures also close the channel, releasing the socket and listener
                    // before the error is rethrown.
                    Close();
                    throw;
                }
            }
        }

        /// <summary>
        /// Connects to the endpoint and opens the secure channel.
        /// </summary>
        public async Task OpenAsync(IncomingReverseConnectionGroup connectionGroup, CancellationToken ct)
        {
            EndpointDescription endpoint = m_settings.Description;
            Uri url = new Uri(endpoint.EndpointUrl);

            IProtocolConnection connection;

            if (connectionGroup != null)
            {
                // a connection that the server opened to this client.
                IncomingReverseConnection incoming = connectionGroup.WaitForConnection((int)Math.Min(Int32.MaxValue, (long)m_defaultOperationTimeout));

                // The reverse-connection wait uses DefaultOperationTimeout, clamped to
                // Int32.MaxValue, and does not watch the token; a null result is reported as a
                // timeout.
                if (incoming == null || incoming.Connection == null)
                {
                    throw new StatusException(StatusCodes.BadTimeout, "No reverse connection from the server {0}.", endpoint.EndpointUrl);
                }

                connection = incoming.Connection;
            }
            else
            {
                IProtocolFactory factory = m_settings.ProtocolFactory ?? new DefaultProtocolFactory();
                // ProtocolSettings prepared by Create are reused; otherwise they are built here
                // without an application.
                ProtocolListenerSettings protocolSettings = m_settings.ProtocolSettings ?? factory.CreateListenerSettings(null, endpoint.TransportProfileUri, url);

                m_listener = factory.CreateListener(protocolSettings);
                // ConnectAsync receives the open token, so a connect that outlasts the open
                // timeout ends in a cancellation.
                connection = await m_listener.ConnectAsync(url, ct).ConfigureAwait(false);
            }

            EndpointConfiguration configuration = m_settings.Configuration;
            // Defaults when the configuration gives none or a value of zero or less: buffer 65535
            // bytes, message size 0, token lifetime 3600000 ms and channel lifetime 300000 ms;
            // MaxTokenLifetime is always 86400000 ms and MaxChunkCount 0.
            var channelSettings = new SecureChannelSettings
            {
                BufferManager = connection.BufferManager,
                LocalCertificates = m_settings.ClientCertificates,
                DisableIncludeChains = m_settings.DisableIncludeChains,
                MaxBufferSize = (configuration != null && configuration.MaxBufferSize > 0) ? (uint)configuration.MaxBufferSize : 65535u,
                MaxMessageSize = (configuration != null && configuration.MaxMessageSize > 0) ? (uint)configuration.MaxMessageSize : 0u,
                MaxChunkCount = 0,
                MinTokenLifetime = (configuration != null && configuration.SecurityTokenLifetime > 0) ? (uint)configuration.SecurityTokenLifetime : 3600000u,
                MaxTokenLifetime = 86400000u,
                SecureChannelLifetime = (configuration != null && configuration.ChannelLifetime > 0) ? (uint)configuration.ChannelLifetime : 300000u,
                MessageContext = m_settings.MessageContext
            };

            ISecurityProvider provider = m_settings.SecurityProvider ?? new DefaultSecurityProvider();
            // RunContinuationsAsynchronously keeps the awaiting open from resuming on the thread
            // that is still inside the message handler.
            var opening = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            lock (m_lock)
            {
                // A Close that came during the connect wins: the new socket is disposed instead of
                // being stored.
                if (m_closed)
                {
                    connection.Dispose();
                    throw new StatusException(StatusCodes.BadSecureChannelClosed, "The channel has been closed.");
                }

                m_connection = connection;
                // The secure channel is created only now because its settings need the
                // connection's buffer manager.
                m_channel = provider.CreateSecureChannel(channelSettings);
                m_opening = opening;
            }

            // The handler is attached before Hello is sent, so the Acknowledge cannot arrive
            // before anything listens for it.
            connection.MessageReceived += OnMessageReceived;

            if (connection.Listener != null)
            {
                // The listener raises ConnectionClosed for its connections, and OnConnectionClosed
                // keeps only m_connection.
                connection.Listener.ConnectionClosed += OnConnectionClosed;
            }

            // Hello carries the endpoint URL and the buffer limits; the Acknowledge starts the
            // OpenSecureChannel exchange (OnMessageReceived).
            ArraySegment<byte> hello;

            lock (m_lock)
            {
                hello = m_channel.CreateHello(
                    endpoint.EndpointUrl,
                    endpoint.SecurityMode,
                    endpoint.SecurityPolicyUri,
                    m_settings.ServerCertificate);
            }

            connection.SendMessage(hello);

            // The wait ends when the response completes the task, when Shutdown fails it or when
            // the token cancels it; the using block removes the registration afterwards.
            using (ct.Register(() => opening.TrySetCanceled()))
            {
                await opening.Task.ConfigureAwait(false);
            }
        }
        #endregion

        #region Send Requests
        /// <summary>
        /// Sends a request and waits for its response.
        /// </summary>
        /// <exception cref="StatusException">The channel is closed, the request timed out or the server answered with a ServiceFault.</exception>
        public IServiceResponse SendRequest(IServiceRequest request)
        {
            // Blocks until SendRequestAsync completes; with no token, only the response, the
            // timeout or a channel close ends the wait.
            return SendRequestAsync(request, CancellationToken.None).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Begins sending a request; the callback gets the IAsyncResult that <see cref="EndSendRequest"/> takes.
        /// </summary>
        public IAsyncResult BeginSendRequest(IServiceRequest request, AsyncCallback callback, object asyncState)
        {
            // The task of this TaskCompletionSource is the IAsyncResult: its AsyncState is
            // asyncState, and EndSendRequest accepts it as a Task<IServiceResponse>.
            var result = new TaskCompletionSource<IServiceResponse>(asyncState);

            // Because SendRequestAsync is async, a null request or a closed channel shows up here
            // as a faulted task, not as an exception from BeginSendRequest.
            SendRequestAsync(request, CancellationToken.None).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    // The inner exceptions are passed on, so EndSendRequest rethrows the
                    // StatusException itself rather than an AggregateException.
                    result.TrySetException(task.Exception.InnerExceptions);
                }
                else if (task.IsCanceled)
                {
                    result.TrySetException(new StatusException(StatusCodes.BadRequestCancelledByClient, "The request was cancelled."));
                }
                else
                {
                    result.TrySetResult(task.Result);
                }

                // The callback runs after the result is set, so calling EndSendRequest inside it
                // does not block.
                if (callback != null)
                {
                    ApplicationThreadPool threadPool = m_threadPool;

                    if (threadPool != null)
                    {
                        // With a pool, the callback is queued with the task as its state; without
                        // one it runs on the continuation's thread from the default scheduler.
                        threadPool.Queue(result.Task, (state, error) => InvokeCallback(callback, (IAsyncResult)state));
                    }
                    else
                    {
                        InvokeCallback(callback, result.Task);
                    }
                }
            }, TaskScheduler.Default);

            return result.Task;
        }

        /// <summary>
        /// Catches everything the callback throws, so an owner's error stops here and is only
        /// traced.
        /// </summary>
        private static void InvokeCallback(AsyncCallback callback, IAsyncResult result)
        {
            try
            {
                callback(result);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Warning(e, "UaTcpTransportChannel: unexpected error in a request callback.");
            }
        }

        /// <summary>
        /// Ends a request begun with <see cref="BeginSendRequest"/> and returns its response.
        /// </summary>
        /// <exception cref="StatusException">The request failed.</exception>
        public IServiceResponse EndSendRequest(IAsyncResult result)
        {
            // Any IAsyncResult that is a Task<IServiceResponse> is accepted.
            if (!(result is Task<IServiceResponse> task))
            {
                throw new ArgumentException("The IAsyncResult does not belong to this channel.", nameof(result));
            }

            // GetResult waits for completion and throws the stored exception directly.
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Sends a request and returns its response.
        /// </summary>
        public async Task<IServiceResponse> SendRequestAsync(IServiceRequest request, CancellationToken ct)
        {
            if (request == null) throw new ArgumentNullException(nameof(request));

            // The receive handler completes this task; RunContinuationsAsynchronously keeps the
            // awaiting code off that thread.
            var pending = new TaskCompletionSource<IServiceResponse>(TaskCreationOptions.RunContinuationsAsynchronously);
            uint requestId;

            lock (m_lock)
            {
                // Requests are refused until the OpenSecureChannel response has set m_open, and
                // after any close.
                if (!m_open || m_closed)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelClosed, "The secure channel is not open.");
                }

                // The chunks carry increasing sequence numbers, so they are created and queued
                // for sending under one lock.
                BufferCollection buffers = m_channel.CreateRequest(request, out requestId);
                // Registered before the send, so even a very fast response finds its entry.
                m_requests[requestId] = pending;

                try
                {
                    m_connection.SendMessage(buffers);
                }
                catch
                {
                    // A failed send removes the entry again, so nothing waits for a response that
                    // cannot come.
                    m_requests.Remove(requestId);
                    throw;
                }
            }

            // Example: TimeoutHint 10000 waits 10000 ms; a zero hint or no header uses
            // DefaultOperationTimeout; a hint above Int32.MaxValue is clamped.
            int timeout = m_defaultOperationTimeout;

            if (request.RequestHeader != null && request.RequestHeader.TimeoutHint > 0)
            {
                timeout = (int)Math.Min(Int32.MaxValue, (long)request.RequestHeader.TimeoutHint);
            }

            using (var timeoutSource = CancellationTokenSource.CreateLinkedTokenSource(ct))
            {
                // A timeout of zero or less, possible only through the DefaultOperationTimeout
                // setter, gives an infinite delay, so only the response, a close or ct ends the
                // wait; ct also cancels the linked source and so ends the delay.
                Task completed = await Task.WhenAny(pending.Task, Task.Delay(timeout > 0 ? timeout : Timeout.Infinite, timeoutSource.Token)).ConfigureAwait(false);
                // Cancelling stops the delay timer once the response has arrived.
                timeoutSource.Cancel();

                if (completed != pending.Task)
                {
                    lock (m_lock)
                    {
                        // The entry is removed, so a late response finds nothing and is dropped.
                        m_requests.Remove(requestId);
                    }

                    if (ct.IsCancellationRequested)
                    {
                        throw new StatusException(StatusCodes.BadRequestCancelledByClient, "The request was cancelled.");
                    }

                    throw new StatusException(StatusCodes.BadTimeout, "No response to the {0} within {1} ms.", request.GetType().Name, timeout);
                }
            }

            // The task has completed by now; awaiting it returns the response or rethrows the
            // failure set by Shutdown or by the abort path.
            IServiceResponse response = await pending.Task.ConfigureAwait(false);

            // A ServiceFault answers any request whose service failed as a whole.
            if (response is ServiceFault fault)
            {
                ResponseHeader header = fault.ResponseHeader ?? new ResponseHeader();
                // The fault's service result, diagnostics and string table become the exception's
                // status; a fault without a header uses an empty ResponseHeader.
                throw new StatusException(new StatusCode(header.ServiceResult, header.ServiceDiagnostics, header.StringTable));
            }

            return response;
        }
        #endregion

        #region Receive Messages
        /// <summary>
        /// Handles a message (a chunk) that the connection received.
        /// </summary>
        private void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            ArraySegment<byte> message = e.Message.Body;
            // The first four bytes of the chunk are read as one UInt32 and compared with the
            // TcpMessageType constants; the three MSG constants mark the chunk kinds.
            uint messageType = BitConverter.ToUInt32(message.Array, message.Offset);

            try
            {
                switch (messageType)
                {
                    case TcpMessageType.Acknowledge:
                    {
                        ArraySegment<byte> open;

                        lock (m_lock)
                        {
                            // The Acknowledge is processed before the Issue request is built, both
                            // under the lock that the other calls into m_channel take.
                            m_channel.ProcessAcknowledge(message);
                            open = m_channel.CreateOpenSecureChannelRequest(SecurityTokenRequestType.Issue);
                        }

                        // Sent outside the lock, on the connection that delivered the Acknowledge.
                        e.Connection.SendMessage(open);
                        break;
                    }

                    case TcpMessageType.OpenSecureChannel:
                    {
                        TaskCompletionSource<bool> opening;

                        lock (m_lock)
                        {
                            // Handles both the first Issue response and each Renew response; each
                            // one reschedules the renew timer from the new token's lifetime.
                            m_channel.ProcessOpenSecureChannelResponse(message);
                            m_open = true;
                            opening = m_opening;
                            ScheduleRenew();
                        }

                        // On a renewal the task has already completed, or m_opening is null after
                        // a close, so this does nothing.
                        opening?.TrySetResult(true);
                        break;
                    }

                    case TcpMessageType.Error:
                    {
                        StatusCode error;

                        lock (m_lock)
                        {
                            error = m_channel.ProcessErrorResponse(message);
                        }

                        // An ERR message closes the channel with the server's status and raises
                        // Closed.
                        Fail(error);
                        break;
                    }

                    case TcpMessageType.Message:
                    case TcpMessageType.MessageIntermediate:
                    case TcpMessageType.MessageFinal:
                    {
                        // The secure channel keeps (and returns) the chunk buffers.
                        e.Message.DoNotReleaseBuffer = true;
                        ProcessResponseData data;

                        lock (m_lock)
                        {
                            data = m_channel.ProcessResponse(message);
                        }

                        // Only chunks that complete or abort a response touch a pending request;
                        // other chunks return neither, and m_channel holds them.
                        if (data.Response != null || data.Aborted)
                        {
                            TaskCompletionSource<IServiceResponse> pending;

                            lock (m_lock)
                            {
                                if (m_requests.TryGetValue(data.RequestId, out pending))
                                {
                                    m_requests.Remove(data.RequestId);
                                }
                            }

                            // A response whose id is no longer pending, after a timeout or a
                            // cancellation, is dropped.
                            if (pending != null)
                            {
                                if (data.Response != null)
                                {
                                    pending.TrySetResult(data.Response);
                                }
                                else
                                {
                                    pending.TrySetException(new StatusException(StatusCodes.BadCommunicationError, "The server aborted the response."));
                                }
                            }
                        }

                        break;
                    }

                    default:
                    {
                        // An unknown type goes to the catch below, which closes the channel.
                        throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message type {0:X8}.", messageType);
                    }
                }
            }
            catch (Exception ex)
            {
                TraceBase<TraceStackModuleInfo>.Warning(ex, "UaTcpTransportChannel: error processing a message from {0}.", EndpointDescription.EndpointUrl);
                // Any error while processing a chunk, a failed parse included, closes the whole
                // channel and fails every pending request.
                Fail(new StatusCode(ex, StatusCodes.BadCommunicationError, ex.Message));
            }
        }

        /// <summary>
        /// Handles the close of a connection of the listener.
        /// </summary>
        private void OnConnectionClosed(object sender, ConnectionStateChangeEventArgs e)
        {
            // The listener event can be about another connection; only the one this channel holds
            // matters.
            if (!ReferenceEquals(e.Connection, m_connection))
            {
                return;
            }

            // A close that carries no bad status is still reported as BadConnectionClosed.
            Fail(StatusCode.IsBad(e.Error) ? e.Error : new StatusCode(StatusCodes.BadConnectionClosed));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Closes the channel after an error and tells the owner.
        /// </summary>
        private void Fail(StatusCode error)
        {
            IProtocolConnection connection;

            lock (m_lock)
            {
                // Only the first of Fail and Close goes on; later failures return here.
                if (m_closed)
                {
                    return;
                }

                m_closed = true;
                m_open = false;
                connection = m_connection;
            }

            Shutdown(connection, default, error);

            // Closed is raised only after Shutdown has failed the pending work and released the
            // socket.
            Closed?.Invoke(this, new ConnectionStateChangeEventArgs(connection, error));
        }

        /// <summary>
        /// Fails the open and the outstanding requests, stops the timer and closes the socket.
        /// </summary>
        private void Shutdown(IProtocolConnection connection, ArraySegment<byte> lastMessage, StatusCode error)
        {
            List<TaskCompletionSource<IServiceResponse>> requests;
            TaskCompletionSource<bool> opening;

            lock (m_lock)
            {
                // The pending entries and the open task are taken out under the lock and failed
                // after it is released.
                requests = new List<TaskCompletionSource<IServiceResponse>>(m_requests.Values);
                m_requests.Clear();
                opening = m_opening;
                m_opening = null;

                if (m_renewTimer != null)
                {
                    m_renewTimer.Dispose();
                    m_renewTimer = null;
                }
            }

            // Fails an open that is still running, so Open reports this status instead of waiting
            // for its timeout.
            opening?.TrySetException(new StatusException(error));

            foreach (var request in requests)
            {
                request.TrySetException(new StatusException(error));
            }

            if (connection != null)
            {
                // The handlers are removed before the disconnect, so closing the socket delivers
                // no more chunks or close events to this channel.
                connection.MessageReceived -= OnMessageReceived;

                if (connection.Listener != null)
                {
                    connection.Listener.ConnectionClosed -= OnConnectionClosed;
                }

                try
                {
                    // lastMessage is the CloseSecureChannel request on a normal Close and empty
                    // after a failure; the wait is limited to 5000 ms.
                    connection.DisconnectAsync(lastMessage, CancellationToken.None).Wait(5000);
                }
                catch (Exception)
                {
                    // the peer may already be gone.
                }

                connection.Dispose();
            }

            // Set only for an outgoing connection.
            if (m_listener != null)
            {
                // stops the task that reads the connection, then frees the listener.
                m_listener.CloseAsync(CancellationToken.None).Wait(5000);
                m_listener.Dispose();
                m_listener = null;
            }

            // Disposed last, after the handlers are detached and the socket is closed.
            m_channel?.Dispose();
        }

        /// <summary>
        /// Renews the security token when 75% of its lifetime has passed (called under the lock).
        /// </summary>
        private void ScheduleRenew()
        {
            if (m_renewTimer != null)
            {
                m_renewTimer.Dispose();
            }

            // Example: a lifetime of 3600000 ms schedules the renewal after 2700000 ms. The
            // product is computed as a long, so three times the lifetime cannot overflow, and the
            // result is clamped to Int32.MaxValue.
            uint lifetime = m_channel.TokenLifetime;

            // A zero lifetime leaves no timer, so the token is never renewed.
            if (lifetime == 0)
            {
                m_renewTimer = null;
                return;
            }

            // The period Timeout.Infinite makes the timer fire once; the next schedule comes from
            // the Renew response.
            m_renewTimer = new Timer(OnRenew, null, (int)Math.Min(Int32.MaxValue, lifetime * 3L / 4), Timeout.Infinite);
        }

        private void OnRenew(object state)
        {
            try
            {
                ArraySegment<byte> renew;
                IProtocolConnection connection;

                lock (m_lock)
                {
                    // A timer that fires after a close does nothing.
                    if (!m_open || m_closed)
                    {
                        return;
                    }

                    renew = m_channel.CreateOpenSecureChannelRequest(SecurityTokenRequestType.Renew);
                    connection = m_connection;
                }

                // Sent outside the lock; the OpenSecureChannel case handles the answer and
                // schedules the next renewal.
                connection.SendMessage(renew);
            }
            catch (Exception e)
            {
                TraceBase<TraceStackModuleInfo>.Warning(e, "UaTcpTransportChannel: could not renew the security token.");
                // A failed renewal closes the channel and raises Closed.
                Fail(new StatusCode(e, StatusCodes.BadSecureChannelClosed, e.Message));
            }
        }
        #endregion
    }
}
