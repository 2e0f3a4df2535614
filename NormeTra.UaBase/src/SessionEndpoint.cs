using System;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A server as the endpoints see it.
    /// </summary>
    public interface IServerBase
    {
        /// <summary>The error of the server, Good while it runs.</summary>
        StatusCode ServerError { get; }

        /// <summary>Queues a request for processing.</summary>
        void ScheduleIncomingRequest(IEndpointIncomingRequest request);
    }

    /// <summary>
    /// A request that an endpoint received and that waits for its response.
    /// </summary>
    public interface IEndpointIncomingRequest
    {
        /// <summary>The secure channel the request came on.</summary>
        SecureChannelContext SecureChannelContext { get; }

        /// <summary>The request.</summary>
        IServiceRequest Request { get; }

        /// <summary>The response, once known.</summary>
        IServiceResponse Response { get; set; }

        /// <summary>Processes the request on the calling thread and sends the response.</summary>
        void CallSynchronously();

        /// <summary>Sends the response of a request processed elsewhere.</summary>
        void OperationCompleted(IServiceResponse response, StatusCode error);
    }

    /// <summary>
    /// The base of the endpoints of a server.
    /// </summary>
    public abstract class EndpointBase
    {
        #region Constructors
        /// <summary>
        /// Creates the endpoint of a server.
        /// </summary>
        protected EndpointBase(IServerBase server)
        {
            Server = server ?? throw new ArgumentNullException(nameof(server));
        }
        #endregion

        #region Public Members
        /// <summary>
        /// The server of the endpoint.
        /// </summary>
        public IServerBase Server { get; }

        /// <summary>
        /// Processes a request and returns its response.
        /// </summary>
        public abstract IServiceResponse ProcessRequest(IServiceRequest request, SecureChannelContext context);

        /// <summary>
        /// Creates the ServiceFault that answers a request which failed with an exception.
        /// </summary>
        public static ServiceFault CreateFault(IServiceRequest request, Exception exception)
        {
            StatusCode error = (exception is StatusException statusException)
                ? statusException.StatusCode
                : new StatusCode(exception, StatusCodes.BadUnexpectedError, exception?.Message ?? string.Empty);

            var header = new ResponseHeader
            {
                Timestamp = DateTime.UtcNow,
                ServiceResult = error
            };

            if (request != null && request.RequestHeader != null)
            {
                header.RequestHandle = request.RequestHeader.RequestHandle;
            }

            return new ServiceFault { ResponseHeader = header };
        }
        #endregion
    }

    /// <summary>
    /// The endpoint of the session services: it answers the requests that the server's
    /// dispatcher does not process itself (CreateSession, CloseSession and Cancel).
    /// </summary>
    public class SessionEndpoint : EndpointBase
    {
        #region Constructors
        /// <summary>
        /// Creates the endpoint of a server.
        /// </summary>
        public SessionEndpoint(IServerBase server) : base(server)
        {
        }
        #endregion

        #region EndpointBase Members
        /// <inheritdoc/>
        public override IServiceResponse ProcessRequest(IServiceRequest request, SecureChannelContext context)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (!(Server is ISessionServer server))
            {
                throw new StatusException(StatusCodes.BadServiceUnsupported, "The server does not provide the session services.");
            }

            if (request is CreateSessionRequest createSession)
            {
                var response = new CreateSessionResponse();

                response.ResponseHeader = server.CreateSession(
                    context,
                    createSession.RequestHeader,
                    createSession.ClientDescription,
                    createSession.ServerUri,
                    createSession.EndpointUrl,
                    createSession.SessionName,
                    createSession.ClientNonce,
                    createSession.ClientCertificate,
                    createSession.RequestedSessionTimeout,
                    createSession.MaxResponseMessageSize,
                    out NodeId sessionId,
                    out NodeId authenticationToken,
                    out double revisedSessionTimeout,
                    out byte[] serverNonce,
                    out byte[] serverCertificate,
                    out EndpointDescriptionCollection serverEndpoints,
                    out SignedSoftwareCertificateCollection serverSoftwareCertificates,
                    out SignatureData serverSignature,
                    out uint maxRequestMessageSize);

                response.SessionId = sessionId;
                response.AuthenticationToken = authenticationToken;
                response.RevisedSessionTimeout = revisedSessionTimeout;
                response.ServerNonce = serverNonce;
                response.ServerCertificate = serverCertificate;
                response.ServerEndpoints = serverEndpoints;
                response.ServerSoftwareCertificates = serverSoftwareCertificates;
                response.ServerSignature = serverSignature;
                response.MaxRequestMessageSize = maxRequestMessageSize;
                return response;
            }

            if (request is CloseSessionRequest closeSession)
            {
                return new CloseSessionResponse
                {
                    ResponseHeader = server.CloseSession(context, closeSession.RequestHeader, closeSession.DeleteSubscriptions)
                };
            }

            if (request is CancelRequest cancel)
            {
                var response = new CancelResponse();
                response.ResponseHeader = server.Cancel(context, cancel.RequestHeader, cancel.RequestHandle, out uint cancelCount);
                response.CancelCount = cancelCount;
                return response;
            }

            throw new StatusException(StatusCodes.BadServiceUnsupported, "The service {0} is not supported.", request.GetType().Name);
        }
        #endregion
    }
}
