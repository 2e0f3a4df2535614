using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace NormeTra.UaBase
{
    #region TcpMessageType Class
    /// <summary>
    /// The message types of UA TCP (three ASCII letters and the chunk type), as the first four
    /// bytes of a message read as a little endian UInt32.
    /// </summary>
    /// <remarks>
    /// The secure channel writes every chunk as <see cref="Message"/> and changes the chunk type of
    /// all but the last one to 'C'. On receipt it completes a message on a final chunk, keeps
    /// collecting on <see cref="MessageAbort"/> chunks and drops the collected chunks on
    /// <see cref="MessageFinal"/>; the two names carry those values.
    /// </remarks>
    public static class TcpMessageType
    {
        /// <summary>Hello ("HELF").</summary>
        public const uint Hello = 0x464C4548;

        /// <summary>Acknowledge ("ACKF").</summary>
        public const uint Acknowledge = 0x464B4341;

        /// <summary>Error ("ERRF").</summary>
        public const uint Error = 0x46525245;

        /// <summary>ReverseHello ("RHEF").</summary>
        public const uint ReverseHello = 0x46454852;

        /// <summary>OpenSecureChannel ("OPNF").</summary>
        public const uint OpenSecureChannel = 0x464E504F;

        /// <summary>OpenSecureChannel ("OPNF"), as the listener names it.</summary>
        public const uint OpenChannel = OpenSecureChannel;

        /// <summary>CloseSecureChannel ("CLOF").</summary>
        public const uint Close = 0x464F4C43;

        /// <summary>CloseSecureChannel ("CLOF"), as the listener names it.</summary>
        public const uint CloseChannel = Close;

        /// <summary>A service message, the final (or only) chunk ("MSGF").</summary>
        public const uint Message = 0x4647534D;

        /// <summary>A service message, an intermediate chunk ("MSGC").</summary>
        public const uint MessageIntermediate = 0x4347534D;

        /// <summary>An intermediate chunk ("MSGC"): more chunks of the message follow.</summary>
        public const uint MessageAbort = MessageIntermediate;

        /// <summary>The abort chunk ("MSGA"): the chunks received so far are dropped.</summary>
        public const uint MessageFinal = 0x4147534D;
    }

    /// <summary>
    /// Constants of the UA TCP protocol.
    /// </summary>
    public static class TcpProtocol
    {
        /// <summary>The protocol version sent in Hello and Acknowledge.</summary>
        public const uint Version = 0;
    }
    #endregion

    #region Listener
    /// <summary>
    /// The states of a protocol listener.
    /// </summary>
    public enum ListenerState
    {
        /// <summary>Created, not listening yet.</summary>
        Idle,

        /// <summary>Accepting connections.</summary>
        Listening,

        /// <summary>Stopped.</summary>
        Stopped,

        /// <summary>Disposed.</summary>
        Disposed
    }

    /// <summary>
    /// The settings of a protocol listener.
    /// </summary>
    public class ProtocolListenerSettings
    {
        /// <summary>The largest chunk a connection receives (the size of its buffers).</summary>
        public int MaxMessageChunkSize { get; set; } = 65535;
    }

    /// <summary>
    /// A message received by a protocol connection.
    /// </summary>
    public interface IProtocolMessage
    {
        /// <summary>The bytes of the message.</summary>
        ArraySegment<byte> Body { get; }

        /// <summary>Whether the receiver keeps the buffer, so the connection must not release it.</summary>
        bool DoNotReleaseBuffer { get; set; }
    }

    /// <summary>
    /// A connection of a protocol listener (one socket).
    /// </summary>
    public interface IProtocolConnection : IDisposable
    {
        /// <summary>The listener the connection belongs to.</summary>
        IProtocolListener Listener { get; }

        /// <summary>The buffers of the connection.</summary>
        BufferManager BufferManager { get; }

        /// <summary>The state of the connection.</summary>
        ConnectionState State { get; }

        /// <summary>Raised for each message received; a handler marks it as processed.</summary>
        event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Data the owner attaches to the connection.</summary>
        object UserData { get; set; }

        /// <summary>Sends a last message and closes the connection.</summary>
        Task DisconnectAsync(ArraySegment<byte> message, CancellationToken ct);

        /// <summary>Receives the next message.</summary>
        Task<ArraySegment<byte>> ReceiveMessageAsync(CancellationToken ct);

        /// <summary>Sends a message.</summary>
        void SendMessage(ArraySegment<byte> buffer, IProtocolMessage request = null);

        /// <summary>Sends the chunks of a message.</summary>
        void SendMessage(IList<ArraySegment<byte>> buffers, IProtocolMessage request = null);
    }

    /// <summary>
    /// Listens for connections of one protocol and opens outgoing (reverse) connections.
    /// </summary>
    public interface IProtocolListener : IDisposable
    {
        /// <summary>The settings.</summary>
        ProtocolListenerSettings Settings { get; }

        /// <summary>The state.</summary>
        ListenerState State { get; }

        /// <summary>The transport profile of the protocol.</summary>
        string TransportProfileUri { get; }

        /// <summary>Data the owner attaches to the listener.</summary>
        object UserData { get; set; }

        /// <summary>Raised for a message that no connection handler processed.</summary>
        event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Raised for a message that a connection handler processed.</summary>
        event EventHandler<MessageReceivedEventArgs> MessageProcessed;

        /// <summary>Raised when a connection opens.</summary>
        event EventHandler<ConnectionStateChangeEventArgs> ConnectionOpened;

        /// <summary>Raised when a connection closes.</summary>
        event EventHandler<ConnectionStateChangeEventArgs> ConnectionClosed;

        /// <summary>Starts listening.</summary>
        Task ListenAsync(CancellationToken ct);

        /// <summary>Opens an outgoing connection.</summary>
        Task<IProtocolConnection> ConnectAsync(Uri endpointUrl, CancellationToken ct);

        /// <summary>Stops listening and closes the connections.</summary>
        Task CloseAsync(CancellationToken ct);
    }

    /// <summary>
    /// The arguments of a received message.
    /// </summary>
    public class MessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments.
        /// </summary>
        public MessageReceivedEventArgs(IProtocolConnection connection, IProtocolMessage message)
        {
            Connection = connection;
            Message = message;
        }

        /// <summary>The connection.</summary>
        public IProtocolConnection Connection { get; }

        /// <summary>The message.</summary>
        public IProtocolMessage Message { get; }
    }

    /// <summary>
    /// The arguments of a connection that opened or closed.
    /// </summary>
    public class ConnectionStateChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="error">Good when the connection opened; the reason when it closed.</param>
        public ConnectionStateChangeEventArgs(IProtocolConnection connection, StatusCode error)
        {
            Connection = connection;
            Error = error;
        }

        /// <summary>The connection.</summary>
        public IProtocolConnection Connection { get; }

        /// <summary>Good when the connection opened; the reason when it closed.</summary>
        public StatusCode Error { get; }

        /// <summary>Whether the connection is connected.</summary>
        public bool Connected => Connection != null && Connection.State == ConnectionState.Connected;
    }
    #endregion

    #region Protocol Factory
    /// <summary>
    /// Creates the protocol listeners of the endpoints.
    /// </summary>
    public interface IProtocolFactory
    {
        /// <summary>Creates a listener.</summary>
        IProtocolListener CreateListener(ProtocolListenerSettings settings);

        /// <summary>Creates the listener settings of an endpoint URL.</summary>
        ProtocolListenerSettings CreateListenerSettings(ApplicationInstanceBase application, string transportProfileUri, Uri endpointUrl);

        /// <summary>Sets the transport profile of an endpoint description.</summary>
        void SetTransportProfile(ApplicationInstanceBase application, EndpointDescription description);
    }
    #endregion

    #region Transport Listener
    /// <summary>
    /// A service request that a transport listener received.
    /// </summary>
    public interface ITransportListenerMessage
    {
        /// <summary>The id of the secure channel.</summary>
        string SecureChannelId { get; }

        /// <summary>The endpoint URL the client connected to.</summary>
        Uri EndpointUrl { get; }

        /// <summary>The endpoint of the secure channel.</summary>
        EndpointDescription EndpointDescription { get; }

        /// <summary>The certificate of the client.</summary>
        ICertificate RemoteCertificate { get; }

        /// <summary>The certificate of the server.</summary>
        ICertificate LocalCertificate { get; }

        /// <summary>The security policy of the channel.</summary>
        string SecurityProfileUri { get; }

        /// <summary>The security mode of the channel.</summary>
        MessageSecurityMode SecurityMode { get; }

        /// <summary>The transport profile.</summary>
        string TransportProfileUri { get; }

        /// <summary>The encoding of the request.</summary>
        RequestEncoding Encoding { get; }

        /// <summary>The id of the request.</summary>
        uint RequestId { get; }

        /// <summary>The request.</summary>
        IServiceRequest Request { get; }

        /// <summary>The response, once sent.</summary>
        IServiceResponse Response { get; }

        /// <summary>Sends the response.</summary>
        void ProcessingComplete(IServiceResponse response);
    }

    /// <summary>
    /// Receives the service requests of the endpoints of one base address.
    /// </summary>
    public interface ITransportListener : IDisposable
    {
        /// <summary>Raised for each request.</summary>
        event EventHandler<TransportMessageEventArgs> MessageReceived;

        /// <summary>Raised when a reverse connection of a server arrives.</summary>
        event EventHandler<IncomingReverseConnectionOpenedEventArgs> IncomingReverseConnectionOpened;

        /// <summary>Raised when a reverse connection of a server closes.</summary>
        event EventHandler<IncomingReverseConnectionClosedEventArgs> IncomingReverseConnectionClosed;

        /// <summary>Raised when a reverse connection to a client opens.</summary>
        event EventHandler<OutgoingReverseConnectionUpdateEventArgs> OutgoingReverseConnectionOpened;

        /// <summary>Raised when a reverse connection to a client closes.</summary>
        event EventHandler<OutgoingReverseConnectionUpdateEventArgs> OutgoingReverseConnectionClosed;

        /// <summary>Raised when a secure channel opens.</summary>
        event EventHandler<OpenSecureChannelData> SecureChannelOpened;

        /// <summary>Raised when a secure channel closes.</summary>
        event EventHandler<CloseSecureChannelData> SecureChannelClosed;

        /// <summary>Starts listening on the endpoint URL.</summary>
        void Open(Uri endpointUrl, TransportListenerSettings settings);

        /// <summary>Opens reverse connections to a client.</summary>
        void OpenReverseConnect(ReverseConnectionSettings settings);

        /// <summary>Stops listening.</summary>
        void Close();
    }

    /// <summary>
    /// The client side of a connection to a server.
    /// </summary>
    public interface ITransportChannel : IDisposable
    {
        /// <summary>The endpoint of the channel.</summary>
        EndpointDescription EndpointDescription { get; }

        /// <summary>The configuration of the channel.</summary>
        EndpointConfiguration EndpointConfiguration { get; }

        /// <summary>The context for encoding the messages.</summary>
        MessageContext MessageContext { get; }

        /// <summary>The timeout of an operation in milliseconds.</summary>
        int DefaultOperationTimeout { get; set; }

        /// <summary>Raised when the connection of the channel closes.</summary>
        event EventHandler<ConnectionStateChangeEventArgs> Closed;

        /// <summary>Closes the channel.</summary>
        void Close();
    }
    #endregion

    #region Reverse Connect
    /// <summary>
    /// Reports the reverse connections that servers open to this client.
    /// </summary>
    public interface IIncomingReverseConnectionEvent
    {
        /// <summary>Raised when a server opens a reverse connection.</summary>
        event EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionOpened;

        /// <summary>The reverse connections, grouped by endpoint URL.</summary>
        IEnumerable<IncomingReverseConnectionGroup> IncomingReverseConnections { get; }
    }

    /// <summary>
    /// Manages the reverse connections that servers open to this client.
    /// </summary>
    public interface IIncomingReverseConnectionManager : IIncomingReverseConnectionEvent
    {
        /// <summary>Raised when a reverse connection closes.</summary>
        event EventHandler<IncomingReverseConnectionGroupUpdateEventArgs> IncomingConnectionClosed;
    }
    #endregion
}
