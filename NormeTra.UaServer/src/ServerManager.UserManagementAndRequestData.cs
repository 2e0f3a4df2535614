#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;
using NormeTra.UaServer.Model;
using ObjectIds = NormeTra.UaBase.ObjectIds;
using NormeTra.UaServer.UserManagement;
using System.IO;
using NormeTra.UaSchema;
using LocalizedText = NormeTra.UaBase.LocalizedText;

#endregion



namespace NormeTra.UaServer
{
    /// <summary>
    /// Implements the methods called by external application.
    /// </summary>
    /// <threadsafety static="false" instance="true" />
    public partial class ServerManager :
        SessionServerBase,

        // client services
        IServerMethods,

        // administration services
        IServerConfigurationMethods,

        // server object models
        ITraceObjectMethods

    {
        #region Private Methods

        /// <summary>
        /// Returns true as soon as any one of the role's identity settings matches, so the order of
        /// role.Identities never changes the outcome. A role with no identity settings never
        /// matches.
        /// </summary>
        private bool IsIdentityConfigured(
            RoleModel role,
            UserIdentityToken userToken,
            UserIdentity identity,
            Session session)
        {
            foreach (var identitySetting in role.Identities)
            {
                switch (identitySetting.CriteriaType)
                {
                    case IdentityCriteriaType.Anonymous:
                    {
                        if (userToken is AnonymousIdentityToken)
                        {
                            return true;                            
                        }

                        break;
                    }

                    // Any token that is not anonymous satisfies this rule, whatever its kind and
                    // whatever the criterion says.
                    case IdentityCriteriaType.AuthenticatedUser:
                    {
                        if (userToken is not AnonymousIdentityToken)
                        {
                            return true;                            
                        }

                        break;
                    }

                    case IdentityCriteriaType.UserName:
                    {
                        UserNameIdentityToken userName = userToken as UserNameIdentityToken;

                        if (userName != null)
                        {
                            if (userName.UserName == identitySetting.Criteria)
                            {
                                return true;
                            }
                        }

                        break;
                    }

                    case IdentityCriteriaType.Thumbprint:
                    {
                        X509IdentityToken x509 = userToken as X509IdentityToken;

                        if (x509 != null)
                        {
                            // The match is case-insensitive, so a thumbprint written in lower or
                            // upper case hex in the configuration still matches.
                            if (String.Compare(x509.Certificate.Thumbprint, identitySetting.Criteria, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                return true;
                            }

                            // A criterion holding an issuer's thumbprint also matches, so one CA
                            // thumbprint admits every user certificate that lists that CA among
                            // its issuers.
                            if (x509.Certificate.Issuers != null)
                            {
                                foreach (ICertificate issuer in x509.Certificate.Issuers)
                                {
                                    if (String.Compare(issuer.Thumbprint, identitySetting.Criteria, StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }

                        break;
                    }

                    case IdentityCriteriaType.X509Subject:
                    {
                        X509IdentityToken x509 = userToken as X509IdentityToken;

                        if (x509 != null)
                        {
                            if (SecurityUtils.CompareDistinguishedName(identitySetting.Criteria, x509.Certificate.SubjectName))
                            {
                                return true;
                            }
                        }

                        break;
                    }

                    // Only an anonymous token can match an Application rule. The criterion is
                    // checked against the client application, not the user.
                    case IdentityCriteriaType.Application:
                    {
                        if (userToken is AnonymousIdentityToken)
                        {
                            // With MessageSecurityMode.None no client certificate backs the
                            // session, so an application URI is only accepted on a signed or
                            // encrypted channel.
                            if (session.Context.SecurityMode != MessageSecurityMode.None)
                            {
                                // The criterion must equal both the URI in the client certificate
                                // and the URI the client gave in its description. Matching only
                                // one of the two is not enough.
                                if (identitySetting.Criteria == session.ClientCertificate.ApplicationUri)
                                {
                                    if (identitySetting.Criteria == session.SessionDiagnostics.SessionDiagnostics.ClientDescription.ApplicationUri)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }

                        break;
                    }
                }
            }

            // Also reached for an empty identity list, and for settings whose criteria type has no
            // case above.
            return false;
        }

        #endregion

        #region IServerMethods Members

        /// <summary>
        /// Maps a list of RoleId values to uint values which are used in activeroles.
        /// </summary>
        /// <param name="roleIds">The server roleids to map</param>
        /// <exception cref="ArgumentNullException">The <paramref name="roleIds"/> parameter is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">One of the <paramref name="roleIds"/> parameters is not mapped to an identifier</exception>
        /// <returns>The mapped uint ids according to the order of the input list</returns>
        public List<uint> GetRoleIds(IEnumerable<NodeId> roleIds)
        {
            // validate the input
            if (roleIds == null)
            {
                throw new ArgumentNullException(nameof(roleIds));
            }
            var identifiers = new List<uint>();
            // The output keeps input order and duplicates. An empty input gives an empty list.
            foreach (NodeId roleId in roleIds)
            {
                if (EffectiveRoleConfigurations.TryGetValue(roleId, out RoleModel roleModel))
                {
                    identifiers.Add(roleModel.Id);
                    continue;
                }
                // Fails on the first unknown NodeId, and identifiers already mapped are not
                // returned.
                throw new ArgumentOutOfRangeException(nameof(roleIds), $"{roleId} not a configured RoleId");
            }
            return identifiers;
        }

        /// <summary>
        /// Maps a list of RoleId uint values to NodeId values.
        /// </summary>
        /// <param name="identifiers">The role ids to map</param>
        /// <exception cref="ArgumentNullException">The <paramref name="identifiers"/> parameter is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">One of the <paramref name="identifiers"/> parameters is not mapped to an NodeId</exception>
        /// <returns>The mapped nodeids according to the order of the input list</returns>
        public List<NodeId> GetRoleNodeIds(IEnumerable<uint> identifiers)
        {
            // validate the input
            if (identifiers == null)
            {
                throw new ArgumentNullException(nameof(identifiers));
            }
            var roleIds = new List<NodeId>();
            // Each id is found by a linear scan over the configured roles, so the cost is ids
            // times roles.
            foreach (uint id in identifiers)
            {
                // When no role has this Id, FirstOrDefault yields the default pair, whose Value is
                // null; that null is the not-found signal checked below. If two roles share an Id,
                // the first one in dictionary enumeration order wins.
                KeyValuePair<NodeId, RoleModel> nodeId = EffectiveRoleConfigurations.
                    FirstOrDefault(role => role.Value.Id == id);
                if (nodeId.Value != null)
                {
                    roleIds.Add(nodeId.Key);
                    continue;
                }
                // Like GetRoleIds, the first unmapped id aborts the whole call.
                throw new ArgumentOutOfRangeException(nameof(identifiers), $"{id} not an identifier for a configured Role");
            }
            return roleIds;
        }

        #endregion

        #region UserManagement
        private readonly object m_lock = new object();

        /// <summary>
        /// Resource key under which the localized password restriction texts are stored and later
        /// referenced.
        /// </summary>
        private const string USERMANAGEMENT_PASSWORDRESTRICTIONS = "USERMANAGEMENT_PASSWORDRESTRICTIONS";

        /// <summary>
        /// The UserManager for user management and authentication
        /// <seealso cref="NormeTra.UaServer.FileBasedUserManager"/>
        /// </summary>
        public IUserManager UserManager => m_userManager;

        /// <summary>
        /// Returns a UserManagementModel
        /// </summary>
        public UserManagementModel UserManagementModel => m_userManagementModel;

        /// <summary>
        /// Does nothing when the settings carry no UserManagement section, leaving UserManager and
        /// UserManagementModel unset.
        /// </summary>
        private void SetUserManagementIfConfigured()
        {
            // check if user management should be set
            if (Settings.UserIdentitySettings == null || Settings.UserIdentitySettings.UserManagement == null)
            {
                return;
            }

            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.SetUserManagementIfConfigured");
            }

            try
            {
                // The user manager must exist first, because CreateUserManagementModel passes
                // m_userManager into the model.
                m_userManager = CreateUserManager();
                m_userManagementModel = CreateUserManagementModel();
                // Both factories are virtual and an override may return null. In that case nothing
                // is linked to the UserManagement node, but the fields keep whatever was returned.
                if (m_userManager != null && m_userManagementModel != null)
                {
                    m_userManagementModel.ModelHandle = m_rootNodeManager.LinkModelToNode(
                        ObjectIds.UserManagement,
                        m_userManagementModel,
                        null,
                        null);
                }
            }
            catch (Exception e)
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeError)
                {
                    TraceBase<TraceServerModuleInfo>.Error(e, "Error setting UserManagement");
                }
                // The error is traced and then rethrown, so a bad user management configuration
                // stops server setup instead of being ignored.
                throw;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.SetUserManagementIfConfigured");
                }
            }
        }

        /// <summary>
        /// Creates a <see cref="FileBasedUserManager"/>
        /// </summary>
        public virtual IUserManager CreateUserManager()
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.CreateUserManager");
            }

            try
            {
                // A user management section without a file path is a configuration error, not a
                // reason to run without users.
                if (String.IsNullOrEmpty(Settings.UserIdentitySettings.UserManagement.FilePath))
                {
                    throw new StatusException(StatusCodes.BadConfigurationError);
                }

                IEnumerable<UserProfile> profiles;
                // The configured path is replaced in the settings by its absolute form, so later
                // readers of Settings see the resolved path. ReturnValidButMissing lets a path to
                // a file that does not exist yet pass.
                Settings.UserIdentitySettings.UserManagement.FilePath =
                    FilePathUtils.GetAbsoluteFilePath(Settings.UserIdentitySettings.UserManagement.FilePath,
                        new FilePathSettings() { ReturnValidButMissing = true });
                profiles = UserManagementHandler.Load(new FileInfo(Settings.UserIdentitySettings.UserManagement.FilePath));

                FileBasedUserManager manager;
                // A null result from Load starts an empty user manager instead of failing.
                if (profiles == null)
                {
                    // create an empty UserManger
                    manager = new FileBasedUserManager(this);
                }
                else
                {
                    // A MaxUsers of 0 means no limit. Otherwise the load fails when the file holds
                    // more users than allowed, for example 6 profiles with MaxUsers 5.
                    if (Settings.UserIdentitySettings.UserManagement.MaxUsers != 0 && profiles.Count() > Settings.UserIdentitySettings.UserManagement.MaxUsers)
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError, "Number of configured users is higher than allowed by server configuration.");
                    }
                    manager = new FileBasedUserManager(this, profiles.ToList());
                }

                return manager;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.CreateUserManager");
                }
            }
        }

        /// <summary>
        /// Creates the instance of the <see cref="UserManagementModel"/> 
        /// </summary>
        /// <exception cref="StatusException">
        /// StatusCode <see cref="StatusCodes.BadConfigurationError"/> for invalid PasswordOptions
        /// </exception>
        public virtual UserManagementModel CreateUserManagementModel()
        {
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.CreateUserManagementModel");
            }

            try
            {
                // 511 is 0x1FF, all nine lowest bits set. Any value with a higher bit set, for
                // example 512, is rejected before it is cast to PasswordOptionsMask.
                if (Settings.UserIdentitySettings.UserManagement.PasswordOptions > 511u)
                {
                    throw new StatusException(StatusCodes.BadConfigurationError);
                }

                // Uses the manager just stored in m_userManager, so this must run after
                // CreateUserManager has been assigned.
                var userManagementModel = new UserManagementModel(m_userManager);

                // initialize the UserManagementModel
                userManagementModel.UpdateUsers();

                // if available initialize PasswordRestrictions
                if (Settings.UserIdentitySettings.UserManagement.PasswordRestrictions != null)
                {
                    // Adds one text per locale under the shared key. The LocalizedText set below
                    // refers to that key, so clients can get the text in their locale.
                    foreach (var passwordRestriction in Settings.UserIdentitySettings.UserManagement.PasswordRestrictions)
                    {
                        ResourceManager.Add(
                            USERMANAGEMENT_PASSWORDRESTRICTIONS,
                            passwordRestriction.Locale,
                            passwordRestriction.Text);
                    }
                }

                // initialize PasswordRestrictions with context id
                userManagementModel.PasswordRestrictions =
                    new LocalizedText(USERMANAGEMENT_PASSWORDRESTRICTIONS, "", "A textual description of the PasswordOptions");

                // define allowed password length
                userManagementModel.PasswordLength = new NormeTra.UaBase.Range() {
                    High = Settings.UserIdentitySettings.UserManagement.MaxPasswordLength,
                    Low = Settings.UserIdentitySettings.UserManagement.MinPasswordLength
                };

                // define allowed password complexity rules
                userManagementModel.PasswordOptions =
                    (PasswordOptionsMask)Settings.UserIdentitySettings.UserManagement.PasswordOptions;
                return userManagementModel;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.CreateUserManagementModel");
                }
            }
        }

        #endregion UserManagement

        #region Request Data Types

        /// <summary>
        /// Holds the state of one ActivateSession call while its asynchronous steps complete.
        /// </summary>
        private class ActivateSessionAsyncRequestData : AsyncRequestData
        {
            public ActivateSessionRequest Request { get; set; }
            public StatusCodeCollection Results { get; set; }
            public byte[] ServerNonce { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        /// <summary>
        /// Not derived from AsyncRequestData, so it has no operation counter and carries its own
        /// Context.
        /// </summary>
        private class CloseSessionAsyncRequestData
        {
            public RequestContext Context { get; set; }
            public Session Session { get; set; }
            public bool DeleteSubscriptions { get; set; }
        }

        private class BrowseAsyncRequestData : AsyncRequestData
        {
            public BrowseRequest Request { get; set; }
            public BrowseResultCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
            /// <summary>
            /// Tracks how many continuation points this Browse call holds, kept next to the results
            /// it belongs to.
            /// </summary>
            public int ContinuationPointCount { get; set; }
        }

        private class BrowseNextAsyncRequestData : AsyncRequestData
        {
            public BrowseNextRequest Request { get; set; }
            /// <summary>
            /// The continuation points resolved from the request, held so each one can be processed
            /// and released.
            /// </summary>
            public List<ContinuationPoint> ContinuationPoints { get; set; }
            public BrowseResultCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
            public int ContinuationPointCount { get; set; }
        }

        private class TranslateAsyncRequestData : AsyncRequestData
        {
            public TranslateBrowsePathsToNodeIdsRequest Request { get; set; }
            public BrowsePathResultCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        /// <summary>
        /// Base for per-request state. OperationCount holds how many operations are still
        /// outstanding.
        /// </summary>
        private abstract class AsyncRequestData
        {
            public RequestContext Context { get; set; }
            public IEndpointIncomingRequest Incoming { get; set; }
            public int OperationCount { get; set; }

            /// <summary>
            /// Returns true once the count drops to zero or below, so the caller that gets true
            /// finishes the request. If OperationCount was never set, the first call already
            /// returns true. The decrement is not atomic, so callers must serialize completions on
            /// one instance.
            /// </summary>
            public bool OperationComplete()
            {
                OperationCount--;
                return OperationCount <= 0;
            }
        }

        private class ReadAsyncRequestData : AsyncRequestData
        {
            public ReadRequest Request { get; set; }
            public DataValueCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        private class WriteAsyncRequestData : AsyncRequestData
        {
            public WriteRequest Request { get; set; }
            public StatusCodeCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        private class CallAsyncRequestData : AsyncRequestData
        {
            public CallRequest Request { get; set; }
            public CallMethodResultCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        private class HistoryReadAsyncRequestData : AsyncRequestData
        {
            public HistoryReadRequest Request { get; set; }
            public HistoryReadResultCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        private class HistoryUpdateAsyncRequestData : AsyncRequestData
        {
            public HistoryUpdateRequest Request { get; set; }
            public HistoryUpdateResultCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        private class CreateMonitoredItemsAsyncRequestData : AsyncRequestData
        {
            public CreateMonitoredItemsRequest Request { get; set; }
            /// <summary>
            /// The subscription the monitored items are created in, resolved once for the whole
            /// request.
            /// </summary>
            public Subscription Subscription { get; set; }
            public MonitoredItemCreateResultCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        /// <summary>
        /// Argument object for the creation of an event monitored item.
        /// </summary>
        public class CreateEventMonitoredItemEventArgs : EventArgs
        {
            /// <summary>
            /// Gets the NodeId of the monitored node.
            /// </summary>
            public NodeId NodeId => Request.ItemToMonitor.NodeId;

            /// <summary>
            /// Gets or sets the monitored item id.
            /// </summary>
            public uint MonitoredItemId { get; set; }

            /// <summary>
            /// Gets or sets the create request.
            /// </summary>
            public MonitoredItemCreateRequest Request { get; set; }

            /// <summary>
            /// Gets or sets the result.
            /// </summary>
            public EventMonitoringResult Result { get; set; }
        }

        private class ModifyMonitoredItemsAsyncRequestData : AsyncRequestData
        {
            public ModifyMonitoredItemsRequest Request { get; set; }
            public Subscription Subscription { get; set; }
            public MonitoredItemModifyResultCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        /// <summary>
        /// Argument object for the modification of an event monitored item.
        /// </summary>
        public class ModifyEventMonitoredItemEventArgs : EventArgs
        {
            /// <summary>
            /// Gets the NodeId of the monitored node.
            /// </summary>
            public NodeId NodeId => ItemHandle.NodeId;

            /// <summary>
            /// Gets the monitored item id.
            /// </summary>
            public uint MonitoredItemId => ItemHandle.MonitoredItemId;

            /// <summary>
            /// Gets or sets the item handle.
            /// </summary>
            public MonitoredItemOperationHandle ItemHandle { get; set; }

            /// <summary>
            /// Gets or sets the modify request.
            /// </summary>
            public MonitoredItemModifyRequest Request { get; set; }

            /// <summary>
            /// Gets or sets the result.
            /// </summary>
            public EventMonitoringResult Result { get; set; }
        }

        private class SetMonitoringModeAsyncRequestData : AsyncRequestData
        {
            public SetMonitoringModeRequest Request { get; set; }
            public Subscription Subscription { get; set; }
            public StatusCodeCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        /// <summary>
        /// Argument object for setting the monitoring mode of an event monitored item.
        /// </summary>
        public class SetEventMonitoringModeEventArgs : EventArgs
        {
            /// <summary>
            /// Gets the NodeId of the monitored node.
            /// </summary>
            public NodeId NodeId => ItemHandle.NodeId;

            /// <summary>
            /// Gets the monitored item id.
            /// </summary>
            public uint MonitoredItemId => ItemHandle.MonitoredItemId;

            /// <summary>
            /// Gets or sets the item handle.
            /// </summary>
            public MonitoredItemOperationHandle ItemHandle { get; set; }

            /// <summary>
            /// Gets or sets the status code.
            /// </summary>
            public StatusCode StatusCode { get; set; }
        }

        private class DeleteMonitoredItemsAsyncRequestData : AsyncRequestData
        {
            public DeleteMonitoredItemsRequest Request { get; set; }
            public Subscription Subscription { get; set; }
            public StatusCodeCollection Results { get; set; }
            public DiagnosticInfoCollection DiagnosticInfos { get; set; }
        }

        /// <summary>
        /// Argument object for the deletion of an event monitored item.
        /// </summary>
        public class DeleteEventMonitoredItemEventArgs : EventArgs
        {
            /// <summary>
            /// Gets the NodeId of the monitored node.
            /// </summary>
            public NodeId NodeId => ItemHandle.NodeId;

            /// <summary>
            /// Gets the monitored item id.
            /// </summary>
            public uint MonitoredItemId => ItemHandle.MonitoredItemId;

            /// <summary>
            /// Gets or sets the item handle.
            /// </summary>
            public MonitoredItemOperationHandle ItemHandle { get; set; }

            /// <summary>
            /// Gets or sets the status code.
            /// </summary>
            public StatusCode StatusCode { get; set; }
        }

        /// <summary>
        /// Carries only the shared base data. Query needs no extra fields here.
        /// </summary>
        private class QueryAsyncRequestData : AsyncRequestData
        {
        }

        /// <summary>
        /// Describes a requested server state change: the target state, whether to restart, and
        /// when the server is expected back.
        /// </summary>
        private class RequestServerStateChangeData
        {
            public bool Restart;
            public ServerState State;
            public DateTime EstimatedReturnTime;
        }

        #endregion
    }

    /// <summary>
    /// Argument object for the UntrustedUserCertificate event.
    /// </summary>
    public class UntrustedUserCertificateEventArgs : EventArgs
    {
        /// <summary>
        /// All certificate details and the Accept flag are read from and written to this wrapped
        /// object.
        /// </summary>
        readonly CertificateValidationEventArgs m_args;

        /// <summary>
        /// Initializes a new instance of the given values.
        /// </summary>
        public UntrustedUserCertificateEventArgs(ServerManager server, CertificateValidationEventArgs args)
        {
            Server = server;
            // Persist is held only in this object and starts false, so a certificate is not saved
            // unless a handler asks for it.
            Persist = false;
            m_args = args;
        }

        /// <summary>
        /// Gets the ServerManager
        /// </summary>
        /// <value>ServerManager object</value>
        public ServerManager Server { get; private set; }

        /// <summary>
        /// Gets the certificate validator.
        /// </summary>
        public ICertificateValidator CertificateValidator => m_args.CertificateValidator;

        /// <summary>
        /// Gets the <see cref="StatusCode"/> that applies to the exception.
        /// </summary>
        public StatusCode ValidationError => m_args.Error;

        /// <summary>
        /// Gets the certificate.
        /// </summary>
        public ICertificate Certificate => m_args.Certificate;

        /// <summary>
        /// Gets the list of issuer certificates in raw byte format.
        /// These certificates can be used to create a full trust chain
        /// for the application instance certificate.
        /// </summary>
        public IList<ICertificate> Issuers => m_args.Issuers;

        /// <summary>
        /// Gets the trusted store.
        /// </summary>
        public ICertificateStore TrustedStore => m_args.TrustedStore;

        /// <summary>
        /// Gets the issuer store.
        /// </summary>
        public ICertificateStore IssuerStore => m_args.IssuerStore;

        /// <summary>
        /// Gets or sets a value indicating whether a server can accept a certificate.
        /// The server application must set the value to true to indicate that the server should accept the certificate.
        /// If you maintain your own certificate store, you can may also specify a value of true to save the associated
        /// certificate in the store when the certificate is untrustworthy because it is malformed, or invalid.
        /// </summary>
        /// <value>True if the server should accept the certificate; otherwise, false.</value>
        public bool Accept
        {
            get { return m_args.Accept; }
            // Writes through to the wrapped validation arguments, so a handler's decision reaches
            // whoever raised the validation.
            set { m_args.Accept = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the certificate should be saved in the
        /// UA-AppExImpl certificate store.
        /// </summary>
        /// <value>True if the certificate should be saved; false if it should be discarded.</value>
        public bool Persist { get; set; }
    }
}
