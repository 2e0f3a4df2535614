using System;
using System.Collections.Generic;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Holds everything the server knows about the request being processed: who sent it (session,
    /// user, roles), over which channel, and how the answer must be shaped (locales, diagnostics).
    /// </summary>
    public class RequestContext : ServerContext, IMapperContext
    {
        #region Constructors
        /// <summary>
        /// Creates a context for a request that has no session yet (CreateSession). It is bound to the
        /// server, which creates the new session's nodes on its own behalf.
        /// </summary>
        public RequestContext(ServerManager server, RequestHeader requestHeader, ServiceType requestType, SecureChannelContext channelContext)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));

            m_server = server;
            m_requestType = requestType;
            m_channelContext = channelContext;
            m_preferredLocales = Array.Empty<string>();
            m_isDefaultServerContext = true;
            Initialize(requestHeader);
        }

        /// <summary>
        /// Creates a context for a request sent within a session.
        /// </summary>
        public RequestContext(Session session, RequestHeader requestHeader, ServiceType requestType, SecureChannelContext channelContext)
        {
            if (session == null) throw new ArgumentNullException(nameof(session));

            m_session = session;
            m_server = session.Server;
            m_requestType = requestType;
            m_channelContext = channelContext;
            m_preferredLocales = session.PreferredLocales ?? Array.Empty<string>();
            Initialize(requestHeader);
        }

        /// <summary>
        /// Creates a context for a request the server makes itself (no session, no channel).
        /// Without role ids in the identity it is the server's own context that passes all access checks.
        /// </summary>
        public RequestContext(ServerManager server, string[] preferredLocales, UserIdentity userIdentity, ServiceType requestType, SecureChannelContext channelContext)
        {
            if (server == null) throw new ArgumentNullException(nameof(server));

            m_server = server;
            m_preferredLocales = preferredLocales ?? Array.Empty<string>();
            m_userIdentity = userIdentity;
            m_requestType = requestType;
            m_channelContext = channelContext;
            m_diagnosticsStrings = new StringTable();
            m_operationStatus = StatusCodes.Good;
            m_operationDeadline = Int64.MaxValue;
            m_isDefaultServerContext = channelContext == null && (userIdentity == null || userIdentity.RoleIds == null);
        }

        private void Initialize(RequestHeader requestHeader)
        {
            m_diagnosticsStrings = new StringTable();
            m_operationStatus = StatusCodes.Good;
            m_operationDeadline = Int64.MaxValue;

            if (requestHeader != null)
            {
                m_clientHandle = requestHeader.RequestHandle;
                m_auditEntryId = requestHeader.AuditEntryId;
                m_diagnosticsMasks = (DiagnosticsMasks)requestHeader.ReturnDiagnostics;

                // a zero timeout hint means the client set no deadline.
                if (requestHeader.TimeoutHint > 0)
                {
                    m_operationDeadline = Utils.GetTickCount() + requestHeader.TimeoutHint;
                }
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The server processing the request.
        /// </summary>
        public ServerManager Server => m_server;

        /// <summary>
        /// The session the request belongs to; null for CreateSession and internal requests.
        /// </summary>
        public Session Session => m_session;

        /// <summary>
        /// The id of the session; null without a session.
        /// </summary>
        public NodeId SessionId => (m_session != null) ? m_session.Id : null;

        /// <summary>
        /// The service being called.
        /// </summary>
        public ServiceType RequestType => m_requestType;

        /// <summary>
        /// The secure channel the request arrived on; null for internal requests.
        /// </summary>
        public SecureChannelContext ChannelContext => m_channelContext;

        /// <summary>
        /// The incoming message to answer when the request completes asynchronously.
        /// </summary>
        public IEndpointIncomingRequest Incoming { get; set; }

        /// <summary>
        /// Good while the request runs; set to BadRequestCancelledByClient when the client cancels it.
        /// </summary>
        public StatusCode OperationStatus
        {
            get { return m_operationStatus; }
            set { m_operationStatus = value; }
        }

        /// <summary>
        /// The tick count (Utils.GetTickCount) after which the request has timed out.
        /// </summary>
        public long OperationDeadline => m_operationDeadline;

        /// <summary>
        /// The request handle the client assigned.
        /// </summary>
        public uint ClientHandle => m_clientHandle;

        /// <summary>
        /// The audit entry id the client sent.
        /// </summary>
        public string AuditEntryId => m_auditEntryId;

        /// <summary>
        /// The diagnostics the client asked for.
        /// </summary>
        public DiagnosticsMasks DiagnosticsMasks => m_diagnosticsMasks;

        /// <summary>
        /// The string table filled while diagnostics are collected.
        /// </summary>
        public StringTable DiagnosticsStrings => m_diagnosticsStrings;

        /// <summary>
        /// The locales the client prefers, most preferred first.
        /// </summary>
        public string[] PreferredLocales => m_preferredLocales;

        /// <summary>
        /// The identity the request runs as (the session's effective identity).
        /// </summary>
        public UserIdentity UserIdentity
        {
            get
            {
                if (m_session != null)
                {
                    return m_session.EffectiveIdentity ?? m_session.Identity;
                }

                return m_userIdentity;
            }
        }

        /// <summary>
        /// The roles granted to the user.
        /// </summary>
        public uint[] RoleIds
        {
            get
            {
                UserIdentity identity = UserIdentity;
                return (identity != null && identity.RoleIds != null) ? identity.RoleIds : Array.Empty<uint>();
            }
        }

        /// <summary>
        /// The scopes granted to the user.
        /// </summary>
        public List<uint> ScopeIds
        {
            get
            {
                UserIdentity identity = UserIdentity;
                return (identity != null && identity.ScopeIds != null) ? identity.ScopeIds : new List<uint>();
            }
        }

        /// <summary>
        /// True for the server's own requests, which pass the user access checks.
        /// </summary>
        public bool IsDefaultServerContext => m_session == null && m_isDefaultServerContext;

        /// <summary>
        /// The security mode of the channel (None for internal requests).
        /// </summary>
        public MessageSecurityMode SecurityMode => (m_channelContext != null) ? m_channelContext.SecurityMode : MessageSecurityMode.None;

        /// <summary>
        /// The security policy of the channel (None for internal requests).
        /// </summary>
        public string SecurityPolicyUri => (m_channelContext != null) ? m_channelContext.SecurityPolicyUri : SecurityPolicies.None;

        /// <summary>
        /// The server's namespace table.
        /// </summary>
        public override NamespaceTable NamespaceUris => m_server.NamespaceUris;

        /// <summary>
        /// The server's server table.
        /// </summary>
        public StringTable ServerUris => m_server.MessageContext.ServerUris;

        /// <summary>
        /// The server's type tree.
        /// </summary>
        public override ITypeTable TypeTable => m_server.TypeManager;

        /// <summary>
        /// The security provider of the server application.
        /// </summary>
        public ISecurityProvider SecurityProvider => m_server.SecurityProvider;
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns true if the channel and session of the request meet the access restrictions of a node.
        /// </summary>
        public bool EvaluateAccessRestriction(AccessRestrictionType accessRestriction)
        {
            if (accessRestriction == AccessRestrictionType.None || IsDefaultServerContext)
            {
                return true;
            }

            if ((accessRestriction & AccessRestrictionType.EncryptionRequired) != 0 && SecurityMode != MessageSecurityMode.SignAndEncrypt)
            {
                return false;
            }

            if ((accessRestriction & AccessRestrictionType.SigningRequired) != 0 && SecurityMode != MessageSecurityMode.Sign && SecurityMode != MessageSecurityMode.SignAndEncrypt)
            {
                return false;
            }

            if ((accessRestriction & AccessRestrictionType.SessionRequired) != 0 && m_session == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a short description of the request for traces.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} [{1}] {2}", m_requestType, m_clientHandle, (m_session != null) ? m_session.SessionName : "(server)");
        }
        #endregion

        #region Private Fields
        private readonly ServerManager m_server;
        private readonly Session m_session;
        private readonly ServiceType m_requestType;
        private readonly SecureChannelContext m_channelContext;
        private readonly string[] m_preferredLocales;
        private readonly UserIdentity m_userIdentity;
        private readonly bool m_isDefaultServerContext;
        private StringTable m_diagnosticsStrings;
        private StatusCode m_operationStatus;
        private long m_operationDeadline;
        private uint m_clientHandle;
        private string m_auditEntryId;
        private DiagnosticsMasks m_diagnosticsMasks;
        #endregion
    }
}
