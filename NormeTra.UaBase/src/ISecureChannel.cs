using System;
using System.Collections.Generic;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The security layer of one opc.tcp connection (UA Secure Conversation): it builds and
    /// processes the Hello, OpenSecureChannel, service and CloseSecureChannel messages.
    /// </summary>
    public interface ISecureChannel : IDisposable
    {
        /// <summary>The provider that created the channel.</summary>
        ISecurityProvider SecurityProvider { get; }

        /// <summary>The settings of the channel.</summary>
        SecureChannelSettings Settings { get; }

        /// <summary>The crypto provider of the negotiated policy.</summary>
        ICryptoProvider CryptoProvider { get; }

        /// <summary>The largest buffer sent.</summary>
        uint MaxOutgoingBufferSize { get; }

        /// <summary>The largest buffer received.</summary>
        uint MaxIncomingBufferSize { get; }

        /// <summary>The largest message sent.</summary>
        uint MaxOutgoingMessageSize { get; }

        /// <summary>The largest number of chunks sent.</summary>
        uint MaxOutgoingChunkCount { get; }

        /// <summary>The largest number of chunks received.</summary>
        uint MaxIncomingChunkCount { get; }

        /// <summary>The lifetime of the channel.</summary>
        uint SecureChannelLifetime { get; }

        /// <summary>The endpoint URL.</summary>
        Uri EndpointUrl { get; }

        /// <summary>The security mode.</summary>
        MessageSecurityMode SecurityMode { get; }

        /// <summary>The URI of the security policy.</summary>
        string SecurityProfileUri { get; }

        /// <summary>Whether this is the server side of the channel.</summary>
        bool ServerSide { get; }

        /// <summary>Whether the channel may only be used for discovery.</summary>
        bool DiscoveryOnly { get; }

        /// <summary>Whether Hello and Acknowledge have been exchanged.</summary>
        bool HelloAcknowledgeComplete { get; }

        /// <summary>Whether the first security token has been issued.</summary>
        bool FirstTokenIssued { get; }

        /// <summary>The certificate of the peer.</summary>
        ICertificate RemoteCertificate { get; }

        /// <summary>The certificate of this side.</summary>
        ICertificate LocalCertificate { get; }

        /// <summary>The id of the channel.</summary>
        uint SecureChannelId { get; }

        /// <summary>The last sequence number received.</summary>
        uint RemoteSequenceNumber { get; }

        /// <summary>The id of the current token.</summary>
        uint CurrentTokenId { get; }

        /// <summary>The lifetime of the current token.</summary>
        uint TokenLifetime { get; }

        /// <summary>When the current token was created.</summary>
        DateTime TokenCreationTime { get; }

        /// <summary>The token lifetime used when none is requested.</summary>
        uint DefaultTokenLifetime { get; }

        /// <summary>The id of the previous token.</summary>
        uint PreviousTokenId { get; }

        /// <summary>The last sequence number sent.</summary>
        uint LocalSequenceNumber { get; }

        /// <summary>The last request id sent.</summary>
        uint LocalRequestId { get; }

        /// <summary>The last request id received.</summary>
        uint RemoteRequestId { get; }

        /// <summary>Whether the channel runs without security.</summary>
        bool SecurityDisabled { get; }

        /// <summary>The nonce of the client.</summary>
        byte[] ClientNonce { get; }

        /// <summary>The nonce of the server.</summary>
        byte[] ServerNonce { get; }

        /// <summary>Data the owner attaches to the channel.</summary>
        object UserData { get; set; }

        /// <summary>Creates a ReverseHello message.</summary>
        ArraySegment<byte> CreateReverseHello(string serverUri, string endpointUrl);

        /// <summary>Creates a Hello message.</summary>
        ArraySegment<byte> CreateHello(string endpointUrl, MessageSecurityMode securityMode = MessageSecurityMode.None, string securityProfileUri = null, ICertificate remoteCertificate = null);

        /// <summary>Processes a ReverseHello message.</summary>
        ReverseConnectData ProcessReverseHello(ArraySegment<byte> request);

        /// <summary>Processes a Hello message and returns the Acknowledge.</summary>
        ArraySegment<byte> ProcessHello(ArraySegment<byte> request);

        /// <summary>Processes an Acknowledge message.</summary>
        void ProcessAcknowledge(ArraySegment<byte> request);

        /// <summary>Creates an Error message.</summary>
        ArraySegment<byte> CreateErrorResponse(uint errorCode, string reason);

        /// <summary>Creates a ServiceFault for a request.</summary>
        BufferCollection CreateServiceFault(ArraySegment<byte> messageSegment, StatusCode error);

        /// <summary>Processes an Error message.</summary>
        StatusCode ProcessErrorResponse(ArraySegment<byte> request);

        /// <summary>Creates an OpenSecureChannel request.</summary>
        ArraySegment<byte> CreateOpenSecureChannelRequest(SecurityTokenRequestType requestType);

        /// <summary>Processes an OpenSecureChannel request and returns the response.</summary>
        ArraySegment<byte> ProcessOpenSecureChannelRequest(ArraySegment<byte> request);

        /// <summary>Processes an OpenSecureChannel response.</summary>
        void ProcessOpenSecureChannelResponse(ArraySegment<byte> request);

        /// <summary>Creates the chunks of a service request.</summary>
        BufferCollection CreateRequest(IServiceRequest request, out uint requestId);

        /// <summary>Creates the chunks of a service response.</summary>
        BufferCollection CreateResponse(uint requestId, IServiceRequest request, IServiceResponse response);

        /// <summary>Creates a CloseSecureChannel request.</summary>
        ArraySegment<byte> CreateCloseRequest();

        /// <summary>Processes a chunk of a service request.</summary>
        ProcessRequestData ProcessRequest(ArraySegment<byte> request);

        /// <summary>Processes a chunk of a service response.</summary>
        ProcessResponseData ProcessResponse(ArraySegment<byte> response);

        /// <summary>Processes a CloseSecureChannel request.</summary>
        void ProcessCloseRequest(ArraySegment<byte> request);
    }

    /// <summary>
    /// The settings of a secure channel.
    /// </summary>
    public class SecureChannelSettings
    {
        /// <summary>The buffers of the connection.</summary>
        public BufferManager BufferManager { get; set; }

        /// <summary>The certificates this side may use.</summary>
        public IList<ICertificate> LocalCertificates { get; set; }

        /// <summary>Whether the issuer chain is left out of the messages.</summary>
        public bool DisableIncludeChains { get; set; }

        /// <summary>The size of the buffers (chunks).</summary>
        public uint MaxBufferSize { get; set; }

        /// <summary>The largest message.</summary>
        public uint MaxMessageSize { get; set; }

        /// <summary>The largest number of chunks of a message.</summary>
        public uint MaxChunkCount { get; set; }

        /// <summary>The shortest token lifetime granted, in milliseconds.</summary>
        public uint MinTokenLifetime { get; set; }

        /// <summary>The longest token lifetime granted, in milliseconds.</summary>
        public uint MaxTokenLifetime { get; set; }

        /// <summary>The lifetime of the channel, in milliseconds.</summary>
        public uint SecureChannelLifetime { get; set; }

        /// <summary>The security policies accepted; null accepts all.</summary>
        public IList<string> AllowedSecurityProfileUris { get; set; }

        /// <summary>The security modes accepted; null accepts all.</summary>
        public IList<MessageSecurityMode> AllowedSecurityModes { get; set; }

        /// <summary>The context for encoding the messages.</summary>
        public MessageContext MessageContext { get; set; }
    }
}
