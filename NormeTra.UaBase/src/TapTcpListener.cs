/*
 * Listens for and opens TCP connections and runs one receive loop per connection, turning each
 * received message into events. ListenAsync binds a TcpListener to the configured interface and
 * port and starts AcceptAsync in the background. Each accepted client goes through
 * AcceptConnection, which raises ConnectionOpened, starts MonitorConnection and starts a
 * ten-second check that disposes connections that never deliver a message. ConnectAsync does the
 * same for outgoing connections but without that check. A single CancellationTokenSource,
 * cancelled by CloseAsync or Dispose, ends the accept loop and every monitor loop.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace NormeTra.UaBase
{
    public sealed class TapTcpListener : IDisposable, IProtocolListener
    {
        /// <summary>
        ///     TapTcpListener constructor
        /// </summary>
        /// <param name="settings">The settings.</param>
        public TapTcpListener(TcpProtocolListenerSettings settings)
        {
            if (settings == null) throw new ArgumentNullException("settings");

            m_disposed = false;
            m_settings = settings;
            // Idle until AcceptAsync runs; Listening while accepting, then Stopped or Disposed.
            State = ListenerState.Idle;
        }

        #region Private Methods

        /// <summary>
        ///     Stops the listener.
        /// </summary>
        private void CloseAll()
        {
            State = ListenerState.Stopped;

            if (m_listener != null)
            {
                m_listener.Stop();
                m_listener = null;
            }
        }

        /// <summary>
        ///     Frees all resources for the TapTcpListener.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Cancelling before CloseAll means that when stopping the TcpListener makes a
                    // pending accept throw, the accept loop finds the token cancelled and exits.
                    m_cts.Cancel();
                    CloseAll();
                    m_cts.Dispose();
                }

                State = ListenerState.Disposed;
                m_disposed = true;
            }
        }
        #endregion
        #region IDisposable Members
        /// <summary>
        ///     Frees all resources for the TapTcpListener.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
        #region IProtocolListener Members

        /// <summary>
        ///     The settings used to configure the listener.
        /// </summary>
        public ProtocolListenerSettings Settings
        {
            get { return m_settings; }
        }

        /// <summary>
        ///     The current state of the listener.
        /// </summary>
        public ListenerState State { get; private set; }

        /// <summary>
        ///     The transport profile supported by the listener.
        /// </summary>
        public string TransportProfileUri
        {
            get { return "http://opcfoundation.org/UA-Profile/Transport/uatcp-uasc-uabinary"; }
        }

        /// <summary>
        ///     A user defined object for listener.
        /// </summary>
        public object? UserData { get; set; }

        /// <summary>
        /// The event that is raised when a new message arrives on a connection.
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs>? MessageReceived;

        /// <summary>
        /// The event that is raised when a message is processed. (It will never be raised if the MessageReceived event is used to handle the message).
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs>? MessageProcessed;

        /// <summary>
        /// The event that is raised when a new connection is opened.
        /// </summary>
        public event EventHandler<ConnectionStateChangeEventArgs>? ConnectionOpened;

        /// <summary>
        /// The event that is raised when a connection is closed.
        /// </summary>
        public event EventHandler<ConnectionStateChangeEventArgs>? ConnectionClosed;

        /// <summary>
        ///     Begins listening for connections.
        /// </summary>
        public Task ListenAsync(CancellationToken ct)
        {
            // do nothing if not configured.
            IPAddress? address = m_settings.NetworkInterface;

            // A null NetworkInterface disables listening: the method returns a completed task and
            // no socket is opened.
            if (address == null)
            {
                return Task.FromResult(0);
            }

            // get the port to use.
            int port = m_settings.Port;

            // Port is a ushort, so only 0 falls through to DefaultPorts.UaTcp.
            if (port <= 0)
            {
                port = DefaultPorts.UaTcp;
            }

            // call the implementation.
            m_listener = new TcpListener(address, port);

            // An IPv6 address starts as a dual-mode socket that also accepts IPv4 clients; the
            // IPv6Only setting below switches that back off.
            if (address.AddressFamily == AddressFamily.InterNetworkV6)
            {
                m_listener.Server.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, false);
            }

            if (m_settings.InternetProtocolVersion == NormeTra.UaSchema.InternetProtocolVersion.IPv6Only)
            {
                m_listener.Server.SetSocketOption(SocketOptionLevel.IPv6, SocketOptionName.IPv6Only, true);
            }
            m_listener.Start();
            // The accept loop runs in the background, so ListenAsync completes as soon as the
            // socket is listening; the loop is stopped through m_cts by CloseAsync or Dispose.
            Task.Run(() => AcceptAsync()).ForgetOrThrow();

            return Task.FromResult(0);
        }

        private async Task AcceptAsync()
        {
            State = ListenerState.Listening;

            do
            {
                // Checked on each iteration so a disposed listener stops accepting even before
                // cancellation is observed.
                if (m_disposed)
                {
                    return;
                }

                try
                {
                    TcpClient client = await m_listener.AcceptTcpClientAsync().ConfigureAwait(false);
                    // AcceptConnection returns right after starting the connection's tasks, so the
                    // next client can be accepted without waiting on earlier ones.
                    await AcceptConnection(client, m_cts.Token).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    // A failed accept is logged, and the loop continues while the token is not
                    // cancelled.
                    Trace.Warning(e, "[" + nameof(TapTcpListener) + ".AcceptAsync] Could not accept new connection.");
                }
            } while (!m_cts.IsCancellationRequested);

            State = ListenerState.Stopped;
        }

        /// <summary>
        /// Create a new connection.
        /// </summary>
        public async Task<IProtocolConnection> ConnectAsync(Uri endpointUrl, CancellationToken ct)
        {
            // The URL's host is resolved to all of its addresses; an empty result is reported as
            // HostNotFound.
            IPAddress[] addresses = await Dns.GetHostAddressesAsync(endpointUrl.DnsSafeHost).ConfigureAwait(false);
            if (addresses.Length == 0)
            {
                throw new SocketException((int)SocketError.HostNotFound);
            }

            // HappyEyeballsStrategy receives every resolved address, a connect callback that opens
            // a TCP socket to the URL's port, and a callback that closes a socket.
            Socket connectedSocket = await HappyEyeballsStrategy.InvokeAsync(addresses, (address, token) => ConnectAsync(address, endpointUrl.Port, token), s => s.Close()).ConfigureAwait(false);
            // The connected socket is wrapped in a TcpClient with Nagle's algorithm disabled, so
            // small chunks go out without delay.
            var client = new TcpClient
            {
                Client = connectedSocket,
                NoDelay = true
            };

            Stream stream = client.GetStream();

            // create the wrapper.
            var connection = new TapTcpConnection(this, client, stream, Settings);

            var opened = ConnectionOpened;
            if (opened != null)
            {
                try
                {
                    opened(this, new ConnectionStateChangeEventArgs(connection, StatusCodes.Good));
                }
                catch (Exception e)
                {
                    Trace.Warning(e,
                        "[" + nameof(TapTcpListener) + ".ConnectAsync] Error raising " + nameof(ConnectionOpened) + " event.");
                }
            }

            // Outgoing connections get the same receive loop as accepted ones but no initial hello
            // timeout.
            Task.Run(() => MonitorConnection(connection), m_cts.Token).ForgetOrThrow();

            return connection;
        }

        private async Task<Socket> ConnectAsync(IPAddress address, int port, CancellationToken token)
        {
            var socket = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            await socket.ConnectAsync(address, port).ConfigureAwait(false);
            return socket;
        }

        /// <summary>
        ///    Stops listening and closes the listener.
        /// </summary>
        /// <param name="ct">The token used to cancel the operation.</param>
        public Task CloseAsync(CancellationToken ct)
        {
            // Same order as in Dispose: the token is cancelled first, so the accept loop exits
            // when stopping the listener interrupts it.
            m_cts.Cancel();
            CloseAll();
            return Task.FromResult<object?>(null);
        }

        private bool BreakOnDisposedOrDisconnected(TapTcpConnection connection, ArraySegment<byte> body)
        {
            // Called at the start of each monitor iteration while body is still default. On a
            // closed connection it raises ConnectionClosed with BadDisconnect, disposes the
            // connection and returns true to end the loop.
            if (connection.State == ConnectionState.Disposed || connection.State == ConnectionState.Disconnected)
            {
                connection.BufferManager.ReturnBuffer(body.Array!, nameof(TapTcpListener) + ".MonitorConnection");
                var handler1 = ConnectionClosed;
                if (handler1 != null)
                {
                    try
                    {
                        handler1(this, new ConnectionStateChangeEventArgs(connection, StatusCodes.BadDisconnect));
                    }
                    catch (Exception e)
                    {
                        Trace.Warning(e,
                            "[" + nameof(TapTcpListener) + ".MonitorConnection] Error raising " + nameof(ConnectionClosed) + " event.");
                    }
                }
                connection.Dispose();
                return true;
            }
            return false;
        }

        private async Task MonitorConnection(TapTcpConnection connection)
        {
            do
            {
                ArraySegment<byte> body = default;
                try
                {
                    if (BreakOnDisposedOrDisconnected(connection, body))
                    {
                        break;
                    }

                    // Receiving with m_cts.Token lets CloseAsync or Dispose abort the wait on a
                    // quiet connection.
                    body = await connection.ReceiveMessageAsync(m_cts.Token).ConfigureAwait(false);
                    var message = new TcpProtocolMessage(body);
                    var args = new MessageReceivedEventArgs(connection, message);

                    // Handlers on the connection get the first chance. Only if none handled the
                    // message without error is the listener's MessageReceived raised; otherwise
                    // MessageProcessed reports the handled message.
                    if (!connection.OnMessageReceived(args))
                    {
                        var handler1 = MessageReceived;
                        if (handler1 != null)
                        {
                            try
                            {
                                handler1(this, args);
                            }
                            catch (Exception e)
                            {
                                Trace.Warning(e,
                                    "[" + nameof(TapTcpListener) + ".MonitorConnection] Error raising " + nameof(MessageReceived) + " event.");
                            }
                        }
                    }
                    else
                    {
                        var handler2 = MessageProcessed;
                        if (handler2 != null)
                        {
                            try
                            {
                                handler2(this, args);
                            }
                            catch (Exception e)
                            {
                                Trace.Warning(e,
                                    "[" + nameof(TapTcpListener) + ".MonitorConnection] Error raising " + nameof(MessageProcessed) + " event.");
                            }
                        }
                    }

                    // A handler that sets DoNotReleaseBuffer keeps the body, and returning its
                    // buffer becomes that handler's job.
                    if (!message.DoNotReleaseBuffer)
                    {
                        connection.BufferManager.ReturnBuffer(body.Array!, nameof(TapTcpListener) + ".MonitorConnection");
                    }
                }
                catch (Exception e)
                {
                    // Any failure, including a disconnect or an oversized message reported by
                    // ReceiveMessageAsync, ends the loop. ConnectionClosed carries
                    // BadUnexpectedError together with the exception.
                    connection.BufferManager.ReturnBuffer(body.Array!, nameof(TapTcpListener) + ".MonitorConnection");

                    var handler1 = ConnectionClosed;
                    if (handler1 != null)
                    {
                        uint code = StatusCodes.BadUnexpectedError;
                        try
                        {
                            handler1(
                                this,
                                new ConnectionStateChangeEventArgs(
                                    connection,
                                    new StatusCode(e, code, "")));
                            break;
                        }
                        catch (Exception err)
                        {
                            Trace.Warning(err,
                                "[" + nameof(TapTcpListener) + ".MonitorConnection] Error raising " + nameof(ConnectionClosed) + " event.");
                            break;
                        }
                    }

                    // no need to repeat.
                    break;
                }
                // Reset so the state check at the top of the next iteration gets an empty segment
                // rather than a buffer that was already returned or kept by a handler.
                body = default;
            } while (!m_cts.IsCancellationRequested);

            // The loop ends on cancellation or on a break, and the connection is disposed either
            // way; Dispose does nothing for one already disposed or disconnected.
            connection.Dispose();
        }

        private Task AcceptConnection(TcpClient client, CancellationToken cancellationToken)
        {
            // Nagle's algorithm is disabled, and the linger option gives a close up to one second
            // to send pending data.
            client.NoDelay = true;
            client.LingerState = new LingerOption(true, 1);
            var stream = client.GetStream();

            var connection = new TapTcpConnection(this, client, stream, Settings);

            var handler = ConnectionOpened;
            if (handler != null)
            {
                try
                {
                    handler(this, new ConnectionStateChangeEventArgs(connection, StatusCodes.Good));
                }
                catch (Exception e)
                {
                    Trace.Warning(e,
                        "[" + nameof(TapTcpListener) + ".MonitorConnection] Error raising " + nameof(ConnectionOpened) + " event.");
                }
            }

            // The monitor loop and the hello check run independently, and the method itself
            // returns a completed task right away.
            Task.Run(() => MonitorConnection(connection), cancellationToken);

            Task.Run(() => CheckForInitialHello(connection, cancellationToken), cancellationToken);

            return Task.FromResult<object?>(null);
        }

        private async Task CheckForInitialHello(TapTcpConnection connection, CancellationToken ct)
        {
            // Ten seconds is the window for a client to deliver its first complete message;
            // cancelling the token makes the delay throw, which skips the check.
            await Task.Delay(10000, ct);
            // A connection still in Created has not completed a single message in that time and is
            // disposed. Its monitor loop then stops at its next disposed check or failing read.
            if (!ct.IsCancellationRequested && connection.State == ConnectionState.Created)
            {
                connection.Dispose();
            }
        }
        #endregion

        #region Private Fields
        private bool m_disposed;
        private readonly TcpProtocolListenerSettings m_settings;
        /// <summary>
        /// Null before ListenAsync, when listening is disabled, and after CloseAll.
        /// </summary>
        private TcpListener? m_listener;
        /// <summary>
        /// Shared by the accept loop, every monitor loop and every hello check; it is cancelled by
        /// CloseAsync and Dispose and never reset.
        /// </summary>
        private readonly CancellationTokenSource m_cts = new CancellationTokenSource();
        #endregion
    }
}
