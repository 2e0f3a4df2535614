using NormeTra.UaBase;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A server that supports sessions. The session services answer BadServiceUnsupported
    /// until a derived server implements them.
    /// </summary>
    public class SessionServerBase : ServerBase, ISessionServer
    {
        #region ISessionServer Members
        /// <summary>
        /// Creates a new session.
        /// </summary>
        public virtual ResponseHeader CreateSession(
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
            out uint maxRequestMessageSize)
        {
            // ValidateRequest runs before the rejection, so any error it raises for the request
            // header is reported ahead of BadServiceUnsupported.
            ValidateRequest(requestHeader);
            // Derived servers override this method. The out parameters are never assigned here
            // because the throw leaves the method first.
            throw new StatusException(StatusCodes.BadServiceUnsupported);
        }

        /// <summary>
        /// Closes a session.
        /// </summary>
        public virtual ResponseHeader CloseSession(
            SecureChannelContext channelContext,
            RequestHeader requestHeader,
            bool deleteSubscriptions)
        {
            ValidateRequest(requestHeader);
            // The session is never closed here. A derived server must override this method to end
            // sessions.
            throw new StatusException(StatusCodes.BadServiceUnsupported);
        }

        /// <summary>
        /// Cancels the outstanding requests with the given request handle.
        /// </summary>
        public virtual ResponseHeader Cancel(
            SecureChannelContext channelContext,
            RequestHeader requestHeader,
            uint requestHandle,
            out uint cancelCount)
        {
            ValidateRequest(requestHeader);
            // The out cancelCount is left unassigned for the same reason. The throw always ends
            // the call.
            throw new StatusException(StatusCodes.BadServiceUnsupported);
        }
        #endregion
    }
}
