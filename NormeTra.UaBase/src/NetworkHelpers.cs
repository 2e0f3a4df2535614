using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Default ports for the OPC UA protocols
    /// </summary>
    public static class DefaultPorts
    {
        /// <summary>
        /// The TCP port used by ua-tcp.
        /// </summary>
        public static ushort UaTcp = 4840;

        /// <summary>
        /// The TCP port used by ua-https.
        /// </summary>
        public static ushort UaHttps = 4843;

        /// <summary>
        /// The TCP port used by wss.
        /// </summary>
        public static ushort Wss = 443;

        /// <summary>
        /// The TCP port used by amqps.
        /// </summary>
        public static ushort Amqps = 5671;
    }

    #region TransportMessageEventArgs Class

    /// <summary>
    /// A delegate used to receive transport listener messages in a background thread.
    /// </summary>
    public class TransportMessageEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes an instance with an message.
        /// </summary>
        public TransportMessageEventArgs(ITransportListenerMessage message)
        {
            // The message is stored as given. Null is not rejected.
            Message = message;
        }

        /// <summary>
        /// The message being transported.
        /// </summary>
        public ITransportListenerMessage Message { get; }
    }
    #endregion

    #region ReverseConnectionSettings Class

    /// <summary>
    /// Stores the settings used to open an outbound reverse connection.
    /// </summary>
    public class ReverseConnectionSettings
    {
        #region Public Properties

        /// <summary>
        /// The URI of the remote server.
        /// </summary>
        public string RemoteEndpointUrl;

        /// <summary>
        /// The URI of the local client that will be included in the CreateSession request.
        /// </summary>
        public string LocalServerUri;

        /// <summary>
        /// The endpoint URI of the local server.
        /// </summary>
        public string LocalEndpointUrl;

        /// <summary>
        /// The number of seconds to wait before reconnecting.
        /// If negative no reconnect will occur.
        /// </summary>
        public int RetryTimeout;

        /// <summary>
        /// The number of reverse connections that should be maintained.
        /// </summary>
        public int ConnectionCount;
        #endregion
    }
    #endregion

    #region OutgoingReverseConnectionUpdateEventArgs Class

    /// <summary>
    /// Reports the results of an attempt to establish an outbound reverse connection.
    /// </summary>
    public class OutgoingReverseConnectionUpdateEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes an instance with the specified parameters.
        /// </summary>
        public OutgoingReverseConnectionUpdateEventArgs(
            IProtocolConnection connection,
            ReverseConnectionSettings settings,
            StatusCode error)
        {
            // The settings object is kept by reference, so later changes to it show through this
            // event. Error holds the status of the attempt on the given connection.
            Connection = connection;
            Settings = settings;
            Error = error;
        }

        /// <summary>
        /// The protocol connection that the event applies to.
        /// </summary>
        public IProtocolConnection Connection { get; }

        /// <summary>
        /// The settings used to open the connection.
        /// </summary>
        public ReverseConnectionSettings Settings { get; }

        /// <summary>
        /// The error that occurred when trying to create the connection.
        /// </summary>
        public StatusCode Error { get; }
    }
    #endregion

    #region IncomingReverseConnectionOpenedEventArgs Class

    /// <summary>
    /// Stores the event that is raised when an outbound connection is reversed.
    /// </summary>
    public class IncomingReverseConnectionOpenedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes an instance with the specified parameters.
        /// </summary>
        public IncomingReverseConnectionOpenedEventArgs(
            IProtocolConnection connection,
            ReverseConnectData connectData)
        {
            // Both values are kept by reference and null is not rejected. Handlers see the same
            // connection object that raised the event.
            Connection = connection;
            ConnectData = connectData;
        }

        /// <summary>
        /// The protocol connection that the event applies to.
        /// </summary>
        public IProtocolConnection Connection { get; }

        /// <summary>
        /// Miscellaneous data sent by the remote server.
        /// </summary>
        public ReverseConnectData ConnectData { get; }
    }
    #endregion

    #region IncomingReverseConnectionClosedEventArgs Class

    /// <summary>
    /// Stores the event that is raised when an incoming connection is closed.
    /// </summary>
    public class IncomingReverseConnectionClosedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes an instance with the specified parameters.
        /// </summary>
        public IncomingReverseConnectionClosedEventArgs(IProtocolConnection connection)
        {
            // The connection is stored as given, so handlers can match it against the connection
            // reported when it was opened.
            Connection = connection;
        }

        /// <summary>
        /// The protocol connection that the event applies to.
        /// </summary>
        public IProtocolConnection Connection { get; }
    }
    #endregion
}
