/*
 * Implements the binary secure-channel handshake and message framing for both ends of a
 * connection. A client calls CreateHello, ProcessAcknowledge, CreateOpenSecureChannelRequest and
 * ProcessOpenSecureChannelResponse in that order, while a server answers through ProcessHello and
 * ProcessOpenSecureChannelRequest; the ReverseHello pair lets a server open the conversation
 * first. The open exchange is signed and encrypted with certificates and carries one nonce from
 * each side, and both sides derive per-token symmetric KeySets from those nonces. CreateMessage
 * then splits service messages into signed and optionally encrypted chunks, and ProcessMessage
 * checks, decrypts and reassembles incoming chunks in m_cache. Byte arrays are taken from and
 * returned to Settings.BufferManager, and m_lock guards the key sets, the sequence state and the
 * chunk cache.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using static NormeTra.UaBase.TraceBase<NormeTra.UaBase.TraceStackModuleInfo>;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A class that provides methods for sending and receiving secure messages.
    /// </summary>
    public class DefaultSecureChannel : ISecureChannel, IDisposable
    {
        #region Private Members
        
        /// <summary>
        /// The container for the symmetric security keys.
        /// </summary>
        private class KeySet
        {
            /// <summary>
            /// The key used to sign symmetric messages.
            /// </summary>
            public byte[] SigningKey;
            
            /// <summary>
            /// The key used to encrypt symmetric messages.
            /// </summary>
            public byte[] EncryptingKey;
            
            /// <summary>
            /// The initialization vector used for symmetric encryption.
            /// </summary>
            public byte[] InitializationVector;

            /// <summary>
            /// The token associated with the key set.
            /// </summary>
            public uint TokenId;
        }
        
        /// <summary>
        /// Counter shared by every instance in the process. It is seeded from the current UTC tick
        /// count reduced modulo 15485867, so the first value lies between 0 and 15485866.
        /// ProcessOpenSecureChannelRequest increments it atomically on a server's first open and
        /// truncates the result to uint to form the new SecureChannelId.
        /// </summary>
        private static long SecureChannelIds = DateTime.UtcNow.Ticks % 15485867;
        /// <summary>
        /// Set by Dispose(bool) so the crypto provider is disposed at most once, however often
        /// Dispose is called.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Serves three purposes here. It is the size of every buffer taken for Hello, Acknowledge,
        /// ReverseHello, Error and OpenSecureChannel messages. It is also the smallest send or
        /// receive buffer a peer may advertise in ParseHello or ParseAcknowledge, and
        /// AsymmetricDecrypt rejects any plaintext that would not fit in a buffer of this size.
        /// </summary>
        private const int MinMessageSize = 8192; // Hello, Acknowledge, Error, OpenSecureChannel messages.
        /// <summary>
        /// Size of the full symmetric header. It is the 16 unencrypted bytes (message type, size,
        /// channel id and token id, one uint32 each) plus the 8-byte sequence header (sequence
        /// number and request id) that CreateMessage writes in front of each chunk body.
        /// </summary>
        private const int SymmetricHeaderSize = 24;
        /// <summary>
        /// Size of the part of a symmetric chunk that stays in clear text: message type, size,
        /// channel id and token id. Encryption and decryption begin at this offset, and
        /// sequence-header decoding starts here.
        /// </summary>
        private const int UnencryptedSymmetricHeaderSize = 16;
        /// <summary>
        /// Held as a long so Interlocked.Increment can update it. Every reader reduces it modulo
        /// UInt32.MaxValue to get the uint that goes on the wire.
        /// </summary>
        private long m_localSequenceNumber;
        /// <summary>
        /// Request id counter, handled like m_localSequenceNumber. Each CreateRequest,
        /// CreateCloseRequest and CreateOpenSecureChannelRequest takes the next value from it.
        /// </summary>
        private long m_localRequestId;
        /// <summary>
        /// Guards the key-set selection, the OpenSecureChannel exchanges, the remote sequence and
        /// request ids, and m_cache against concurrent callers.
        /// </summary>
        private readonly object m_lock = new object();
        /// <summary>
        /// Holds the body segments of the chunks of the message now being reassembled. The arrays
        /// behind these segments belong to the channel until they are returned to the
        /// BufferManager, which happens when the message completes, is aborted or superseded, or
        /// when processing fails.
        /// </summary>
        private readonly BufferCollection m_cache = new BufferCollection();
        // The decrypted copy of the chunk being processed, or null when the chunk was not decrypted.
        private byte[] m_decryptedMessage;
        
        #endregion

        #region Constructors
        
        /// <summary>
        /// Initializes the instance with a set of uninitialized fields.
        /// </summary>
        /// <param name="provider">The security provider.</param>
        /// <param name="settings">The settings.</param>
        public DefaultSecureChannel(ISecurityProvider provider, SecureChannelSettings settings)
        {
            // Only stores configuration here. No crypto provider, certificate or channel id exists
            // until the Hello and OpenSecureChannel exchanges run.
            SecurityProvider = provider;
            Settings = settings;
            // A MinTokenLifetime of zero selects the fallback. For example, a setting of 0 gives a
            // DefaultTokenLifetime of 20000, and a setting of 60000 keeps 60000. A client requests
            // this value in its OpenSecureChannel request.
            DefaultTokenLifetime = (Settings.MinTokenLifetime > 0)?Settings.MinTokenLifetime:20000;
            // Same rule as the token lifetime: a zero or unset value in the settings becomes
            // 120000.
            SecureChannelLifetime = (Settings.SecureChannelLifetime > 0)?Settings.SecureChannelLifetime:120000;
        }

        /// <summary cref="IDisposable.Dispose(bool)" />
        protected virtual void Dispose(bool disposing)
        {
            // The standard dispose pattern. Managed resources are released only when called with
            // disposing true, and the flag is set in either case.
            if (!m_disposed)
            {
                if (disposing)
                {
                    // CryptoProvider stays null until CreateHello or ParseOpenSecureChannelRequest
                    // creates it, so a channel disposed before its handshake has nothing to
                    // release.
                    if (CryptoProvider != null)
                    {
                        CryptoProvider.Dispose();
                    }
                }

                // Set after disposal so a second Dispose call does not dispose the provider again.
                m_disposed = true;
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Routes the public Dispose through the shared path with disposing true, so the crypto
            // provider is released.
            Dispose(true);
        }
        #endregion

        #region ISecureChannel Members
        
        /// <inheritdoc/>
        public ISecurityProvider SecurityProvider { get; private set; }
        
        /// <inheritdoc/>
        public SecureChannelSettings Settings { get; private set; }
        
        /// <inheritdoc/>
        public ICryptoProvider CryptoProvider { get; private set; }
        
        /// <inheritdoc/>
        public uint MaxOutgoingBufferSize { get; private set; }
        
        /// <inheritdoc/>
        public uint MaxIncomingBufferSize { get; private set; }
        
        /// <inheritdoc/>
        public uint MaxOutgoingMessageSize { get; private set; }

        /// <inheritdoc/>
        public uint MaxOutgoingChunkCount { get; private set; }
        
        /// <inheritdoc/>
        public uint MaxIncomingChunkCount { get; private set; }

        /// <inheritdoc/>
        public uint SecureChannelLifetime { get; private set; }

        /// <inheritdoc/>
        public Uri EndpointUrl { get; private set; }
        
        /// <inheritdoc/>
        public MessageSecurityMode SecurityMode { get; private set; }
        
        /// <inheritdoc/>
        public string SecurityProfileUri { get; private set; }
        
        /// <inheritdoc/>
        public bool ServerSide { get; private set; }
        
        /// <inheritdoc/>
        public bool DiscoveryOnly { get; private set; }
        
        /// <inheritdoc/>
        public bool HelloAcknowledgeComplete { get; private set; }
        
        /// <inheritdoc/>
        public bool FirstTokenIssued { get; private set; }
        
        /// <inheritdoc/>
        public ICertificate RemoteCertificate { get; private set; }
        
        /// <inheritdoc/>
        public ICertificate LocalCertificate { get; private set; }

        /// <inheritdoc/>
        public uint SecureChannelId { get; private set; }
        
        /// <inheritdoc/>
        public uint RemoteSequenceNumber { get; private set; }

        /// <inheritdoc/>
        public uint CurrentTokenId { get; private set; }
        
        /// <inheritdoc/>
        public uint TokenLifetime { get; private set; }
        
        /// <summary>
        /// Keys derived with ServerNonce as the secret and ClientNonce as the seed. The client uses
        /// them to sign and encrypt requests, and the server uses them to verify and decrypt those
        /// requests, through SelectKeySetForRequest.
        /// </summary>
        private KeySet CurrentClientKeySet { get; set; }
        
        /// <summary>
        /// The client key set that was current before the last token change. It is kept so request
        /// chunks that still carry the previous token id can be verified after a renew.
        /// </summary>
        private KeySet PreviousClientKeySet { get; set; }
        
        /// <summary>
        /// Keys derived with ClientNonce as the secret and ServerNonce as the seed, which is the
        /// reverse order of the client set. These keys protect responses and are chosen through
        /// SelectKeySetForResponse.
        /// </summary>
        private KeySet CurrentServerKeySet { get; set; }
        
        /// <summary>
        /// The server key set that was current before the last token change. A server keeps
        /// answering with it until the client has shown that it uses the new token.
        /// </summary>
        private KeySet PreviousServerKeySet { get; set; }

        /// <summary>
        /// Chooses between the current and the previous keys when an outgoing message passes no
        /// token id. A server sets it to false right after issuing a token, and it becomes true
        /// only when a request arrives under the current token id. A client sets it to true as soon
        /// as it has processed the OpenSecureChannel response.
        /// </summary>
        private bool IsCurrentKeySetActive { get; set; }
        
        /// <summary>
        /// Gets the next sequence number to use.
        /// </summary>
        /// <returns>The next local sequence number.</returns>
        private uint IncrementSequenceNumber()
        {
            // Interlocked.Increment makes concurrent calls get distinct values. The modulo keeps
            // the result between 0 and 4294967294: the first call returns 1, and after 4294967295
            // increments the result wraps to 0.
            return (uint)(Interlocked.Increment(ref m_localSequenceNumber) % UInt32.MaxValue);
        }

        /// <summary>
        /// Gets the next request ID to use.
        /// </summary>
        /// <returns>The next local request ID.</returns>
        private uint IncremenRequestId()
        {
            // Same scheme as IncrementSequenceNumber, applied to the request id counter. Every
            // chunk of one request shares the value returned here.
            return (uint)(Interlocked.Increment(ref m_localRequestId)%UInt32.MaxValue);
        }
        
        /// <summary>
        /// Selects the key set for a reponse message.
        /// </summary>
        /// <param name="tokenId">The processed token id. If 0 the selection is based on the IsCurrentKeySetActive flag.</param>
        /// <returns>The selected key set.</returns>
        private KeySet SelectKeySetForResponse(uint tokenId = 0)
        {
            // The lock makes sure the flag and key-set reads form one consistent snapshot while
            // ProcessOpenSecureChannelRequest may be replacing the key sets.
            lock (m_lock)
            {
                // Token id 0 means the keys are for an outgoing response rather than for verifying
                // a received chunk.
                if (tokenId == 0)
                {
                    // The server answers with the previous keys until the client has switched. For
                    // example, right after a renew IsCurrentKeySetActive is false and a previous
                    // set exists, so the previous set is returned. After the first open there is
                    // no previous set, so the current one is used.
                    return (IsCurrentKeySetActive || PreviousServerKeySet == null)?CurrentServerKeySet:PreviousServerKeySet;
                }

                // check for use of the current token.
                if (CurrentTokenId == tokenId)
                {
                    // A chunk signed under the newest token is checked with the newest server
                    // keys.
                    return CurrentServerKeySet;
                }
                
                // CheckMessage lets through only the current or the previous token id, so any id
                // that reaches this line is the previous one.
                return PreviousServerKeySet;
            }
        }
        
        /// <summary>
        /// Selects the key set for a request message.
        /// </summary>
        /// <param name="tokenId">The current token. If 0 the selection is based on the IsCurrentKeySetActive flag.</param>
        /// <returns>The selected key set.</returns>
        private KeySet SelectKeySetForRequest(uint tokenId = 0)
        {
            // Takes the same lock as SelectKeySetForResponse, because this method can also change
            // IsCurrentKeySetActive.
            lock (m_lock)
            {
                if (tokenId == 0)
                {
                    // For an outgoing request, the client uses the current keys unless the active
                    // flag is off and an older set exists. On a client the flag is set to true
                    // after each response, so the current set is normally chosen.
                    return (IsCurrentKeySetActive || PreviousClientKeySet == null)?CurrentClientKeySet:PreviousClientKeySet;
                }

                // check for use of the current token.
                if (CurrentTokenId == tokenId)
                {
                    // Receiving a request under the current token shows that the peer has switched
                    // to it. From this point, responses selected with token id 0 also use the
                    // current keys.
                    IsCurrentKeySetActive = true;
                    return CurrentClientKeySet;
                }
                
                // Only the previous token id can reach this line, because CheckMessage has already
                // rejected every other value.
                return PreviousClientKeySet;
            }
        }
        
        /// <inheritdoc/>
        public DateTime TokenCreationTime { get; private set; }
        
        /// <inheritdoc/>
        public uint DefaultTokenLifetime { get; private set; }
        
        /// <inheritdoc/>
        public uint PreviousTokenId { get; private set; }
        
        /// <inheritdoc/>
        public uint LocalSequenceNumber { get { return (uint)(m_localSequenceNumber % UInt32.MaxValue); } }
        
        /// <inheritdoc/>
        public uint LocalRequestId { get { return (uint)(m_localRequestId % UInt32.MaxValue); } }
        
        /// <inheritdoc/>
        public uint RemoteRequestId { get; private set; }
        
        /// <inheritdoc/>
        public bool SecurityDisabled { get; private set; }
        
        /// <inheritdoc/>
        public byte[] ClientNonce { get; private set; }
        
        /// <inheritdoc/>
        public byte[] ServerNonce { get; private set; }
        
        /// <inheritdoc/>
        public object UserData { get; set; }
        
        /// <inheritdoc/>
        public ArraySegment<byte> CreateReverseHello(
            string serverUri, 
            string endpointUrl)
        {
            // Both strings must be absolute, well-formed URIs and at most 4096 characters long. A
            // violation throws ArgumentException before any buffer is taken. ProcessReverseHello
            // checks the same limits on the receiving side.
            if (serverUri == null || !Uri.IsWellFormedUriString(serverUri, UriKind.Absolute))
            {
                throw new ArgumentException("ServerUri is not a valid URL.", "serverUri");
            }
                
            if (endpointUrl == null || !Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
            {
                throw new ArgumentException("EndpointUrl is not a valid URL.", "endpointUrl");
            }
                
            // The 4096-character limit matches the check in ProcessReverseHello, so a message
            // built here passes that parser.
            if (serverUri.Length > 4096)
            {
                throw new ArgumentException("ServerUri is too long.", "serverUri");
            }
                 
            // The same length limit applies to the endpoint URL.
            if (endpointUrl.Length > 4096)
            {
                throw new ArgumentException("EndpointUrl is too long.", "endpointUrl");
            }
                 
            // set flag.
            ServerSide = false;

            // create a buffer.
            byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateReverseHello");

            // The buffer goes back to the pool only if encoding throws. On success, the caller
            // owns the array behind the returned segment and must return it.
            try
            {
                // encode the message.
                using (BinaryEncoder encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                {
                    // The header is the message type followed by a size placeholder. The size is
                    // patched once the whole message has been written.
                    encoder.WriteUInt32(null, TcpMessageType.ReverseHello);
                    // The size is not known yet, so zero is written here and overwritten below.
                    encoder.WriteUInt32(null, 0);
                    // Both URIs follow the 8-byte header in the order that ProcessReverseHello
                    // reads them.
                    encoder.WriteString(null, serverUri);
                    encoder.WriteString(null, endpointUrl);

                    // update the message size.
                    int size = encoder.Position;
                    // The size field sits at offset 4. The encoder jumps there, writes the total
                    // length and then moves back to the end, so the size field and the returned
                    // segment both cover the whole message.
                    encoder.Position = 4;
                    encoder.WriteUInt32(null, (uint)size);
                    encoder.Position = size;

                    // The segment covers only the encoded bytes, not the whole MinMessageSize
                    // buffer.
                    return new ArraySegment<byte>(buffer, 0, size);
                }
            }
            catch
            {
                Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateReverseHello");
                throw;
            }
        }

        /// <inheritdoc/>
        public ArraySegment<byte> CreateHello(
            string endpointUrl,
            MessageSecurityMode securityMode = MessageSecurityMode.None,
            string securityProfileUri = null,
            ICertificate remoteCertificate = null)
        {
             // A null or relative URL throws at once, before any channel state is changed.
             if (endpointUrl == null || !Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
             {
                 throw new ArgumentException("EndpointUrl is not a valid URL.", "endpointUrl");
             }
            
             // the none mode does not accept additional parameters.
             if (securityMode == MessageSecurityMode.None)
             {
                 // In None mode the supplied profile is ignored and replaced by the None policy,
                 // and security is turned off for the whole channel.
                 securityProfileUri = SecurityPolicies.None;
                 SecurityDisabled = true;
             }
             
             // if no security profile is specified then use the None profile.
             else if (securityProfileUri == null)
             {
                 // With a security mode other than None and no profile, the channel still falls
                 // back to the None policy with security disabled.
                 securityProfileUri = SecurityPolicies.None;
                 SecurityDisabled = true;
             }
                
             // must specify a certificate if an asymmetric profile.
             else if (securityProfileUri != SecurityPolicies.None)
             {
                 // A real security profile needs the server certificate, because the
                 // OpenSecureChannel request is encrypted with it and its thumbprint is sent.
                 if (remoteCertificate == null)
                 {
                     throw new ArgumentNullException("remoteCertificate");
                 }
             }

             // update context.
             EndpointUrl = new Uri(endpointUrl);
             // These fields are assigned before the allow-list and certificate checks, so a later
             // throw leaves them set to the rejected values.
             SecurityMode = securityMode;
             SecurityProfileUri = securityProfileUri;
             RemoteCertificate = remoteCertificate;
             ServerSide = false;

             // check if the profile is allowed.
             if (Settings.AllowedSecurityProfileUris != null)
             {
                 // When an allow-list is configured, the resolved profile must appear in it, and
                 // this applies to the None policy as well. A null list means that no restriction
                 // is applied.
                 if (Settings.AllowedSecurityProfileUris.IndexOf(securityProfileUri) < 0)
                 {
                     throw new ArgumentException("Security profile is not allowed.", "securityProfileUri");
                 }
             }
             
             // create the crypto provider.
             CryptoProvider = SecurityProvider.CreateCryptoProvider(new CryptoProviderSettings()
             {
                 SecurityProfileUri = SecurityProfileUri
             });

             // check the certificate.
             if (!CryptoProvider.IsCertificateAllowed(RemoteCertificate))
             {
                 // The remote certificate must suit the chosen profile. The check runs after the
                 // crypto provider has been created, so a failure here leaves that provider
                 // assigned.
                 throw new ArgumentException("Server certificate does not support the specified security profile.", "remoteCertificate");
             }
             
             // make sure there is a local certificate.
             LocalCertificate = null;

             // The first local certificate that the provider accepts is used, so the order of
             // Settings.LocalCertificates decides which one is chosen when several fit.
             if (Settings.LocalCertificates != null)
             {
                 // check for a supported certificate.
                 foreach (ICertificate instance in Settings.LocalCertificates)
                 {
                     // check if the profile supports the certificate.
                     if (CryptoProvider.IsCertificateAllowed(instance))
                     {
                         // The chosen certificate signs the OpenSecureChannel request and decrypts
                         // the response.
                         LocalCertificate = instance;
                         break;
                     }
                 }
             }

             // check if all is well.
             if (LocalCertificate == null && !SecurityDisabled)
             {
                 // With security enabled, a usable local certificate is required. With security
                 // disabled, the channel continues with LocalCertificate set to null.
                 throw new ArgumentException("No available certificate supports the specified security profile.", "securityProfileUri");
             }

             // create a buffer.
             byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateHello");
 
             // On failure the buffer goes back to the pool. On success the caller owns it.
             try
             {            
                 // encode the message.
                 using (BinaryEncoder encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                 {
                     // The Hello layout is: type, size placeholder, protocol version, receive
                     // buffer size, send buffer size, max message size, max chunk count and
                     // endpoint URL. ParseHello reads the fields in this order.
                     encoder.WriteUInt32(null, TcpMessageType.Hello);
                     encoder.WriteUInt32(null, 0);
                     encoder.WriteUInt32(null, TcpProtocol.Version);
                     // The local MaxBufferSize is advertised as both the receive and the send
                     // buffer size.
                     encoder.WriteUInt32(null, Settings.MaxBufferSize);
                     encoder.WriteUInt32(null, Settings.MaxBufferSize);
                     encoder.WriteUInt32(null, Settings.MaxMessageSize);
                     
                     // the max message size takes precedence.
                     uint maxChunkCount = Settings.MaxChunkCount;
                     
                     // The message size limit takes precedence over the configured chunk count. If
                     // the count is zero or at least the number of buffers needed for a
                     // maximum-size message, it is replaced by that number rounded up. For
                     // example, MaxMessageSize 100000 with MaxBufferSize 65536 gives 1 with a
                     // remainder, so the count becomes 2; a configured count of 1 would be kept.
                     if (maxChunkCount == 0 || maxChunkCount >= Settings.MaxMessageSize/Settings.MaxBufferSize)
                     {
                         maxChunkCount = Settings.MaxMessageSize/Settings.MaxBufferSize;
                         
                         // Rounds up, so that a final partial buffer also counts as a chunk.
                         if (Settings.MaxMessageSize%Settings.MaxBufferSize > 0)
                         {
                             maxChunkCount++;
                         }
                     }
                     
                     // The chunk count written here is computed on the spot and is not stored on
                     // the channel.
                     encoder.WriteUInt32(null, maxChunkCount);
                     encoder.WriteString(null, endpointUrl);
                     
                     // update the message size.
                     int size = encoder.Position;
                     // The size is patched the same way as in CreateReverseHello.
                     encoder.Position = 4;
                     encoder.WriteUInt32(null, (uint)size);
                     encoder.Position = size;
     
                     return new ArraySegment<byte>(buffer, 0, size);
                 }
             }
             catch
             {
                 Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateHello");
                 throw;
             }
        }
        
        /// <summary>
        /// Processes the Hello message received from the client.
        /// </summary>
        /// <param name="request">The request.</param>
        private void ParseHello(ArraySegment<byte> request)
        {
            // check current state.
            if (HelloAcknowledgeComplete || !ServerSide)
            {
                // A Hello is accepted only by a server that has not yet completed the Hello and
                // Acknowledge exchange, so a second Hello is rejected.
                throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected Hello message.");
            }

            // The flag is set before the body is decoded. A malformed Hello therefore uses up the
            // only Hello the channel accepts.
            HelloAcknowledgeComplete = true;
            
            // decode the message.
            using (BinaryDecoder decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                // check the header.
                if (decoder.ReadUInt32(null) != TcpMessageType.Hello)
                {
                    // The type must be Hello even though the caller routed the message here.
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a Hello message.");
                }

                // The declared message size is read past and not checked.
                decoder.ReadUInt32(null);

                // read the protocol version.
                if (decoder.ReadUInt32(null) != TcpProtocol.Version)
                {
                    // The exact protocol version must match. No negotiation of a lower version is
                    // done.
                    throw new StatusException(StatusCodes.BadProtocolVersionUnsupported, "UA TCP protocol version unsupported.");
                }

                // read buffer sizes.
                uint maxInputBufferSize = decoder.ReadUInt32(null);
                // The peer's receive buffer limits what this side may send, and anything below
                // 8192 bytes is refused. For example, a peer that offers 131072 while the local
                // MaxBufferSize is 65536 gets 65536, and a peer that offers 4096 causes an
                // exception.
                if (maxInputBufferSize < MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadTcpInternalError, "Receive buffer size too small.");
                }
                // The outgoing buffer size is the smaller of the peer's receive size and the local
                // MaxBufferSize.
                MaxOutgoingBufferSize = (maxInputBufferSize > Settings.MaxBufferSize)?Settings.MaxBufferSize:maxInputBufferSize;

                // The peer's send buffer limits the size of incoming chunks, and the same
                // 8192-byte floor applies.
                uint maxOutputBufferSize = decoder.ReadUInt32(null);
                if (maxOutputBufferSize < MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadTcpInternalError, "Send buffer size too small.");
                }
                // The incoming buffer size, clamped the same way, later limits the chunks that
                // CheckMessage accepts and sets MaxIncomingChunkCount.
                MaxIncomingBufferSize = (maxOutputBufferSize > Settings.MaxBufferSize)?Settings.MaxBufferSize:maxOutputBufferSize;

                // read the remaining values.
                MaxOutgoingMessageSize = decoder.ReadUInt32(null);
                // Zero values for the message size and chunk count are replaced with defaults
                // below.
                MaxOutgoingChunkCount = decoder.ReadUInt32(null);

                // read the endpoint URL.
                string endpointUrl = decoder.ReadString(null);

                // check the endpoint URL.
                if (!Uri.IsWellFormedUriString(endpointUrl,UriKind.Absolute))
                {
                    // The URL must be absolute and well formed. Unlike ReverseHello, no length
                    // limit is applied here.
                    throw new StatusException(StatusCodes.BadTcpEndpointUrlInvalid, "The endpoint URL in the hello was not valid: {0}", endpointUrl);
                }

                // dump data if requested.
                if (TraceStackModuleInfo.IncludeData)
                {
                    // Writes the raw and the negotiated values to the trace only when data tracing
                    // is enabled.
                    TraceBlock block = StartDataBlock();
                    Data(block, "DefaultSecureChannel.ParseHello {");
                    Data(block, "   receiveBufferSize = {0}", maxInputBufferSize);
                    Data(block, "   sendBufferSize = {0}", maxOutputBufferSize);
                    Data(block, "   MaxIncomingBufferSize = {0}", MaxIncomingBufferSize);
                    Data(block, "   MaxOutgoingMessageSize = {0}", MaxOutgoingMessageSize);
                    Data(block, "   MaxOutgoingChunkCount = {0}", MaxOutgoingChunkCount);
                    Data(block, "   endpointUrl = {0}", endpointUrl);
                    Data(block, "}");
                    EndDataBlock(block);
                }

                // get the endpoint.
                EndpointUrl = new Uri(endpointUrl);

                // limit message size
                if (MaxOutgoingMessageSize == 0)
                {
                    // A peer message size of zero is replaced by the local MaxMessageSize.
                    MaxOutgoingMessageSize = Settings.MaxMessageSize;
                }

                // limit chunk count
                if (MaxOutgoingChunkCount == 0)
                {
                    // Derives a chunk count from the negotiated sizes with one extra chunk. For
                    // example, 4194304 divided by 65536 gives 64, so the count becomes 65.
                    MaxOutgoingChunkCount = ((MaxOutgoingMessageSize / MaxOutgoingBufferSize) + 1);
                }
            }
        }
        
        /// <inheritdoc/>
        public ReverseConnectData ProcessReverseHello(ArraySegment<byte> request)
        {
            // the client accepted the server uri.
            ServerSide = true;

            // check current state.
            if (HelloAcknowledgeComplete)
            {
                // A ReverseHello is refused once the Hello and Acknowledge exchange has completed.
                // ServerSide has already been set to true above, even when this check throws.
                throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected ReverseHello message.");
            }

            // decode the message.
            string serverUri;
            // Declared outside the using block so the values remain available after the decoder
            // has been disposed.
            string endpointUrl;

            // Decodes only the segment that was passed in. The channel takes no buffer, and the
            // caller keeps ownership of the array.
            using (BinaryDecoder decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                // check the header.
                if (decoder.ReadUInt32(null) != TcpMessageType.ReverseHello)
                {
                    // Any type other than ReverseHello is rejected, including Error messages.
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a ReverseHello message.");
                }

                // The declared size is read past without being checked.
                decoder.ReadUInt32(null);

                // read the server URI.
                serverUri = decoder.ReadString(null);

                // check the server URI.
                if (serverUri == null || serverUri.Length > 4096 || !Uri.IsWellFormedUriString(serverUri, UriKind.Absolute))
                {
                    // Applies the same rules that CreateReverseHello enforces when sending: the
                    // value must be non-null, at most 4096 characters and an absolute URI.
                    throw new StatusException(StatusCodes.BadTcpEndpointUrlInvalid, "The serverUri in the ReverseHello was not valid: {0}", serverUri);
                }
                
                // read the endpoint URL.
                endpointUrl = decoder.ReadString(null);

                // check the endpoint URL.
                if (endpointUrl == null || endpointUrl.Length > 4096 || !Uri.IsWellFormedUriString(endpointUrl, UriKind.Absolute))
                {
                    // The endpoint URL is checked by the same three rules as the server URI.
                    throw new StatusException(StatusCodes.BadTcpEndpointUrlInvalid, "The endpointUrl in the ReverseHello was not valid: {0}", endpointUrl);
                }

                // dump data if requested.
                if (TraceStackModuleInfo.IncludeData)
                {
                    // Traces the two URIs only when data tracing is enabled.
                    TraceBlock block = StartDataBlock();
                    Data(block, "DefaultSecureChannel.ParseReverseHello {");
                    Data(block, "   serverUri = {0}", serverUri);
                    Data(block, "   endpointUrl = {0}", endpointUrl);
                    Data(block, "}");
                    EndDataBlock(block);
                }
            }

            // return the data.
            return new ReverseConnectData()
            {
                ServerUri = serverUri,
                EndpointUrl = endpointUrl,
            };
        }
        
        /// <inheritdoc/>
        public ArraySegment<byte> ProcessHello(ArraySegment<byte> request)
        {
            // the client accepted the server uri.
            ServerSide = true;

            // parse the hello.
            ParseHello(request);
            
            // create a buffer.
            int size = 0;
             // The Acknowledge is built only after ParseHello has succeeded, so no buffer is taken
             // for a rejected Hello.
             byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.ProcessHello");
             // On failure the buffer is returned to the pool. On success the caller owns it.
             try
             {
                // The Acknowledge layout mirrors the Hello layout without a URL, and
                // ParseAcknowledge reads it in this order.
                using (BinaryEncoder encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                {
                    encoder.WriteUInt32(null, TcpMessageType.Acknowledge);
                    encoder.WriteUInt32(null, 0);
                    encoder.WriteUInt32(null, TcpProtocol.Version);
                    // The Acknowledge sends back the negotiated incoming size as this side's
                    // receive buffer and the negotiated outgoing size as its send buffer.
                    encoder.WriteUInt32(null, MaxIncomingBufferSize);
                    encoder.WriteUInt32(null, MaxOutgoingBufferSize);
                    // The local maximum message size is advertised. The peer's own value was
                    // stored separately in MaxOutgoingMessageSize.
                    encoder.WriteUInt32(null, Settings.MaxMessageSize);
                    // Must run after ParseHello, because the calculation uses the negotiated
                    // MaxIncomingBufferSize.
                    MaxIncomingChunkCount = CalculateMaxIncomingChunkCount();
                    encoder.WriteUInt32(null, MaxIncomingChunkCount);

                    // update the message size.
                    size = encoder.Position;
                    encoder.Position = 4;
                    encoder.WriteUInt32(null, (uint)size);
                    encoder.Position = size;
                }
                
                // The size is captured inside the using block and used to build the segment after
                // the encoder has been disposed.
                return new ArraySegment<byte>(buffer, 0, size);
            }
            catch
            {
                Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.ProcessHello");
                throw;
            }
        }
        
        /// <summary>
        /// Encodes the padding at the end of an asymmetric message.
        /// </summary>
        /// <param name="encoder">The encoder.</param>
        /// <param name="certificate">The certificate.</param>
        /// <param name="startOfEncryption">The start of encryption.</param>
        /// <param name="signatureSize">Size of the signature.</param>
        private void EncodeAsymmetricPadding(
            BinaryEncoder encoder,
            ICertificate certificate,
            int startOfEncryption, 
            int signatureSize)
        {
            // With security disabled, no padding is written and no signature space is reserved, so
            // the encoder position does not change.
            if (!SecurityDisabled)
            {
                // calculate the minimum padding.
                int plainTextSize = encoder.Position - startOfEncryption;

                // The padding count takes 2 bytes when the certificate's reported public key size
                // is above 2048, and 1 byte otherwise. AsymmetricDecrypt makes the same choice on
                // the receiving side.
                int paddingSize = PlatformUtils.GetPublicKeySize(certificate) > 2048 ? 2 : 1;      

                // The provider's padding calculation must see the full plaintext, including the
                // count bytes and the signature that will follow.
                plainTextSize += paddingSize;
                plainTextSize += signatureSize;

                // The number of extra padding bytes needed for the encrypted length, as reported
                // by the provider for this certificate.
                int extraPadding = CryptoProvider.GetAsymmetricPadding(certificate, plainTextSize);


                // format the padding.
                byte paddingByte = (byte)(extraPadding & 0xFF);
                // Writes the low byte of the count, then extraPadding more copies of it, then the
                // high byte when the 2-byte form is used. For example, a count of 5 in the 1-byte
                // form gives six bytes of value 5. A count of 300 in the 2-byte form gives 301
                // bytes of value 44 followed by a byte of 1.
                encoder.WriteByte(null, paddingByte);
                
                for (int ii = 0; ii < extraPadding; ii++)
                {
                    encoder.WriteByte(null, paddingByte);
                }

                // The high byte is written last, so it sits directly before the signature, where
                // AsymmetricDecrypt reads it first.
                if (paddingSize > 1)
                {
                    encoder.WriteByte(null, (byte)((extraPadding & 0x0000FF00) >> 8));
                }

                // advance past the signature.
                encoder.Position += signatureSize;
            }
        }
        
        /// <summary>
        /// Calculates the max incoming chunk count.
        /// </summary>
        /// <returns></returns>
        private uint CalculateMaxIncomingChunkCount()
        {
            // the max message size takes precedence.
            uint maxChunkCount = Settings.MaxChunkCount;

            // Uses the same rule as the chunk count in CreateHello, but based on the negotiated
            // MaxIncomingBufferSize. For example, MaxMessageSize 4194304 and an incoming buffer of
            // 65536 give exactly 64. A configured MaxChunkCount of 10 is kept, because it is below
            // that limit.
            if (maxChunkCount == 0 || maxChunkCount >= Settings.MaxMessageSize / MaxIncomingBufferSize)
            {
                maxChunkCount = Settings.MaxMessageSize / MaxIncomingBufferSize;

                // Rounds up when the message size is not a whole multiple of the buffer size.
                if (Settings.MaxMessageSize % MaxIncomingBufferSize > 0)
                {
                    maxChunkCount++;
                }
            }

            // ProcessMessage uses this value to refuse a message once that many chunks are already
            // cached.
            return maxChunkCount;
        }

        /// <summary>
        /// Parses the acknowledge message.
        /// </summary>
        /// <param name="request">The request.</param>
        private void ParseAcknowledge(ArraySegment<byte> request)
        {
            // check the this call should not have been made.
            if (HelloAcknowledgeComplete || ServerSide)
            {
                // An Acknowledge is valid only on a client that has not finished the Hello
                // exchange.
                throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected Acknowledge message.");
            }
            
            // As in ParseHello, the flag is set before decoding, so a bad Acknowledge cannot be
            // followed by a second one.
            HelloAcknowledgeComplete = true;

            // decode the message.
            using (BinaryDecoder decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                // check the header.
                uint messageType = decoder.ReadUInt32(null);
                if (messageType != TcpMessageType.Acknowledge)
                {
                    // A peer can refuse the Hello with an Error message. That message is decoded
                    // again from the start, and its code and reason are carried out in an
                    // ErrorMessageStatusException.
                    if (messageType == TcpMessageType.Error)
                    {
                        throw new ErrorMessageStatusException(ProcessErrorResponse(request));
                    }
                    
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a Acknowledge message.");
                }

                // read the message size.
                uint messageSize = decoder.ReadUInt32(null);
                // The declared size is compared with the local MaxBufferSize, because no buffer
                // size has been negotiated yet at this point.
                if (messageSize > Settings.MaxBufferSize)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTooLarge, "Acknowledge chunk is too large.");
                }

                // read the protocol version.
                if (decoder.ReadUInt32(null) != TcpProtocol.Version)
                {
                    // A version mismatch is reported as an internal TCP error here, while
                    // ParseHello uses BadProtocolVersionUnsupported.
                    throw new StatusException(StatusCodes.BadTcpInternalError, "UA TCP protocol version unsupported.");
                }

                // read the receive buffer size.
                uint maxInputBufferSize = decoder.ReadUInt32(null);
                // The peer's receive size limits what this side sends. It has the same 8192-byte
                // floor and clamping as in ParseHello.
                if (maxInputBufferSize < MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadTcpInternalError, "Receive buffer size too small.");
                }
                // The outgoing buffer size is the smaller of the advertised value and the local
                // MaxBufferSize.
                MaxOutgoingBufferSize = (maxInputBufferSize > Settings.MaxBufferSize)?Settings.MaxBufferSize:maxInputBufferSize;

                // read the send buffer size.
                uint maxOutputBufferSize = decoder.ReadUInt32(null);
                // The peer's send size limits incoming chunks and must also be at least 8192
                // bytes.
                if (maxOutputBufferSize < MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadTcpInternalError, "Send buffer size too small.");
                }
                // The incoming buffer size is clamped the same way and feeds the chunk count
                // calculated below.
                MaxIncomingBufferSize = (maxOutputBufferSize > Settings.MaxBufferSize)?Settings.MaxBufferSize:maxOutputBufferSize;

                // read the message size and chunk count.
                MaxOutgoingMessageSize = decoder.ReadUInt32(null);
                MaxOutgoingChunkCount = decoder.ReadUInt32(null);
                // Computed after MaxIncomingBufferSize has been set, because the calculation
                // divides by it.
                MaxIncomingChunkCount = CalculateMaxIncomingChunkCount();

                // dump data if requested.
                if (TraceStackModuleInfo.IncludeData)
                {
                    // Traces the advertised and the negotiated values only when data tracing is
                    // enabled.
                    TraceBlock block = StartDataBlock();
                    Data(block, "DefaultSecureChannel.ParseAcknowledge {");
                    Data(block, "   receiveBufferSize = {0}", maxInputBufferSize);
                    Data(block, "   sendBufferSize = {0}", maxOutputBufferSize);
                    Data(block, "   MaxIncomingBufferSize = {0}", MaxIncomingBufferSize);
                    Data(block, "   MaxOutgoingMessageSize = {0}", MaxOutgoingMessageSize);
                    Data(block, "   MaxOutgoingChunkCount = {0}", MaxOutgoingChunkCount);
                    Data(block, "}");
                    EndDataBlock(block);
                }

                // limit message size
                if (MaxOutgoingMessageSize == 0)
                {
                    // A zero message size from the peer is replaced by the local MaxMessageSize.
                    MaxOutgoingMessageSize = Settings.MaxMessageSize;
                }

                // limit chunk count
                if (MaxOutgoingChunkCount == 0)
                {
                    // A zero chunk count is replaced by the quotient plus one. For example,
                    // 4194304 and 65536 give 65.
                    MaxOutgoingChunkCount = ((MaxOutgoingMessageSize/MaxOutgoingBufferSize)+1);
               }
            }
        }
        
        /// <inheritdoc/>
        public void ProcessAcknowledge(ArraySegment<byte> request)
        {
            // Runs the parse under the channel lock so the negotiated sizes are not seen
            // half-updated.
            lock (m_lock)
            {
                ParseAcknowledge(request);
            }
        }
        
        /// <inheritdoc/>
        public ArraySegment<byte> CreateErrorResponse(uint errorCode, string reason)
        {
            // create a buffer.
            byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateErrorResponse");

            try
            {            
                // encode the message.
                using (BinaryEncoder encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                {
                    // The Error layout is: type, size placeholder, code, reason.
                    // ProcessErrorResponse reads it in this order.
                    encoder.WriteUInt32(null, TcpMessageType.Error);
                    encoder.WriteUInt32(null, 0);
                    encoder.WriteUInt32(null, errorCode);

                    // For BadSecurityChecksFailed the reason is replaced with a null string, so
                    // the peer learns only the code and none of the local detail.
                    if (errorCode == StatusCodes.BadSecurityChecksFailed)
                    {
                        encoder.WriteString(null, null);
                    }
                    else
                    {
                        encoder.WriteString(null, reason);
                    }
                    
                    // update the message size.
                    int size = encoder.Position;
                    // Patches the size field the same way as the other handshake builders.
                    encoder.Position = 4;
                    encoder.WriteUInt32(null, (uint)size);
                    encoder.Position = size;
 
                    return new ArraySegment<byte>(buffer, 0, size);
                }
            }
            catch
            {
                // The buffer is returned only on failure. On success the caller owns the array.
                Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateErrorResponse");
                throw;
            }
        }
        
        /// <summary>
        /// Recovers the RequestHeader of a received request so that CreateServiceFault can copy its
        /// RequestHandle. The body is decoded together with any chunks already cached, and every
        /// cached buffer is released afterwards.
        /// </summary>
        private RequestHeader GetRequestHeader(byte[] message, int offset, int endOfData)
        {
            // Takes the lock because the method adds to and clears m_cache, which ProcessMessage
            // shares.
            lock (m_lock)
            {
                // This decoder only reads past the sequence header. The body itself starts at
                // SymmetricHeaderSize.
                using (BinaryDecoder decoder = new BinaryDecoder(message, offset + UnencryptedSymmetricHeaderSize, endOfData - UnencryptedSymmetricHeaderSize, Settings.MessageContext))
                {
                    decoder.ReadUInt32(null); //skip the sequence number;
                    decoder.ReadUInt32(null);  //skip the request id;

                    // Appends this chunk's body, which runs from after the 24-byte header to
                    // endOfData, to any chunks already cached. The segment keeps a reference to
                    // the message array, which is returned in the finally block below.
                    m_cache.Add(new ArraySegment<byte>(message, offset + SymmetricHeaderSize, endOfData - SymmetricHeaderSize));
                }
                RequestHeader requestHeader;

                // The stream reads across all cached segments in order, so a header that began in
                // an earlier chunk is read correctly.
                BufferStream stream = new BufferStream(m_cache);

                try
                {
                    using (BinaryDecoder decoder = new BinaryDecoder(stream, Settings.MessageContext))
                    {
                        // The type NodeId comes before the body, and the RequestHeader is the
                        // first field of the body.
                        decoder.ReadNodeId(null); //skip node ID
                        requestHeader = (RequestHeader)decoder.ReadEncodeable(null, typeof(RequestHeader));
                    }
                }
                finally
                {
                    // Every cached array is returned, including the one added above, and the cache
                    // is cleared whether or not decoding succeeded.
                    foreach (ArraySegment<byte> segment in m_cache)
                    {
                        Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                    }

                    m_cache.Clear();
                }
                // A RequestHeader is returned only if decoding succeeded. Otherwise the exception
                // propagates after the cleanup above.
                return requestHeader;
            }
        }
        
        /// <inheritdoc/>
        public BufferCollection CreateServiceFault(ArraySegment<byte> messageSegment, StatusCode error)
        {
            // Builds a ServiceFault reply for a received request chunk. The chunk is checked,
            // decrypted and verified like a normal request, and then the fault is addressed to its
            // request id and request handle.
            byte[] message = messageSegment.Array;
            int size = messageSegment.Count;
            int offset = messageSegment.Offset;

            uint messageType;
            int messageSize;
            uint tokenId;
            int startOfEncryption;
            // Validates the 16-byte header and returns the token id that is used to pick the keys.
            CheckMessage(message, offset, size, out messageType, out messageSize, out tokenId, out startOfEncryption);

            // select the keyset.
            KeySet keyset = SelectKeySetForRequest(tokenId);

            // When security is off, the data runs to the declared message size.
            int endOfData = messageSize;

            // decrypt the body of the message.
            if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
            {
                // Replaces message and offset with a decrypted copy and returns the received array
                // to the pool, so the caller's original array must not be used after this point.
                DecryptMessage(messageSize, keyset, startOfEncryption, ref offset, ref message);
            }

            // verify the signature and get the end of data.
            if (!SecurityDisabled)
            {
                // Checks the signature and moves endOfData back past the signature and any
                // padding.
                VerifySignatureAndGetEndOfData(message, messageSize, offset, keyset, out endOfData);
            }
            
            uint requestId;

            // Reads the request id from the sequence header. Decoding starts after the 16
            // unencrypted bytes, where the sequence number comes first.
            using (BinaryDecoder decoder = new BinaryDecoder(message, offset + UnencryptedSymmetricHeaderSize, endOfData - UnencryptedSymmetricHeaderSize, Settings.MessageContext))
            {
                decoder.ReadUInt32(null); //skip the sequence number;
                requestId = decoder.ReadUInt32(null);
            }

            // Consumes the chunk: GetRequestHeader caches the body and then returns every cached
            // buffer, the message array included.
            var requestHeader = GetRequestHeader(message, offset, endOfData);

            // The fault is encoded like any response, using the response keys and the request id
            // read above.
            return CreateResponse(requestId, null, new ServiceFault
            {
                ResponseHeader = new ResponseHeader
                {
                    RequestHandle = requestHeader.RequestHandle,
                    ServiceResult = error
                }
            });
        }

        /// <inheritdoc/>
        public StatusCode ProcessErrorResponse(ArraySegment<byte> request)
        {
            // decode the message.
            using (BinaryDecoder decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                // check the header.
                uint messageType = decoder.ReadUInt32(null);
                // Any type other than Error is rejected. ParseAcknowledge,
                // ParseOpenSecureChannelResponse and CheckMessage route Error messages here.
                if (messageType != TcpMessageType.Error)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a Error message.");
                }

                // The declared size is read past and not checked.
                decoder.ReadUInt32(null);

                // read the error code and reason.
                uint error = decoder.ReadUInt32(null);
                string reason = decoder.ReadString(null);

                // Combines the peer's code and its optional reason into one StatusCode.
                return new StatusCode(error, reason);
            }
        }
        
        /// <inheritdoc/>
        public ArraySegment<byte> CreateOpenSecureChannelRequest(SecurityTokenRequestType requestType)
        {
            // The whole request is built under the lock, because it resets and reads token and
            // key-set state.
            lock (m_lock)
            {
                // create the request.
                int size = 0;

                // This buffer holds the plaintext. When security is enabled it is replaced by a
                // second buffer that holds the encrypted message.
                byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateOpenSecureChannelRequest");

                try
                {
                    // check for duplicate calls.
                    if (FirstTokenIssued && requestType == SecurityTokenRequestType.Issue)
                    {
                        // Issue is allowed only before the first token has been received, and
                        // Renew only after it.
                        throw new StatusException(StatusCodes.BadInvalidState, "Cannot open a channel a second time.");
                    }

                    // check for invalid call to renew.
                    if (!FirstTokenIssued && requestType == SecurityTokenRequestType.Renew)
                    {
                        // A renew needs an existing channel id and existing key sets, so it is
                        // refused before the first token.
                        throw new StatusException(StatusCodes.BadInvalidState, "Cannot renew a token before the channel is opened.");
                    }

                    int signatureSize = 0;
                    int encryptedSize = 0;
                    int startOfEncryption = 0;
                    
                    // calculate the signature size.
                    if (!SecurityDisabled)
                    {
                        // The signature is made with this side's private key, so its size depends
                        // on the local certificate.
                        signatureSize = CryptoProvider.GetAsymmetricSignatureSize(LocalCertificate);
                    }

                    int endOfData = 0;
                    int plainTextSize = 0;

                    // encode the message.
                    using (BinaryEncoder encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                    {
                        // reset the channel if opened the first time.
                        if (requestType == SecurityTokenRequestType.Issue)
                        {
                            // Issue starts from scratch: channel id 0, so the server assigns one,
                            // token id 0, the default lifetime, no key sets, and the current-keys
                            // flag set to true.
                            SecureChannelId = 0;
                            CurrentTokenId = 0;
                            TokenLifetime = DefaultTokenLifetime;
                            TokenCreationTime = DateTime.MinValue;
                            PreviousClientKeySet = null;
                            CurrentClientKeySet = null;
                            PreviousServerKeySet = null;
                            CurrentServerKeySet = null;
                            IsCurrentKeySetActive = true;
                        }

                        encoder.WriteUInt32(null, TcpMessageType.OpenSecureChannel);
                        encoder.WriteUInt32(null, 0);
                        // Writes 0 on an Issue and the server-assigned id on a Renew. The server
                        // checks this id against its own on a renew.
                        encoder.WriteUInt32(null, SecureChannelId);

                        // The server checks this profile against its allow-list on the first open
                        // and requires the same profile on a renew.
                        encoder.WriteString(null, SecurityProfileUri);

                        // With security disabled, a null certificate and a null thumbprint are
                        // sent in their place.
                        if (SecurityDisabled)
                        {
                            encoder.WriteByteString(null, null);
                            encoder.WriteString(null, null);
                        }
                        else
                        {
                            // Sends the local certificate, with its chain unless
                            // DisableIncludeChains is set, followed by the thumbprint of the
                            // server certificate as bytes. The server uses the thumbprint to find
                            // its decryption certificate.
                            encoder.WriteByteString(null, LocalCertificate.GetRawData(!Settings.DisableIncludeChains));
                            encoder.WriteByteString(null, (byte[])ByteString.Parse(RemoteCertificate.Thumbprint));
                        }

                        // save the start of encryption.
                        startOfEncryption = encoder.Position;

                        // write the request body.
                        ClientNonce = new byte[CryptoProvider.SecureChannelNonceLength];
                        // A fresh random client nonce of the provider's length. It is kept on the
                        // channel, because ProcessOpenSecureChannelResponse needs it to derive the
                        // key sets.
                        CryptoProvider.GetRandomBytes(ClientNonce, 0, ClientNonce.Length);

                        // create header
                        uint sequenceNumber = IncrementSequenceNumber();
                        // The request id is stored nowhere else, so the server echoes it back in
                        // its response.
                        uint requestId = IncremenRequestId();
                        encoder.WriteUInt32(null, sequenceNumber);
                        encoder.WriteUInt32(null, requestId);
                        // The encoding id the server requires. After this comes a default
                        // RequestHeader.
                        encoder.WriteNodeId(null, ObjectIds.OpenSecureChannelRequest_Encoding_DefaultBinary);
                        encoder.WriteEncodeable(null, new RequestHeader(), null);

                        // create request payload
                        encoder.WriteUInt32(null, 0);
                        // Request type, security mode, client nonce and the requested lifetime
                        // follow the leading uint32, in the order that
                        // ParseOpenSecureChannelRequest reads them.
                        encoder.WriteInt32(null, (int)requestType);
                        encoder.WriteInt32(null, (int)SecurityMode);
                        encoder.WriteByteString(null, ClientNonce);
                        encoder.WriteUInt32(null, DefaultTokenLifetime);

                        // encode padding.
                        EncodeAsymmetricPadding(encoder, RemoteCertificate, startOfEncryption, signatureSize);

                        // save the end of data.
                        size = encoder.Position;
                        // The signature starts where the padding ends. The plaintext size runs
                        // from the start of encryption through the signature.
                        endOfData = size - signatureSize;
                        plainTextSize = size - startOfEncryption;

                        // update the size.
                        if (!SecurityDisabled)
                        {
                            // The size field must give the length on the wire, which is the clear
                            // header plus the ciphertext. For example, if startOfEncryption is
                            // 1500 and the provider reports 512 encrypted bytes, the size becomes
                            // 2012.
                            encryptedSize = CryptoProvider.GetAsymmetricEncryptedDataSize(RemoteCertificate, size - startOfEncryption);
                            size = startOfEncryption + encryptedSize;
                        }

                        // update the message length.
                        encoder.Position = 4;
                        // The final size is written before signing, so the signature covers the
                        // real header.
                        encoder.WriteUInt32(null, (uint)size);
                        encoder.Position = size;

                        // sign the request.
                        if (!SecurityDisabled)
                        {
                            // Signs everything from offset 0 up to endOfData and writes the
                            // signature into the space that EncodeAsymmetricPadding skipped.
                            CryptoProvider.AsymmetricSign(
                                LocalCertificate,
                                new ArraySegment<byte>(buffer, 0, endOfData),
                                new ArraySegment<byte>(buffer, endOfData, signatureSize));
                        }
                    }

                    // encrypt the request.
                    if (!SecurityDisabled)
                    {
                        // Encrypts into a second buffer at the same offset, so the header
                        // positions stay the same.
                        byte[] encryptedBuffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateOpenSecureChannelRequest");

                        try
                        {
                            CryptoProvider.AsymmetricEncrypt(
                                RemoteCertificate,
                                new ArraySegment<byte>(buffer, startOfEncryption, plainTextSize),
                                new ArraySegment<byte>(encryptedBuffer, startOfEncryption, encryptedSize));

                            // The clear header is copied in front of the ciphertext.
                            Buffer.BlockCopy(buffer, 0, encryptedBuffer, 0, startOfEncryption);

                            // The plaintext buffer is returned, and the encrypted buffer becomes
                            // the one handed to the caller.
                            Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                            buffer = encryptedBuffer;
                        }
                        catch (Exception e)
                        {
                            // The encrypted buffer is returned here and the failure is wrapped as
                            // BadEncodingError. The outer catch then returns the plaintext buffer.
                            Settings.BufferManager.ReturnBuffer(encryptedBuffer, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                            throw new StatusException(e, StatusCodes.BadEncodingError);
                        }
                    }

                    // The caller owns the returned array and must give it back to the
                    // BufferManager.
                    return new ArraySegment<byte>(buffer, 0, size);
                }
                catch
                {
                    // Returns whichever buffer is current on any failure before the segment is
                    // handed out.
                    Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Asymmetric decryption of an OpenSecureChannel request.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="messageSize">Size of the message.</param>
        /// <param name="startOfEncryption">The start of encryption.</param>
        /// <returns></returns>
        private byte[] AsymmetricDecrypt(byte[] message, int messageSize, int startOfEncryption)
        {
            // Returns null when security is disabled. Callers then keep decoding their original
            // array.
            byte[] decryptedBuffer = null;
            int endOfData = messageSize;

            // decrypt the message.
            if (!SecurityDisabled)
            {
                // The provider derives the plaintext length from the ciphertext length and the
                // local certificate, whose private key decrypts the message.
                int plainTextSize = CryptoProvider.GetAsymmetricPlainTextDataSize(LocalCertificate, messageSize - startOfEncryption);

                // The decrypted message must fit in a MinMessageSize buffer, so a larger result is
                // refused before decryption starts.
                if (startOfEncryption + plainTextSize > MinMessageSize)
                {
                    throw new StatusException(StatusCodes.BadSecurityChecksFailed, "MessageSize would be too big.");
                }

                // allocate a decrypted buffer.
                decryptedBuffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.AsymmetricDecrypt");

                try
                {
                    // Decrypts into the new buffer at the same offset, so the header and body keep
                    // their positions.
                    CryptoProvider.AsymmetricDecrypt(
                        LocalCertificate,
                        new ArraySegment<byte>(message, startOfEncryption, messageSize - startOfEncryption),
                        new ArraySegment<byte>(decryptedBuffer, startOfEncryption, plainTextSize));

                    // save the decrypted data.
                    messageSize = plainTextSize + startOfEncryption;

                    // Copies the clear header in front of the plaintext, so the signature check
                    // sees the same bytes that the sender signed.
                    Buffer.BlockCopy(message, 0, decryptedBuffer, 0, startOfEncryption);

                    #region Verify Signature

                    // verify the signature.
                    int signatureSize = CryptoProvider.GetAsymmetricSignatureSize(RemoteCertificate);

                    // The signature is the last signatureSize bytes of the plaintext, and it
                    // covers every byte before it, from offset 0. The remote certificate is used
                    // because the peer signed with its own key.
                    if (!CryptoProvider.AsymmetricVerify(
                        RemoteCertificate,
                        new ArraySegment<byte>(decryptedBuffer, 0, messageSize - signatureSize),
                        new ArraySegment<byte>(decryptedBuffer, messageSize - signatureSize, signatureSize)))
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Signature is not valid.");
                    }

                    #endregion

                    #region Validate and Strip Padding

                    // Mirrors EncodeAsymmetricPadding: the sender chose between 1 and 2 count
                    // bytes using this side's certificate, which is the local one here.
                    int paddingSize = PlatformUtils.GetPublicKeySize(LocalCertificate) > 2048 ? 2 : 1;

                    // The byte right before the signature holds the count in the 1-byte form, or
                    // the high byte in the 2-byte form.
                    int paddingCount = decryptedBuffer[messageSize - signatureSize - 1];

                    if (paddingSize > 1)
                    {
                        // In the 2-byte form, the byte before the high byte holds the low byte.
                        paddingCount <<= 8;
                        paddingCount += decryptedBuffer[messageSize - signatureSize - 2];
                    }

                    // find the end of all data to process.
                    byte paddingByte = (byte)(paddingCount & 0xFF);
                    // For example, with a messageSize of 2000, a signature of 256 bytes, a count
                    // of 5 and a 1-byte count, the data ends at 2000 - 256 - 5 - 1 = 1738.
                    endOfData = messageSize - signatureSize - paddingCount - paddingSize;

                    // check for valid padding.
                    for (int ii = endOfData; ii < endOfData + paddingCount; ii++)
                    {
                        // Each padding byte must equal the low byte of the count, as
                        // EncodeAsymmetricPadding wrote it.
                        if (decryptedBuffer[ii] != paddingByte)
                        {
                            throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Padding is not valid.");
                        }
                    }

                    #endregion
                }
                catch(Exception e)
                {
                    // On any failure, including a bad signature or padding, the buffer is returned
                    // and the error is reported as BadSecurityChecksFailed with the inner message.
                    Settings.BufferManager.ReturnBuffer(decryptedBuffer, "DefaultSecureChannel.AsymmetricDecrypt");
                    throw new StatusException(StatusCodes.BadSecurityChecksFailed, e.Message);
                }
            }

            // On success the caller owns the decrypted buffer, and its data starts at index 0.
            return decryptedBuffer;
        }
        
        /// <summary>
        /// Processes a OpenSecureChannel request.
        /// </summary>
        /// <param name="request">The request.</param>
        /// <returns></returns>
        private RequestHeader ParseOpenSecureChannelRequest(ArraySegment<byte> request)
        {
            // Stays zero until read from the header. Decryption and the second decoder rely on
            // this value.
            int messageSize = 0;
            int startOfEncryption = 0;
            RequestHeader requestHeader = null;

            // Audit record for this open attempt. It is attached to UserData before any check
            // runs, so a failed request still leaves its time stamp and whatever fields were
            // filled in.
            OpenSecureChannelData channelData = new OpenSecureChannelData
            {
                ActionTimeStamp = DateTime.UtcNow,
                Status = false,
            };

            // Replaces any previous UserData, so each open or renew attempt gets its own record.
            UserData = channelData;

            // decode the message.
            using (BinaryDecoder decoder = new BinaryDecoder(request, Settings.MessageContext))
            {
                // check the header.
                if (decoder.ReadUInt32(null) != TcpMessageType.OpenSecureChannel)
                {
                    // Any type other than OpenSecureChannel is rejected.
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a OpenSecureChannelRequest message.");
                }

                // read the message size.
                messageSize = (int)decoder.ReadUInt32(null);

                // The declared size is limited by the negotiated incoming buffer size.
                if (messageSize > (int)MaxIncomingBufferSize)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTooLarge, "OpenSecureChannelRequest chunk is too large.");
                }

                // read the secure channel id.
                uint secureChannelId = decoder.ReadUInt32(null);

                // On a renew, the client must send the id this server assigned. On the first open
                // the value is not checked.
                if (FirstTokenIssued && secureChannelId != SecureChannelId)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelIdInvalid, "The security channel is invalid on renew.");
                }

                // read the security policy uri.
                bool profileUriValid = false;
                // The policy is negotiated only on the first open. A renew must repeat the same
                // profile.
                string profileUri = decoder.ReadString(null);

                if (!FirstTokenIssued)
                {
                    // check profile uri.
                    if (Settings.AllowedSecurityProfileUris != null)
                    {
                        // Only an exact string match in the allow-list makes the profile valid.
                        foreach (string allowedProfile in Settings.AllowedSecurityProfileUris)
                        {
                            if (allowedProfile == profileUri)
                            {
                                // The profile is recorded on the channel even when it is the None
                                // policy.
                                SecurityProfileUri = allowedProfile;
                                profileUriValid = true;
                                break;
                            }
                        }
                    }

                    // give client a chance to discovery server capability.
                    if (profileUri == SecurityPolicies.None)
                    {
                        // The None policy is always accepted so clients can discover the server's
                        // endpoints. When None is not in the allow-list, the channel is marked
                        // DiscoveryOnly.
                        SecurityDisabled = true;
                        SecurityMode = MessageSecurityMode.None;
                        SecurityProfileUri = profileUri;
                        DiscoveryOnly = !profileUriValid;
                    }

                    // refuse to connect if the security policy is not allowed.
                    else
                    {
                        if (!profileUriValid)
                        {
                            // Any profile other than None that is not allowed is refused.
                            throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "The profile '{0}' is not allowed.", profileUri);
                        }
                    }

                    // create the crypto provider.
                    CryptoProvider = SecurityProvider.CreateCryptoProvider(new CryptoProviderSettings()
                    {
                        SecurityProfileUri = profileUri
                    });
                }
                else
                {
                    // Changing the profile during a renew is refused.
                    if (SecurityProfileUri != profileUri)
                    {
                        throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "Cannot change the security policy during a renew.");
                    }
                }

                // read the sender certificate.
                byte[] remoteCertificateAsByteArray = decoder.ReadByteString(null);
                
                // With security on, the client must send its certificate.
                if (!SecurityDisabled)
                {
                    if (remoteCertificateAsByteArray == null || remoteCertificateAsByteArray.Length == 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A remote certificate was not provided.");
                    }
                }

                // read the thumbprint of the receiver certificate.
                byte[] thumbprint = decoder.ReadByteString(null);

                // With security on, the client must also name the server certificate it encrypted
                // with.
                if (!SecurityDisabled)
                {
                    if (thumbprint == null || thumbprint.Length == 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A local certificate thumbprint was not provided.");
                    }
                }

                // load the remote certificate.
                // check verify the remote certificate.
                if (!FirstTokenIssued)
                {
                    // load the remote certificate.
                    RemoteCertificate = null;

                    if (!SecurityDisabled)
                    {
                        // The client certificate is loaded from the received bytes. It is used
                        // later to verify the signature and to encrypt the response.
                        RemoteCertificate = SecurityUtils.LoadCertificate(
                            remoteCertificateAsByteArray,
                            true);
                    }

                    // verify thumbprint.
                    LocalCertificate = null;

                    // The received thumbprint is compared as a string with the Thumbprint of each
                    // configured local certificate. The first match becomes the decryption and
                    // signing certificate.
                    if (thumbprint != null && thumbprint.Length > 0)
                    {
                        // find matching certificate.
                        if (Settings.LocalCertificates != null)
                        {
                            string thumbprintAsString = new ByteString(thumbprint).ToString();
                            
                            foreach (ICertificate instance in Settings.LocalCertificates)
                            {
                                if (thumbprintAsString == instance.Thumbprint)
                                {
                                    LocalCertificate = instance;
                                    break;
                                }
                            }
                        }

                        // throw error if we could not find a matching local certificate.
                        if (LocalCertificate == null)
                        {
                            // A thumbprint that matches no local certificate is refused, even when
                            // security is disabled.
                            throw new StatusException(StatusCodes.BadCertificateInvalid, "Provided local certificate thumbprint '{0}' was unrecognized.", new ByteString(thumbprint).ToString());
                        }
                    }
                }
                else
                {
                    // check for changed remote thumbprint.
                    bool certificateChanged = false;

                    // During a renew with security off, any certificate that is sent counts as a
                    // change.
                    if (SecurityDisabled)
                    {
                        certificateChanged = remoteCertificateAsByteArray != null && remoteCertificateAsByteArray.Length > 0;
                    }
                    else
                    {
                        // During a renew with security on, the received bytes must equal the
                        // stored certificate's raw data, including its chain.
                        certificateChanged = !remoteCertificateAsByteArray.SequenceEqual(RemoteCertificate.GetRawData(true));
                    }

                    if (certificateChanged)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A remote certificate cannot be changed during renew.");
                    }

                    // check for changed local thumbprint.
                    certificateChanged = false;

                    // The thumbprint must name the same local certificate as before, or be absent
                    // exactly when no local certificate was in use.
                    if (thumbprint != null && thumbprint.Length > 0)
                    {
                        certificateChanged = (LocalCertificate == null || LocalCertificate.Thumbprint != new ByteString(thumbprint).ToString());
                    }
                    else
                    {
                        certificateChanged = LocalCertificate != null;
                    }

                    if (certificateChanged)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Local certificate cannot change during renew.");
                    }
                }

                // The audit record takes the id the client sent, which is 0 on a first open.
                // ProcessOpenSecureChannelRequest later replaces it with the assigned id.
                channelData.SecureChannelId = secureChannelId.ToString();
                channelData.ClientCertificate = remoteCertificateAsByteArray;
                
                if (thumbprint != null)
                {
                    // BitConverter produces uppercase hex pairs separated by dashes, and the
                    // dashes are removed. For example, the bytes 0A 1B give "0A1B".
                    channelData.ClientThumbprint = BitConverter.ToString(thumbprint).Replace("-", String.Empty);
                }
                
                // The record keeps the profile the client asked for.
                channelData.SecurityProfileUri = profileUri;

                // save the start of encryption.
                startOfEncryption = decoder.Position;
            }

            // decrypt the remainder of the message.
            byte[] decryptedBuffer = AsymmetricDecrypt(request.Array, messageSize, startOfEncryption);

            // The decrypted buffer holds the header copy at index 0, so the same startOfEncryption
            // offset applies to it.
            if (decryptedBuffer != null)
            {
                request = new ArraySegment<byte>(decryptedBuffer);
            }

            // The finally block returns the decrypted buffer whether parsing succeeds or throws.
            try
            {
                // now parse the rest of the message.
                using (BinaryDecoder decoder = new BinaryDecoder(request.Array, startOfEncryption, messageSize - startOfEncryption, Settings.MessageContext))
                {
                    // read the sequence header.
                    
                    uint sequenceNumber = decoder.ReadUInt32(null);
                    // The request id is kept so the response can echo it.
                    uint requestId = decoder.ReadUInt32(null);

                    // After the first token, the renew must continue the sequence: its number must
                    // be exactly the last remote number plus one. On a first open, any starting
                    // number is accepted.
                    if (FirstTokenIssued && sequenceNumber != RemoteSequenceNumber+1)
                    {
                        if (TraceStackModuleInfo.IncludeError)
                        {
                            // The trace shows the mismatch, but the exception carries only
                            // BadSecurityChecksFailed.
                            Error(StatusCodes.BadSequenceNumberInvalid, $"The sequence number on first token is not valid. SCID={SecureChannelId} [{sequenceNumber} != {RemoteSequenceNumber}]");
                        }
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed);
                    }

                    // This seeds or advances the remote sequence number. ProcessMessage then
                    // requires each chunk to add one to it.
                    RemoteSequenceNumber = sequenceNumber;
                    // Stored so that ProcessOpenSecureChannelRequest can write it into the
                    // response.
                    RemoteRequestId = requestId;

                    // read the data.
                    NodeId methodId = decoder.ReadNodeId(null);

                    // The body must be an OpenSecureChannelRequest and no other type.
                    if (methodId != ObjectIds.OpenSecureChannelRequest_Encoding_DefaultBinary)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Invalid encoding id for OpenSecureChannelRequest.");
                    }

                    // The RequestHeader fields are decoded one by one here, not through
                    // ReadEncodeable.
                    requestHeader = new RequestHeader();

                    requestHeader.AuthenticationToken = decoder.ReadNodeId(null);
                    requestHeader.Timestamp           = decoder.ReadDateTime(null);
                    requestHeader.RequestHandle       = decoder.ReadUInt32(null);
                    requestHeader.ReturnDiagnostics   = decoder.ReadUInt32(null);
                    requestHeader.AuditEntryId        = decoder.ReadString(null);
                    requestHeader.TimeoutHint         = decoder.ReadUInt32(null);

                    // no extensible vector for additionalHeader for now.
                    decoder.ReadNodeId(null);

                    // read off encoding byte.
                    byte encodingByte = decoder.ReadByte(null);

                    // Only an AdditionalHeader with no body is accepted.
                    if (encodingByte != (byte)BodyEncoding.Default)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Unexpected AdditionalHeader in RequestHeader");
                    }

                    // read and ignore the request header data.

                    uint protocolVersion = decoder.ReadUInt32(null);

                    // The leading payload field must equal TcpProtocol.Version.
                    if (protocolVersion != TcpProtocol.Version)
                    {
                        throw new StatusException(StatusCodes.BadProtocolVersionUnsupported);
                    }

                    // check that the request type is valid.
                    SecurityTokenRequestType requestType = (SecurityTokenRequestType)decoder.ReadInt32(null);

                    // Only Issue and Renew are valid values for the request type.
                    if (requestType != SecurityTokenRequestType.Issue && requestType != SecurityTokenRequestType.Renew)
                    {
                        throw new StatusException(StatusCodes.BadRequestTypeInvalid);
                    }

                    // The type must fit the channel state: Issue before the first token, Renew
                    // after it.
                    if (FirstTokenIssued && requestType == SecurityTokenRequestType.Issue)
                    {
                        throw new StatusException(StatusCodes.BadRequestTypeInvalid, "Cannot open a channel a second time.");
                    }

                    if (!FirstTokenIssued && requestType == SecurityTokenRequestType.Renew)
                    {
                        throw new StatusException(StatusCodes.BadRequestTypeInvalid, "Cannot renew a token before the channel is opened.");
                    }

                    // check that the SecurityMode is valid.
                    int securityMode = decoder.ReadInt32(null);

                    // Only the three known modes are accepted.
                    if (securityMode != (int)MessageSecurityMode.None &&
                        securityMode != (int)MessageSecurityMode.Sign &&
                        securityMode != (int)MessageSecurityMode.SignAndEncrypt)
                    {
                        throw new StatusException(StatusCodes.BadSecurityModeRejected);
                    }

                    // The mode chosen on the first open must stay the same across renews.
                    if (FirstTokenIssued && securityMode!= (int)SecurityMode)
                    {
                        throw new StatusException(StatusCodes.BadSecurityModeRejected, "Cannot change SecurityMode in a renew.");
                    }

                    // The mode is stored even when the profile is None, where SecurityDisabled is
                    // already set.
                    SecurityMode = (MessageSecurityMode)securityMode;

                    // check the nonce.
                    ClientNonce = decoder.ReadByteString(null);

                    if (!SecurityDisabled)
                    {
                        // With security on, the nonce must be at least the provider's nonce
                        // length. A longer nonce is accepted.
                        if (ClientNonce == null || ClientNonce.Length < CryptoProvider.SecureChannelNonceLength)
                        {
                            throw new StatusException(StatusCodes.BadNonceInvalid);
                        }
                    }

                    // adjust the token lifetime.
                    uint requestedLifetime = decoder.ReadUInt32(null);
                    // Clamps the requested lifetime between the configured bounds, where a maximum
                    // of zero means no upper bound. For example, with bounds 60000 and 3600000, a
                    // request for 10000 becomes 60000 and a request for 5000000 becomes 3600000.
                    TokenLifetime = (requestedLifetime < Settings.MinTokenLifetime) ? Settings.MinTokenLifetime : requestedLifetime;

                    if (Settings.MaxTokenLifetime != 0)
                    {
                        TokenLifetime = (TokenLifetime > Settings.MaxTokenLifetime) ? Settings.MaxTokenLifetime : TokenLifetime;
                    }
                    // The audit record keeps the raw requested lifetime, not the clamped value.
                    channelData.RequestType = requestType;
                    channelData.SecurityMode = SecurityMode;
                    channelData.RequestedLifetime = requestedLifetime;
                    channelData.ClientAuditEntryId = requestHeader.AuditEntryId;
                }

                return requestHeader;
            }
            finally
            {
                Settings.BufferManager.ReturnBuffer(decryptedBuffer, "DefaultSecureChannel.ParseOpenSecureChannelRequest");
            }
        }
        
        /// <inheritdoc/>
        public ArraySegment<byte> ProcessOpenSecureChannelRequest(ArraySegment<byte> request)
        {
            // Parsing and building the response happen under one lock, so no message can be
            // processed between the token change and the key change.
            lock (m_lock)
            {
            // parse the request.
            RequestHeader requestHeader = ParseOpenSecureChannelRequest(request);

            // allocate the response.
            int endOfData = 0;

            // On failure the outer catch returns this buffer. The request's decrypted buffer was
            // already returned by the parser.
            byte[] buffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.ProcessOpenSecureChannelRequest");

            try
            {
                int messageSize = 0;
                int signatureSize = 0;
                int startOfEncryption = 0;
                int plainTextSize = 0;
                int encryptedSize = 0;

                // calculate the signature size.
                if (!SecurityDisabled)
                {
                    // The response is signed with the local certificate's key.
                    signatureSize = CryptoProvider.GetAsymmetricSignatureSize(LocalCertificate);
                }

                // calculate the next token id.
                uint tokenLifetime = CurrentTokenId + 1;
                // A single time stamp is sent in the response and stored as TokenCreationTime.
                DateTime tokenCreationTime = DateTime.UtcNow;

                // encode the response.
                using (BinaryEncoder encoder = new BinaryEncoder(buffer, 0, buffer.Length, Settings.MessageContext))
                {
                    // assign a channel id on first request.
                    if (!FirstTokenIssued)
                    {
                        // A server's first open takes a new id from the shared static counter. A
                        // renew keeps the existing id.
                        SecureChannelId = (uint)Interlocked.Increment(ref SecureChannelIds);

                        // Updates the id on UserData only when UserData is a SecureChannelData.
                        SecureChannelData channelData = UserData as SecureChannelData;
                        
                        if (channelData != null)
                        {
                            channelData.SecureChannelId = SecureChannelId.ToString();
                        }
                    }

                    // The asymmetric header mirrors the one CreateOpenSecureChannelRequest wrote,
                    // with the local and remote certificates swapped.
                    encoder.WriteUInt32(null, TcpMessageType.OpenSecureChannel);
                    encoder.WriteUInt32(null, 0);
                    encoder.WriteUInt32(null, SecureChannelId);

                    encoder.WriteString(null, SecurityProfileUri);

                    if (SecurityDisabled)
                    {
                        encoder.WriteByteString(null, null);
                        encoder.WriteString(null, null);
                    }
                    else
                    {
                        // Sends the server certificate and the thumbprint of the client
                        // certificate, so the client can check both.
                        encoder.WriteByteString(null, LocalCertificate.GetRawData(!Settings.DisableIncludeChains));

                        encoder.WriteByteString(null, (byte[])ByteString.Parse(RemoteCertificate.Thumbprint));
                    }

                    // save the start of encryption.
                    startOfEncryption = encoder.Position;

                    // use the current server nonce.
                    ServerNonce = new byte[CryptoProvider.SecureChannelNonceLength];
                    // A fresh server nonce for every open and renew. Together with the client
                    // nonce, it is used to derive both key sets below.
                    CryptoProvider.GetRandomBytes(ServerNonce, 0, ServerNonce.Length);

                    // assign the next token id.
                    tokenLifetime = CurrentTokenId + 1;

                    // create header
                    uint sequenceNumber = IncrementSequenceNumber();
                    // Takes the next local sequence number for the response's sequence header.
                    encoder.WriteUInt32(null, sequenceNumber);
                    // Echoes the request id the client used, so the client can match the response.
                    encoder.WriteUInt32(null, RemoteRequestId);
                    encoder.WriteNodeId(null, ObjectIds.OpenSecureChannelResponse_Encoding_DefaultBinary);

                    // create response payload
                    ResponseHeader responseHeader = new ResponseHeader();
                    // Copies the handle from the parsed request header.
                    responseHeader.RequestHandle = requestHeader.RequestHandle;

                    // After the response header come a uint32, the channel id, the new token id,
                    // the creation time, the clamped lifetime and the server nonce, in the order
                    // that ParseOpenSecureChannelResponse reads them.
                    encoder.WriteEncodeable(null, responseHeader, null);
                    encoder.WriteUInt32(null, 0);
                    encoder.WriteUInt32(null, SecureChannelId);
                    // The variable named tokenLifetime holds CurrentTokenId + 1, the id of the
                    // token being issued. For example, the first open issues token 1.
                    encoder.WriteUInt32(null, tokenLifetime);
                    encoder.WriteDateTime(null, tokenCreationTime);
                    // This is the lifetime after ParseOpenSecureChannelRequest has clamped it.
                    encoder.WriteUInt32(null, TokenLifetime);
                    encoder.WriteByteString(null, ServerNonce);

                    // encode padding.
                    EncodeAsymmetricPadding(encoder, RemoteCertificate, startOfEncryption, signatureSize);

                    // save the end of data.
                    messageSize = encoder.Position;
                    // The signature starts where the padding ends.
                    endOfData = messageSize - signatureSize;
                    plainTextSize = messageSize - startOfEncryption;

                    // update the size.
                    if (!SecurityDisabled)
                    {
                        // The size field must give the length of the clear header plus the
                        // ciphertext.
                        encryptedSize = CryptoProvider.GetAsymmetricEncryptedDataSize(RemoteCertificate, messageSize - startOfEncryption);
                        messageSize = startOfEncryption + encryptedSize;
                    }

                    // update the message length.
                    encoder.Position = 4;
                    // Written before signing, so the signature covers the final size.
                    encoder.WriteUInt32(null, (uint)messageSize);
                    encoder.Position = messageSize;

                    // sign the response.
                    if (!SecurityDisabled)
                    {
                        // Signs the header and body up to endOfData into the reserved signature
                        // space.
                        CryptoProvider.AsymmetricSign(
                            LocalCertificate,
                            new ArraySegment<byte>(buffer, 0, endOfData),
                            new ArraySegment<byte>(buffer, endOfData, signatureSize));
                    }
                }

                // encrypt the request.
                if (!SecurityDisabled)
                {
                    // Encrypts into a second buffer at the same offset and copies the clear header
                    // in front, as the request builder does.
                    byte[] encryptedBuffer = Settings.BufferManager.TakeBuffer(MinMessageSize, "DefaultSecureChannel.CreateOpenSecureChannelRequest");

                    try
                    {
                        CryptoProvider.AsymmetricEncrypt(
                            RemoteCertificate,
                            new ArraySegment<byte>(buffer, startOfEncryption, plainTextSize),
                            new ArraySegment<byte>(encryptedBuffer, startOfEncryption, encryptedSize));

                        Buffer.BlockCopy(buffer, 0, encryptedBuffer, 0, startOfEncryption);

                        // The plaintext buffer is returned and the encrypted buffer replaces it.
                        Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                        buffer = encryptedBuffer;
                    }
                    catch
                    {
                        // Returns the second buffer before rethrowing. The outer catch returns the
                        // first one.
                        Settings.BufferManager.ReturnBuffer(encryptedBuffer, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                        throw;
                    }
                }

                // update state once the response is known to have been encrypted.
                PreviousTokenId = CurrentTokenId;
                // Token state changes only after the response has been fully built. A failure
                // above therefore leaves the previous token in force.
                CurrentTokenId = tokenLifetime;
                TokenCreationTime = tokenCreationTime;
                // The server keeps answering with the previous keys until a request arrives under
                // the new token id, as SelectKeySetForRequest handles.
                IsCurrentKeySetActive = false;

                // re-calculate the session keys.
                if (!SecurityDisabled)
                {
                    // The current sets become the previous ones, so chunks that still carry the
                    // old token id can be checked.
                    PreviousClientKeySet = CurrentClientKeySet;
                    // Uses the same secret and seed order as the client in
                    // ProcessOpenSecureChannelResponse, so both sides derive the same keys.
                    CurrentClientKeySet = CreateKeySet(ServerNonce, ClientNonce, CurrentTokenId);

                    PreviousServerKeySet = CurrentServerKeySet;
                    // The server set uses the reverse order, so the keys for each direction
                    // differ.
                    CurrentServerKeySet = CreateKeySet(ClientNonce, ServerNonce, CurrentTokenId);
                }

                // From this point on, further opens must be renews and must repeat the channel id,
                // profile, certificates and mode.
                FirstTokenIssued = true;

                // The caller owns the returned array.
                return new ArraySegment<byte>(buffer, 0, messageSize);
            }
            catch
            {
                // Any failure in building or encrypting returns the current buffer and leaves the
                // token state unchanged.
                Settings.BufferManager.ReturnBuffer(buffer, "DefaultSecureChannel.CreateOpenSecureChannelRequest");
                throw;
            }
            }
        }
        
        /// <summary>
        /// Processes the response to a OpenSecureChannel request.
        /// </summary>
        /// <param name="response">The response.</param>
        private void ParseOpenSecureChannelResponse(ArraySegment<byte> response)
        {
            // Filled from the header and used to size the decryption and the second decoder.
            int messageSize = 0;
            int startOfEncryption = 0;
            
            // decode the message.
            using (BinaryDecoder decoder = new BinaryDecoder(response, Settings.MessageContext))
            {
                // check the header.
                uint messageType = decoder.ReadUInt32(null);
                // An Error message is turned into an ErrorMessageStatusException that carries the
                // server's code and reason.
                if (messageType != TcpMessageType.OpenSecureChannel)
                {
                    if (messageType == TcpMessageType.Error)
                    {
                        throw new ErrorMessageStatusException(ProcessErrorResponse(response));
                    }

                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a OpenSecureChannel message.");
                }

                // read the message size.
                messageSize = (int)decoder.ReadUInt32(null);

                // The declared size is limited by the negotiated incoming buffer size.
                if (messageSize > (int)MaxIncomingBufferSize)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTooLarge, "OpenSecureChannelResponse chunk is too large.");
                }

                // read the secure channel id.
                uint secureChannelId = decoder.ReadUInt32(null);

                // A renew response must carry the channel's existing id.
                if (FirstTokenIssued && secureChannelId != SecureChannelId)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelIdInvalid, "The security channel is invalid on renew.");
                }

                // The id from the asymmetric header is stored first. On a first open it is read
                // again from the body below.
                SecureChannelId = secureChannelId;

                // read the security policy uri.
                string profileUri = decoder.ReadString(null);

                // The server must repeat the profile this client asked for.
                if (profileUri != SecurityProfileUri)
                {
                    throw new StatusException(StatusCodes.BadSecurityPolicyRejected, "Server used the wrong SecurityProfileUri: {0}.", profileUri);
                }

                // read the sender certificate.
                byte[] remoteCertificateAsByteArray = decoder.ReadByteString(null);
                
                // With security on, the server must send its certificate.
                if (!SecurityDisabled)
                {
                    if (remoteCertificateAsByteArray == null || remoteCertificateAsByteArray.Length == 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A remote certificate was not provided.");
                    }
                }
                
                #region Verify Certificate
                
                if (!SecurityDisabled)
                {
                    // The received certificate must have the same thumbprint as the one given to
                    // CreateHello, so a server cannot sign with a different certificate.
                    ICertificate certificate = new Certificate(remoteCertificateAsByteArray, true);

                    if (RemoteCertificate.Thumbprint != certificate.Thumbprint)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Server used the wrong Certificate for signing. Actual={0} Expected={1}.", certificate.Thumbprint, RemoteCertificate.Thumbprint);
                    }
                }
                
                #endregion

                // read the thumbprint of the receiver certificate.
                byte[] thumbprint = decoder.ReadByteString(null);

                // With security on, the server must name the certificate it encrypted with.
                if (!SecurityDisabled)
                {
                    if (thumbprint == null || thumbprint.Length == 0)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A local certificate thumbprint was not provided.");
                    }
                }

                #region Verify Thumbprint
                
                // The thumbprint must name this client's local certificate.
                if (!SecurityDisabled)
                {
                    ByteString x = new ByteString(thumbprint);

                    if (x.ToString() != LocalCertificate.Thumbprint)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Server used the wrong Certificate for encryption. Actual={0} Expected={1}.", x, LocalCertificate.Thumbprint);
                    }
                }
                
                #endregion

                // save the start of encryption.
                startOfEncryption = decoder.Position;
            }

            // decrypt the remainder of the message.
            byte[] decryptedBuffer = AsymmetricDecrypt(response.Array, messageSize, response.Offset + startOfEncryption);

            // The decrypted buffer replaces the segment, and its header copy sits at index 0.
            if (decryptedBuffer != null)
            {
                response = new ArraySegment<byte>(decryptedBuffer);
            }

            // The finally block returns the decrypted buffer in every case.
            try
            {
                // now parse the rest of the message.
                using (BinaryDecoder decoder = new BinaryDecoder(response.Array, response.Offset + startOfEncryption, messageSize - startOfEncryption, Settings.MessageContext))
                {
                    #region Read Response Body

                    // read the sequence header.
                    RemoteSequenceNumber = decoder.ReadUInt32(null);
                    // The response's sequence number is taken as given and becomes the base that
                    // ProcessMessage increments from. The request id is also stored.
                    RemoteRequestId = decoder.ReadUInt32(null);

                    // read the data.
                    NodeId methodId = decoder.ReadNodeId(null);

                    // The body must be an OpenSecureChannelResponse.
                    if (methodId != ObjectIds.OpenSecureChannelResponse_Encoding_DefaultBinary)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Invalid encoding id for OpenSecureChannelResponse.");
                    }
                    // The response header fields are decoded one by one, by name.
                    var responseHeader = new ResponseHeader();

                    responseHeader.Timestamp = decoder.ReadDateTime("Timestamp");
                    responseHeader.RequestHandle = decoder.ReadUInt32("RequestHandle");
                    responseHeader.ServiceResult = decoder.ReadStatusCode("ServiceResult");
                    responseHeader.ServiceDiagnostics = decoder.ReadDiagnosticInfo("ServiceDiagnostics");
                    responseHeader.StringTable = decoder.ReadStringArray("StringTable");

                    // no extensible vector for additionalHeader for now.
                    decoder.ReadNodeId(null);

                    // read off encoding byte.
                    byte encodingByte = decoder.ReadByte(null);

                    // Only an AdditionalHeader with no body is accepted.
                    if (encodingByte != (byte)BodyEncoding.Default)
                    {
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed, "Unexpected AdditionalHeader in ResponseHeader");
                    }

                    // read and ignore the response header data.

                    uint protocolVersion = decoder.ReadUInt32(null);

                    // The leading payload field must equal TcpProtocol.Version.
                    if (protocolVersion != TcpProtocol.Version)
                    {
                        throw new StatusException(StatusCodes.BadProtocolVersionUnsupported);
                    }

                    // read the security token data.

                    if (!FirstTokenIssued)
                    {
                        // store the channel id.
                        SecureChannelId = decoder.ReadUInt32(null);
                    }
                    else
                    {
                        // read the channel id - should not change on a renew.
                        UInt32 renewedSecureChannelId = decoder.ReadUInt32(null);

                        // A renew must not change the channel id.
                        if (renewedSecureChannelId != SecureChannelId)
                        {
                            throw new StatusException(StatusCodes.BadSecureChannelIdInvalid, "Server returned an incorrect channel id on renew. Actual={0} Expected={1}", renewedSecureChannelId, SecureChannelId);
                        }
                    }

                    // store the token information.
                    PreviousTokenId = CurrentTokenId;
                    // The old token id is kept, so CheckMessage still accepts chunks under it
                    // after the switch.
                    CurrentTokenId = decoder.ReadUInt32(null);
                    TokenCreationTime = decoder.ReadDateTime(null);
                    // The server's lifetime replaces the requested one. The channel only stores it
                    // here.
                    TokenLifetime = decoder.ReadUInt32(null);

                    // cache the server nonce.
                    ServerNonce = decoder.ReadByteString(null);

                    if (!SecurityDisabled)
                    {
                        // With security on, the server nonce must be at least the provider's nonce
                        // length.
                        if (ServerNonce == null || ServerNonce.Length < CryptoProvider.SecureChannelNonceLength)
                        {
                            throw new StatusException(StatusCodes.BadNonceInvalid);
                        }
                    }
                    
                    // Set only after the whole body has been read, so a failed response leaves the
                    // channel unopened.
                    FirstTokenIssued = true;

                    #endregion
                }
            }
            finally
            {
                // Returns the decrypted buffer. When security is off, this receives the null
                // returned by AsymmetricDecrypt.
                Settings.BufferManager.ReturnBuffer(decryptedBuffer, "DefaultSecureChannel.ParseOpenSecureChannelResponse");
            }
        }
        
        /// <inheritdoc/>
        public void ProcessOpenSecureChannelResponse(ArraySegment<byte> request)
        {
            // Parsing and key derivation happen under one lock, so outgoing messages never pair
            // the new token id with the old keys.
            lock (m_lock)
            {
                ParseOpenSecureChannelResponse(request);
                
                // calculate the session keys.
                if (!SecurityDisabled)
                {
                    // The client set is derived from ServerNonce as the secret and ClientNonce as
                    // the seed, matching the server's order, and the old set becomes the previous
                    // one.
                    PreviousClientKeySet = CurrentClientKeySet;
                    CurrentClientKeySet = CreateKeySet(ServerNonce, ClientNonce, CurrentTokenId);
                    // The client switches to the new keys at once. The server switches once it
                    // sees a request under the new token.
                    IsCurrentKeySetActive = true;

                    PreviousServerKeySet = CurrentServerKeySet;
                    // The server set is derived in the reverse order, matching the server's
                    // CurrentServerKeySet.
                    CurrentServerKeySet = CreateKeySet(ClientNonce, ServerNonce, CurrentTokenId);
                }
            }
        }

        /// <summary>
        /// Creates the key set from the specifed secret.
        /// </summary>
        /// <param name="secret">The secret.</param>
        /// <param name="seed">The seed.</param>
        /// <param name="tokenId">The token id.</param>
        /// <returns></returns>
        private KeySet CreateKeySet(byte[] secret, byte[] seed, uint tokenId)
        {
            // All three sizes come from the crypto provider created for the negotiated profile.
            int signingKeySize = CryptoProvider.SymmetricSigningKeySize;
            int encryptingKeySize = CryptoProvider.SymmetricEncryptingKeySize;
            int initializationVectorSize = CryptoProvider.SymmetricBlockSize;
            
            // A single derivation call returns three arrays in the order of the requested lengths:
            // signing key, encrypting key and initialization vector.
            byte[][] keys = CryptoProvider.DerviveKeys(secret, seed, new int[]{signingKeySize, encryptingKeySize, initializationVectorSize});

            // The token id is stored with the keys, so CreateMessage can write the id that matches
            // the keys it used.
            return new KeySet()
            {
                SigningKey = keys[0],
                EncryptingKey = keys[1],
                InitializationVector = keys[2],
                TokenId = tokenId
            };
        }
        
        /// <inheritdoc/>
        public BufferCollection CreateRequest(IServiceRequest request, out uint requestId)
        {
            // Errors other than the too-large case are rethrown unchanged.
            try
            {
                // select current keyset.
                KeySet keyset = SelectKeySetForRequest();

                // Every chunk of this request shares this id, and the caller receives it to match
                // the response.
                requestId = IncremenRequestId();

                // create the request.
                return CreateMessage(requestId, request, keyset);
            }
            catch (StatusException e)
            {
                // A size overflow reported as BadResponseTooLarge while building a request is
                // turned into BadRequestTooLarge with the same message.
                if (e.StatusCode == StatusCodes.BadResponseTooLarge)
                {
                    throw new StatusException(StatusCodes.BadRequestTooLarge, e.Message);
                }

                throw;
            }
        }
        
        /// <inheritdoc/>
        public BufferCollection CreateResponse(uint requestId, IServiceRequest request, IServiceResponse response)
        {
            // Uses token id 0, so the server answers with the previous keys until the client has
            // switched.
            KeySet keyset = SelectKeySetForResponse();
            
            return CreateMessage(requestId, response, keyset);
        }
        
        /// <inheritdoc/>
        public ArraySegment<byte> CreateCloseRequest()
        {
            // select current keyset.
            KeySet keyset = SelectKeySetForRequest();

            // A close request takes a fresh request id, like any other request.
            uint requestId = IncremenRequestId();
            CloseSecureChannelRequest message = new CloseSecureChannelRequest();

            // Built with the Close message type. Only the first chunk is returned, and any further
            // buffers are left in the collection.
            return CreateMessage(requestId, message, keyset, true)[0];
        }
        
        /// <summary>
        /// Creates a new message.
        /// </summary>
        /// <param name="requestId">The request id.</param>
        /// <param name="message">The encodeable message.</param>
        /// <param name="keyset">The keyset.</param>
        /// <param name="isCloseMessage">If closing the channel.</param>
        /// <returns></returns>
        private BufferCollection CreateMessage(uint requestId, IEncodeable message, KeySet keyset, bool isCloseMessage = false)
        {
            #region Compute Sizes

            // Each chunk reserves 24 header bytes in front of its body.
            int headerSize      = SymmetricHeaderSize;
            int signatureSize   = 0;
            // Starts from the negotiated outgoing buffer size and may be rounded down below.
            int bufferSize      = (int)MaxOutgoingBufferSize;

            // allow for signatureSize.
            if (!SecurityDisabled)
            {
                // The signature is reserved at the end of every chunk.
                signatureSize = CryptoProvider.GetSymmetricSignatureSize();
                
                // allow for padding.
                if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
                {
                    // One extra byte holds the padding count. The buffer size is then cut so the
                    // encrypted part after the 16 clear bytes is a whole number of blocks. For
                    // example, a size of 65530 with 16-byte blocks gives 65514 % 16 = 10, so the
                    // size becomes 65520.
                    signatureSize += 1;

                    // compute the last block size.
                    bufferSize = bufferSize - UnencryptedSymmetricHeaderSize - ((bufferSize - UnencryptedSymmetricHeaderSize)%CryptoProvider.SymmetricBlockSize) + UnencryptedSymmetricHeaderSize;
                }
            }
            #endregion

            // chunk the message.
            BufferCollection buffers = null;

            if (message != null)
            {
                // The stream splits the encoded body into chunks of bufferSize, with headerSize
                // bytes left free in front and signatureSize bytes after each chunk, and uses at
                // most MaxOutgoingChunkCount chunks.
                BufferStream stream = new BufferStream(Settings.BufferManager, bufferSize, (int)MaxOutgoingChunkCount, headerSize, signatureSize);
                
                using (stream)
                {
                    // encode the body.
                    BinaryEncoder.EncodeMessage(message, stream, Settings.MessageContext);
                }
                // Each segment in the collection points at the body area of its chunk, starting at
                // offset headerSize.
                buffers = stream.Buffers;
            }
            else
            {
                // A null message gives one empty chunk with only a header.
                buffers = new BufferCollection(new ArraySegment<byte>(Settings.BufferManager.TakeBuffer(bufferSize, "DefaultSecureChannel.CreateMessage"), headerSize, 0));
            }

            // patch the buffers.
            int symmetricSignatureSize = CryptoProvider.GetSymmetricSignatureSize();
            
            // Each chunk gets its header, padding, signature and encryption separately.
            for (int ii = 0; ii < buffers.Count; ii++)
            {
                // get the size of the message to send.
                int usedLength = 0;
                int messageLength = 0;
                
                // encode the message header.
                ArraySegment<byte> buffer = buffers[ii];

                // The encoder covers the whole array from offset 0, so the header can be written
                // in front of the body.
                using (BinaryEncoder encoder = new BinaryEncoder(buffer.Array, 0, bufferSize, Settings.MessageContext))
                {
                    // The chunk length is body plus header plus the reserved signature space,
                    // which includes the count byte when encrypting.
                    messageLength = buffer.Count;
                    messageLength += headerSize;
                    messageLength += signatureSize;
                    
                    encoder.WriteUInt32(null, isCloseMessage ? TcpMessageType.Close : TcpMessageType.Message);
                    encoder.WriteUInt32(null, 0);

                    encoder.WriteUInt32(null, SecureChannelId);
                    // Writes the token id of the keys in use. With no keyset, the id is chosen
                    // from the active flag.
                    encoder.WriteUInt32(null, (keyset != null ? keyset.TokenId : ((IsCurrentKeySetActive)?CurrentTokenId:PreviousTokenId)));

                    // Marks the end of the 16 clear bytes, where encryption begins.
                    usedLength = encoder.Position;

                    // Every chunk gets its own sequence number, while all chunks share the request
                    // id.
                    uint sequenceNumber = IncrementSequenceNumber();

                    encoder.WriteUInt32(null, sequenceNumber);
                    encoder.WriteUInt32(null, requestId);

                    // Moves to the end of the body, where any padding goes.
                    encoder.Position = buffer.Count + buffer.Offset;

                    // add padding.
                    if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
                    {
                        // Asks the provider how much padding the encrypted part needs, measured
                        // from the end of the clear header.
                        byte paddingCount = (byte)CryptoProvider.GetSymmetricPadding(messageLength - usedLength);

                        if (paddingCount > 0)
                        {
                            // Writes paddingCount copies of the count followed by the count byte
                            // itself. VerifySignatureAndGetEndOfData checks them from the count
                            // byte backwards.
                            for (int jj = 0; jj < paddingCount; jj++)
                            {
                                encoder.WriteByte(null, paddingCount);
                            }

                            // Only the copies are added here, because the count byte was already
                            // included in the signature space.
                            messageLength += paddingCount;
                        }

                        encoder.WriteByte(null, paddingCount);
                    }

                    // update the message length.
                    encoder.Position = 4;
                    // The final chunk length is written into the size field.
                    encoder.WriteInt32(null, messageLength);
                    encoder.Position = messageLength;
                }
                
                // update message type if not the last chunk.
                if (ii < buffers.Count-1)
                {
                    // All chunks except the last get 'C' in the fourth header byte. The last chunk
                    // keeps the type written above.
                    buffer.Array[3] = (byte)'C';
                }

                // calculate the signature using the specified algorithm.
                if (!SecurityDisabled)
                {
                    // Signs from offset 0 up to the start of the signature and writes the
                    // signature into the final symmetricSignatureSize bytes. That size excludes
                    // the count byte reserved above.
                    CryptoProvider.SymmetricSign(
                        keyset.SigningKey,
                        new ArraySegment<byte>(buffer.Array, 0, messageLength - symmetricSignatureSize),
                        new ArraySegment<byte>(buffer.Array, messageLength - symmetricSignatureSize, symmetricSignatureSize));
                }

                // encrypt the message.
                if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
                {
                    // Encrypts everything after the clear header into a new buffer at the same
                    // offset.
                    byte[] encryptedBuffer = Settings.BufferManager.TakeBuffer(messageLength, "DefaultSecureChannel.CreateRequest");

                    try
                    {
                        CryptoProvider.SymmetricEncrypt(
                            keyset.EncryptingKey,
                            keyset.InitializationVector,
                            new ArraySegment<byte>(buffer.Array, usedLength, messageLength-usedLength),
                            new ArraySegment<byte>(encryptedBuffer, usedLength, messageLength-usedLength));

                        // The clear header is copied in front of the ciphertext.
                        Buffer.BlockCopy(buffer.Array, 0, encryptedBuffer, 0, usedLength);

                        // The plaintext buffer is returned, and the segment is replaced by one
                        // over the encrypted buffer from offset 0.
                        Settings.BufferManager.ReturnBuffer(buffer.Array, "DefaultSecureChannel.CreateRequest");
                        buffers[ii] = new ArraySegment<byte>(encryptedBuffer, 0, messageLength);
                    }
                    catch
                    {
                        // Only the new buffer is returned here. The plaintext buffers stay in the
                        // collection.
                        Settings.BufferManager.ReturnBuffer(encryptedBuffer, "DefaultSecureChannel.CreateRequest");
                        throw;
                    }
                }
                else
                {
                    // Without encryption, the segment is widened to the whole chunk, starting at
                    // the header.
                    buffers[ii] = new ArraySegment<byte>(buffer.Array, 0, messageLength);
                }
            }

             
            // return the buffers that must be transmitted.
            return buffers;
        }
        
        /// <inheritdoc/>
        public ProcessRequestData ProcessRequest(ArraySegment<byte> request)
        {
            uint requestId = 0;
            bool aborted = false;

            try
            {
                // Returns null for a chunk that is not the last one, and for an aborted or closed
                // message.
                IEncodeable message = ProcessMessage(request.Array, request.Offset, request.Count, true, out requestId, out aborted);

                // A completed message must be a service request.
                if (message != null && !(message is IServiceRequest))
                {
                    throw new StatusException(StatusCodes.BadServiceUnsupported, "The request type is not valid.");
                }
    
                return new ProcessRequestData()
                {
                    Request = (IServiceRequest)message,
                    Aborted = aborted,
                    RequestId = requestId,
                };
            }
            catch (Exception)
            {
                // Cleanup must return the array that is currently in use: the decrypted copy if
                // decryption replaced the received array, otherwise the received array.
                byte[] receivedBuffer = m_decryptedMessage ?? request.Array;

                foreach (ArraySegment<byte> segment in m_cache)
                {
                    // If that array is already in the cache, it is returned with the cache and
                    // skipped below, so it is not returned twice.
                    if (segment.Array == receivedBuffer)
                    {
                        receivedBuffer = null;
                    }

                    Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                }
                
                // The cache is emptied, so the next message starts with no leftover chunks.
                m_cache.Clear();
                
                if (receivedBuffer != null)
                {
                    Settings.BufferManager.ReturnBuffer(receivedBuffer, "DefaultSecureChannel.ProcessRequest");
                }
                
                // The original exception reaches the caller after cleanup.
                throw;
            }
        }
        
        /// <inheritdoc/>
        public ProcessResponseData ProcessResponse(ArraySegment<byte> response)
        {
            uint requestId = 0;
            bool aborted = false;

            try
            {
                // Processes the chunk using the response keys.
                IEncodeable message = ProcessMessage(response.Array, response.Offset, response.Count, false, out requestId, out aborted);

                // A completed message must be a service response.
                if (message != null && !(message is IServiceResponse))
                {
                    throw new StatusException(StatusCodes.BadServiceUnsupported, "The response type is not valid.");
                }
    
                return new ProcessResponseData()
                {
                    Response = (IServiceResponse)message,
                    Aborted = aborted,
                    RequestId = requestId,
                };
            }
            catch
            {
                // return an anonymous error to the caller.
                if (requestId != 0)
                {
                    // Once a request id has been read, the failure is reported as an aborted
                    // result for that request and not thrown. The cache and the buffers are then
                    // not released here.
                    return new ProcessResponseData()
                    {
                        Response = null,
                        Aborted = true,
                        RequestId = requestId
                    };
                }
                
                // return all allocated resources.
                foreach (ArraySegment<byte> segment in m_cache)
                {
                    // Without a request id, every cached array is returned and the cache is
                    // cleared.
                    Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                }

                m_cache.Clear();

                // Returns the decrypted copy if there is one, otherwise the received array.
                Settings.BufferManager.ReturnBuffer(m_decryptedMessage ?? response.Array, "DefaultSecureChannel.ProcessResponse");

                throw;
            }
        }
        
        /// <inheritdoc/>
        public void ProcessCloseRequest(ArraySegment<byte> request)
        {
            try
            {
                uint requestId = 0;
                bool aborted = false;
                // The close chunk is checked and verified like a request. ProcessMessage returns
                // its buffer and returns null.
                ProcessMessage(request.Array, request.Offset, request.Count, true, out requestId, out aborted);
            }
            catch
            {
                // On failure, returns the decrypted copy or the received array and rethrows.
                Settings.BufferManager.ReturnBuffer(m_decryptedMessage ?? request.Array, "DefaultSecureChannel.ProcessCloseRequest");
                throw;
            }
        }
        
        /// <summary>
        /// Checks the message header.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="size">The size.</param>
        /// <param name="messageType">Type of the message.</param>
        /// <param name="messageSize">Size of the message.</param>
        /// <param name="tokenId">The token.</param>
        /// <param name="startOfEncryption">The start of encryption.</param>
        private void CheckMessage(
            byte[] message,
            int offset,
            int size,
            out uint messageType,
            out int messageSize,
            out uint tokenId,
            out int startOfEncryption)
        {
            // Reads only the 16 clear header bytes and checks each field before any key is used.
            using (BinaryDecoder decoder = new BinaryDecoder(message, offset, size, Settings.MessageContext))
            {
                messageType = decoder.ReadUInt32(null);

                // check the message type.
                if (messageType != TcpMessageType.Message &&
                    messageType != TcpMessageType.MessageAbort &&
                    messageType != TcpMessageType.Close &&
                    messageType != TcpMessageType.MessageFinal)
                {
                    // An Error message is decoded and raised with the peer's code and reason.
                    if (messageType == TcpMessageType.Error)
                    {
                        throw new ErrorMessageStatusException(ProcessErrorResponse(new ArraySegment<byte>(message, offset, size)));
                    }

                    // Any other unknown type is refused.
                    throw new StatusException(StatusCodes.BadTcpMessageTypeInvalid, "Unexpected message when expecting a Acknowledge message.");
                }

                // read the message size.
                messageSize = decoder.ReadInt32(null);

                // A chunk larger than the negotiated incoming buffer is refused.
                if (messageSize > MaxIncomingBufferSize)
                {
                    throw new StatusException(StatusCodes.BadTcpMessageTooLarge, "Message chunk is too large.");
                }

                // read the secure channel id.
                uint secureChannelId = decoder.ReadUInt32(null);

                // The id must be nonzero and equal this channel's id, so chunks that arrive before
                // an open are refused.
                if (secureChannelId == 0 || secureChannelId != SecureChannelId)
                {
                    throw new StatusException(StatusCodes.BadSecureChannelIdInvalid);
                }

                // read the token id.
                tokenId = decoder.ReadUInt32(null);
                                        
                // Only the current or the previous token is accepted. Zero is never valid.
                if (tokenId == 0 || (tokenId != CurrentTokenId && tokenId != PreviousTokenId))
                {
                    throw new StatusException(StatusCodes.BadSecureChannelTokenUnknown);
                }

                // save end of data.
                startOfEncryption = decoder.Position;
            }
        }
            
        /// <summary>
        /// Decrypts the message.
        /// </summary>
        /// <param name="messageSize">Size of the message.</param>
        /// <param name="keyset">The keyset.</param>
        /// <param name="startOfEncryption">The start of encryption.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="message">The message.</param>
        private void DecryptMessage(
            int messageSize, 
            KeySet keyset,
            int startOfEncryption,
            ref int offset,
            ref byte[] message)
        {
            // The decrypted copy gets its own buffer of messageSize, laid out from index 0.
            byte[] decryptedBuffer = Settings.BufferManager.TakeBuffer(messageSize, "DefaultSecureChannel.ProcessMessage");

            try
            {
                // Decrypts everything after the clear header to the same offset in the new buffer.
                CryptoProvider.SymmetricDecrypt(
                    keyset.EncryptingKey,
                    keyset.InitializationVector,
                    new ArraySegment<byte>(message, offset + startOfEncryption, messageSize - startOfEncryption),
                    new ArraySegment<byte>(decryptedBuffer, startOfEncryption, messageSize - startOfEncryption));

                // The clear header is copied to index 0, so the signature check sees the bytes
                // that were signed.
                Buffer.BlockCopy(message, offset, decryptedBuffer, 0, startOfEncryption);

                // The received array is returned to the pool here. The caller must use only the
                // replaced message reference afterwards.
                Settings.BufferManager.ReturnBuffer(message, "DefaultSecureChannel.ProcessMessage");

                // The caller's message and offset now point at the decrypted buffer, starting at
                // 0.
                message = decryptedBuffer;
                offset = 0;
            }
            catch (Exception e)
            {
                // On failure, the new buffer is returned and the received array stays with the
                // caller. The error becomes BadSecurityChecksFailed.
                Settings.BufferManager.ReturnBuffer(decryptedBuffer, "DefaultSecureChannel.ProcessMessage");
                throw new StatusException(StatusCodes.BadSecurityChecksFailed, e.Message);
            }
        }
        
        /// <summary>
        /// Verifies the signature and gets the end of data.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="messageSize">Size of the message.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="keyset">The keyset.</param>
        /// <param name="endOfData">The end of data.</param>
        private void VerifySignatureAndGetEndOfData(
            byte[] message,
            int messageSize,
            int offset,
            KeySet keyset,
            out int endOfData)
        {
            // The signature occupies the last signature-size bytes of the chunk.
            int signatureSize = CryptoProvider.GetSymmetricSignatureSize();

            // Verifies the chunk from offset up to the signature using the given keyset's signing
            // key.
            if (!CryptoProvider.SymmetricVerify(
                keyset.SigningKey,
                new ArraySegment<byte>(message, offset, messageSize - signatureSize),
                new ArraySegment<byte>(message, offset + messageSize - signatureSize, signatureSize)))
            {
                throw new StatusException(StatusCodes.BadSecurityChecksFailed, "A valid signature was not provided.");
            }

            // Without encryption, the data ends where the signature begins.
            endOfData = messageSize - signatureSize;

            if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
            {
                // read the padding.
                int paddingCountPosition = messageSize - signatureSize - 1;
                // The count byte sits directly before the signature.
                byte paddingCount = message[paddingCountPosition];

                // The padding plus its count byte must fit inside the body after the 24-byte
                // header.
                if (paddingCount + 1 > endOfData - SymmetricHeaderSize)
                {
                    throw new StatusException(StatusCodes.BadSecurityChecksFailed, "The padding is not valid.");
                }

                if (paddingCount > 0)
                {
                    // Checks the count byte and the paddingCount bytes before it, paddingCount + 1
                    // bytes in all, each of which must equal the count.
                    for (int ii = paddingCountPosition; ii >= paddingCountPosition - paddingCount; ii--)
                    {
                        if (message[ii] != paddingCount)
                        {
                            throw new StatusException(StatusCodes.BadSecurityChecksFailed, "The padding is not valid.");
                        }
                    }
                }

                // For example, messageSize 1024, a 32-byte signature and a count of 7 give 992 - 8
                // = 984.
                endOfData = endOfData - (paddingCount + 1);
            }
        }

        /// <summary>
        /// Processes a message received from the client.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="size">The size.</param>
        /// <param name="isRequest">Whether the message is a request.</param>
        /// <param name="requestId">The request id.</param>
        /// <param name="aborted">if set to <c>true</c> if the request was aborted.</param>
        /// <returns></returns>
        private IEncodeable ProcessMessage(
            byte[] message,
            int offset,
            int size,
            bool isRequest,
            out uint requestId,
            out bool aborted)
        {
            // The out values are set first, so callers see 0 and false when an exception is thrown
            // early.
            requestId = 0;
            aborted = false;
            // Cleared, so the cleanup code in the callers knows whether a decrypted copy replaced
            // the received array.
            m_decryptedMessage = null;

            #region Check Message Headers

            // check the message.
            uint messageType = 0;
            uint tokenId = 0;
            int messageSize = 0;
            int startOfEncryption = 0;
            int endOfData = 0;
            
            // check message headers.
            CheckMessage(
                message,
                offset,
                size,
                out messageType,
                out messageSize,
                out tokenId,
                out startOfEncryption);

            // select the keys to used based on the security token id.
            KeySet keyset = (isRequest)?SelectKeySetForRequest(tokenId):SelectKeySetForResponse(tokenId);
            #endregion

            // Without security, the data runs to the declared size.
            endOfData = messageSize;
            
            #region Decrypt Remainder of Message

            // decrypt the body of the message.
            if (SecurityMode == MessageSecurityMode.SignAndEncrypt)
            {
                DecryptMessage(
                    messageSize,
                    keyset,
                    startOfEncryption,
                    ref offset,
                    ref message);

                // Records the decrypted copy, so callers return it and not the received array if
                // an error follows.
                m_decryptedMessage = message;
            }

            // verify the signature and get the end of data.
            if (!SecurityDisabled)
            {
                // Checks the signature and trims the signature and padding from endOfData.
                VerifySignatureAndGetEndOfData(
                    message,
                    messageSize,
                    offset,
                    keyset,
                    out endOfData);
            }
            #endregion
            
            #region Decode Message
            // read the rest of the data.
            uint sequenceNumber = 0;

            // The sequence check, the cache changes and the decoding happen under one lock.
            lock (m_lock)
            {
                IEncodeable encodeable;

                // Reads the sequence header after the 16 clear bytes.
                using (BinaryDecoder decoder = new BinaryDecoder(message, offset + UnencryptedSymmetricHeaderSize, endOfData - UnencryptedSymmetricHeaderSize, Settings.MessageContext))
                {
                    // read the request header.
                    sequenceNumber = decoder.ReadUInt32(null);
                    requestId = decoder.ReadUInt32(null);

                    // don't allow gap in sequence numbers after the first token issue.
                    if (sequenceNumber != RemoteSequenceNumber+1)
                    {
                        // The trace shows the mismatch, but the exception carries only
                        // BadSecurityChecksFailed.
                        if (TraceStackModuleInfo.IncludeError)
                        {
                            Error(StatusCodes.BadSequenceNumberInvalid, $"The sequence number is not valid. SCID={SecureChannelId} [{sequenceNumber} != {RemoteSequenceNumber}]");
                        }
                        throw new StatusException(StatusCodes.BadSecurityChecksFailed);
                    }
                    
                    // Advanced before any other check, so the next chunk must follow this one.
                    RemoteSequenceNumber = sequenceNumber;

                    // cancel all other partial messages if a new request id is received.
                    if (requestId != RemoteRequestId || messageType == TcpMessageType.MessageFinal || messageType == TcpMessageType.Close)
                    {
                        // A new request id, or an abort or close, discards the chunks cached so
                        // far.
                        if (m_cache.Count > 0)
                        {
                            foreach (ArraySegment<byte> segment in m_cache)
                            {
                                Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                            }
                            
                            m_cache.Clear();
                        }

                        // The new request id becomes the one whose chunks are collected.
                        RemoteRequestId = requestId;
                    }

                    // check if aborting.
                    if (messageType == TcpMessageType.MessageFinal || messageType == TcpMessageType.Close)
                    {
                        // The chunk's array is returned at once. Only MessageFinal marks the
                        // result as aborted, and a close returns null with aborted false.
                        Settings.BufferManager.ReturnBuffer(message, "DefaultSecureChannel.ProcessMessage");
                        aborted = (messageType == TcpMessageType.MessageFinal);
                        return null;
                    }

                    // check if too many chunks are being sent.
                    if (m_cache.Count >= MaxIncomingChunkCount)
                    {
                        // Refuses a new chunk once the cache already holds MaxIncomingChunkCount
                        // chunks. For example, with a limit of 5, the sixth chunk is refused.
                        throw new StatusException((isRequest)?StatusCodes.BadRequestTooLarge:StatusCodes.BadResponseTooLarge, $"MaxIncomingChunkCount ({MaxIncomingChunkCount}) exceeded.");
                    }

                    // save the message.
                    m_cache.Add(new ArraySegment<byte>(message, offset + SymmetricHeaderSize, endOfData - SymmetricHeaderSize));

                    // check if still waiting for more chunks.
                    if (messageType == TcpMessageType.MessageAbort)
                    {
                        // A chunk of type MessageAbort means more chunks follow, so nothing is
                        // decoded yet.
                        return null;
                    }
                }

                encodeable = null;

                // Decodes the whole message across every cached segment in order.
                using (BinaryDecoder decoder = new BinaryDecoder(new BufferStream(m_cache), Settings.MessageContext))
                {
                    // decode the message.
                    encodeable = decoder.DecodeMessage(null);
                }

                // release cache buffers.
                foreach (ArraySegment<byte> segment in m_cache)
                {
                    // All cached arrays are returned after decoding.
                    Settings.BufferManager.ReturnBuffer(segment.Array, "DefaultSecureChannel.ProcessMessage");
                }
                
                m_cache.Clear();

                // The decoded message is returned, and the cache is empty again for the next
                // message.
                return encodeable;
            }
            #endregion
        }
        #endregion
    }
}
