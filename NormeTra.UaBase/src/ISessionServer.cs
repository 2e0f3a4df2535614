namespace NormeTra.UaBase
{
    /// <summary>
    /// The session services a server answers directly on the channel thread
    /// (the requests its own dispatcher does not queue).
    /// </summary>
    public interface ISessionServer
    {
        /// <summary>
        /// Creates a new session.
        /// </summary>
        ResponseHeader CreateSession(
            SecureChannelContext channelContext,
            RequestHeader requestHeader,
            ApplicationDescription clientDescription,
            string serverUri,
            string endpointUrl,
            string sessionName,
            byte[] clientNonce,
            byte[] clientCertificate,
            double requestedSessionTimeout,
            uint maxResponseMessageSize,
            out NodeId sessionId,
            out NodeId authenticationToken,
            out double revisedSessionTimeout,
            out byte[] serverNonce,
            out byte[] serverCertificate,
            out EndpointDescriptionCollection serverEndpoints,
            out SignedSoftwareCertificateCollection serverSoftwareCertificates,
            out SignatureData serverSignature,
            out uint maxRequestMessageSize);

        /// <summary>
        /// Closes a session.
        /// </summary>
        ResponseHeader CloseSession(
            SecureChannelContext channelContext,
            RequestHeader requestHeader,
            bool deleteSubscriptions);

        /// <summary>
        /// Cancels the outstanding requests with the given request handle.
        /// </summary>
        ResponseHeader Cancel(
            SecureChannelContext channelContext,
            RequestHeader requestHeader,
            uint requestHandle,
            out uint cancelCount);
    }
}
