/*
 * Configures the OPC UA server's address space at startup and turns client sign-ins into
 * identities that carry numeric scope ids. On server start it writes history and capability
 * values, publishes the supported profile URIs, and removes the Resources object, the
 * aggregate-function objects and the server-state-change nodes. When the root node manager starts,
 * it resolves the configuration service, builds the scope list, starts a NodeManager and attaches
 * the session sign-in and closing handlers. Several public members only forward to that
 * NodeManager or configuration service, so they depend on that startup step having run. Sign-in
 * checks each identity token type through the configuration service and grants scope id 1 plus one
 * id for each scope name the user holds.
 */
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.OpcUa.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using NormeTra.UaServer;
using Microsoft.Extensions.DependencyInjection;
using AttributeId = NormeTra.UaBase.Attributes;

namespace Evritor.Reviewer.OpcUa
{
    /// <summary>
    /// Server-side manager exposed through IOpcUaServerManager; it keeps the scope-name-to-id table
    /// and the NodeManager that owns the in-memory nodes.
    /// </summary>
    internal class OpcUaServerManager : ServerManager, IOpcUaServerManager
    {
        /// <summary>
        /// Held from construction; nothing is resolved from it until the root node manager starts.
        /// </summary>
        private IServiceProvider _serviceProvider;
        /// <summary>
        /// Null until OnRootNodeManagerStarted runs, which is why the tree update methods check it
        /// before use.
        /// </summary>
        private IOpcUaServerConfigService _opcServerConfigService;
        /// <summary>
        /// Null until OnRootNodeManagerStarted; RaiseEvent and RaiseSystemEvent check it, the
        /// node-editing methods do not.
        /// </summary>
        private NodeManager _manager;
        /// <summary>
        /// Rebuilt as a new list by UpdateScopes; read by GetScopeId and by the sign-in handler to
        /// turn scope names into ids.
        /// </summary>
        private List<Scope> _scopes;

        public OpcUaServerManager(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        protected override void OnServerStarting(ApplicationInstanceBase application)
        {
            // The base startup runs first, and the writes and deletions below then act on the
            // server's standard nodes.
            base.OnServerStarting(application);
            // Advertises history data access as supported and server timestamps as not supported.
            InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.HistoryServerCapabilities_AccessHistoryDataCapability, (uint)AttributeId.Value, (Variant)true);
            InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.HistoryServerCapabilities_ServerTimestampSupported, (uint)AttributeId.Value, (Variant)false);
            // The advertised maximum comes from the session limits, so it matches what a single
            // history read may return.
            InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.HistoryServerCapabilities_MaxReturnDataValues, (uint)AttributeId.Value, (Variant)SessionManager.SessionLimits.MaxHistoryDataValuesPerRead);
            InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.Server_ServerCapabilities_MinSupportedSampleRate, (uint)AttributeId.Value, (Variant)100.0);

            // These profile URIs are converted to a string array and written to
            // ServerProfileArray.
            List<string> serverProfiles = new List<string>() {
                "http://opcfoundation.org/UA-Profile/Server/EmbeddedUA2017",
                "http://opcfoundation.org/UA-Profile/Server/Methods",
                "http://opcfoundation.org/UA-Profile/Server/HistoricalRawData",
                "http://opcfoundation.org/UA-Profile/Server/EventSubscription"
            };
            InternalClient.WriteAttribute(DefaultRequestContext, VariableIds.Server_ServerCapabilities_ServerProfileArray, (uint)AttributeId.Value, (Variant)serverProfiles.ToArray());

            // Each call removes one node from the address space through the root node manager,
            // passing true as the last argument; this covers Resources and every aggregate
            // function object listed.
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.Resources, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_AnnotationCount, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Average, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Count, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Delta, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_DeltaBounds, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_DurationBad, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_DurationGood, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_DurationInStateNonZero, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_DurationInStateZero, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_End, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_EndBound, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Interpolative, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Maximum, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Maximum2, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_MaximumActualTime, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_MaximumActualTime2, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Minimum, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Minimum2, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_MinimumActualTime, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_MinimumActualTime2, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_NumberOfTransitions, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_PercentBad, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_PercentGood, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Range, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Range2, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_StandardDeviationPopulation, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_StandardDeviationSample, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Start, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_StartBound, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_TimeAverage, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_TimeAverage2, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Total, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_Total2, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_VariancePopulation, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_VarianceSample, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_WorstQuality, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, ObjectIds.AggregateFunction_WorstQuality2, true);

            // Also removes the RequestServerStateChange method and the EstimatedReturnTime
            // variable.
            RootNodeManager.DeleteNode(DefaultRequestContext, MethodIds.Server_RequestServerStateChange, true);
            RootNodeManager.DeleteNode(DefaultRequestContext, VariableIds.Server_EstimatedReturnTime, true);
        }

        protected override void OnRootNodeManagerStarted(RootNodeManager nodeManager)
        {
            // The config service is kept in a field, so the scope it is resolved from stays open:
            // the user manager it uses for the session checks is disposed with the scope.
            _opcServerConfigService = _serviceProvider.CreateScope().ServiceProvider.GetService<IOpcUaServerConfigService>();

            //Locate the scope configuration for this opc server instance
            UpdateScopes();            

            // Created only after UpdateScopes, so the scope table is already filled when the
            // NodeManager starts.
            _manager = new NodeManager(this, _serviceProvider);
            _manager.Startup();

            //Subscribe to session events
            SessionManager.ImpersonateUser += SessionManager_ImpersonateUser;
            SessionManager.SessionClosing += SessionManager_Close;            

            // The configuration service is told last, after the NodeManager is running and the
            // session handlers are attached.
            _opcServerConfigService.OnRootNodeManagerStarted();
        }

        /// <summary>
        /// Before the root node manager has started, _manager is null and the event is dropped
        /// without error.
        /// </summary>
        public void RaiseEvent(OpcUaEvent opcUaEvent, string description, object data, EventSeverity severity)
        {
            if (_manager != null)
            {
                _manager.RaiseEvent(opcUaEvent, description, data, severity);
            }
        }

        //Raise system event
        public void RaiseSystemEvent(NodeId sourceId, NodeId notifierId, string message = null)
        {
            if (_manager != null)
            {
                _manager.RaiseSystemEvent(sourceId, notifierId, message);
            }
        }

        /// <summary>
        /// Ids are assigned by position, starting at 11: for scope names A and B, A gets 11 and B
        /// gets 12. Because the list is rebuilt on each call, a change in the order returned by
        /// GetAllScopes changes the ids. The configuration service must already be resolved.
        /// </summary>
        public void UpdateScopes()
        {
            List<string> scopes = _opcServerConfigService.GetAllScopes();
            uint i = 10;
            _scopes = new List<Scope>();
            foreach (var scope in scopes)
            {
                i = i + 1;
                _scopes.Add(new Scope(i, scope));
            }
        }

        /// <summary>
        /// Exact, case-sensitive name match; with duplicate names the first entry wins, and an
        /// unknown name throws.
        /// </summary>
        public uint GetScopeId(string scopeName)
        {
            Scope scope = _scopes.FirstOrDefault(x => x.Name == scopeName);
            if (scope != null)
            {
                return scope.Id;
            }
            else
            {
                throw new Exception("Unable to retreive scope");
            }
        }

        /// <summary>
        /// Returns null when the session manager is not available.
        /// </summary>
        public List<Session> GetSessions()
        {
            if (SessionManager != null)
            {
                return SessionManager.GetSessions(DefaultRequestContext);
            }
            return null;
        }

        /// <summary>
        /// Closes the matching session object if one is found, then asks the session manager to
        /// close that id as well, whether or not a match was found.
        /// </summary>
        public void CloseSession(NodeId sessionId)
        {
            var session = GetSessions().FirstOrDefault(x => x.Id == sessionId);
            if (session != null)
            {
                session.Close();
            }

            SessionManager.CloseSession(sessionId);
        }

        /// <summary>
        /// Does nothing before the configuration service has been resolved.
        /// </summary>
        public void UpdateOpcTree(string type)
        {
            if (_opcServerConfigService != null)
            {
                _opcServerConfigService.UpdateOpcTree(type);
            }
        }

        public void UpdateLiveTree(string tree)
        {
            if (_opcServerConfigService != null)
            {
                _opcServerConfigService.UpdateLiveTree(tree);
            }
        }

        /// <summary>
        /// Forwards to the NodeManager, so this requires OnRootNodeManagerStarted to have run.
        /// </summary>
        public void UpdateUsersScopes()
        {
            _manager.UpdateUsersScopes();
        }

        public void UpdateNodeTree(NodeId nodeId, ModelChangeStructureVerbMask verb, bool withEvent)
        {
            _manager.UpdateNodeTree(nodeId, verb, withEvent);
        }

        /// <summary>
        /// Deletes the node under the NodeManager's in-memory node lock with the server's default
        /// request context; parentId does not take part in the deletion.
        /// </summary>
        public void DeleteObjectNode(NodeId nodeId, NodeId parentId)
        {
            lock (_manager.InMemoryNodeLock)
            {
                _manager.DeleteNode(_manager.Server.DefaultRequestContext, nodeId, true);
            }
        }

        /// <summary>
        /// The node is looked up outside the lock, and only the display name assignment is made
        /// under it.
        /// </summary>
        public void UpdateNodeBrowserName(NodeId nodeId, string name)
        {            
            Node node = _manager.FindInMemoryNode(nodeId);
            if (node != null)
            {
                lock (_manager.InMemoryNodeLock)
                {
                    node.DisplayName = name;
                }

                // Announces the rename as a model change with the DataTypeChanged verb and
                // withEvent set to true.
                _manager.UpdateNodeTree(node.NodeId, ModelChangeStructureVerbMask.DataTypeChanged, true);

                // The scope table is rebuilt from the configuration service after the rename.
                UpdateScopes();
            }
        }

        /// <summary>
        /// Reports the closing user name to the configuration service; sessions without a user name
        /// are skipped, and any exception is swallowed so that closing continues.
        /// </summary>
        private void SessionManager_Close(Session session, SessionEventReason reason)
        {
            try
            {
                if (!string.IsNullOrEmpty(session.Identity.UserName))
                {
                    var identifier = session.Identity.UserName;
                    _opcServerConfigService.SessionClose(identifier);
                }
            }
            catch { }            
        }

        /// <summary>
        /// Sets the validation result for anonymous, user-name and X509 tokens; for any other token
        /// type args is left unchanged.
        /// </summary>
        private void SessionManager_ImpersonateUser(Session session, ImpersonateEventArgs args)
        {
            if (args.NewIdentity is AnonymousIdentityToken)
            {
                // A client that connects without a certificate has a null ClientCertificate and
                // cannot be identified, so its anonymous sign-in is rejected.
                if (session.ClientCertificate == null)
                {
                    args.IdentityValidationError = StatusCodes.BadIdentityTokenInvalid;
                    return;
                }
                // A certificate whose thumbprint equals the configured one receives a fixed
                // service identity with only scope id 1, without calling Login.
                var thumbprint = session.ClientCertificate.Thumbprint;
                if (_opcServerConfigService.GetConfig().Thumbprint == thumbprint)
                {
                    args.Identity = new UserIdentity((UserIdentityToken)args.NewIdentity);
                    args.Identity.UserName = "Reviewer Client Service";
                    args.Identity.ScopeIds.Add(1);
                    args.IdentityValidationError = StatusCodes.Good;
                }
                else
                {
                    string displayname = null;
                    // Any other certificate logs in with its thumbprint as the name and an empty
                    // password, with the last argument set to true, as in the X509 branch.
                    bool authenticated = _opcServerConfigService.Login(thumbprint, string.Empty, session.Id.ToString(), out displayname, true);
                    if (authenticated)
                    {
                        // Scopes are looked up by the display name that Login returns.
                        List<string> scopes = _opcServerConfigService.GetUserScopes(displayname, session.Id.ToString());
                        if (scopes != null)
                        {
                            if (scopes.Count > 0)
                            {
                                args.Identity = new UserIdentity((UserIdentityToken)args.NewIdentity);
                                args.Identity.UserName = displayname;
                                args.Identity.ScopeIds.Add(1);
                                foreach (var role in scopes)
                                {
                                    // Each scope name is mapped through _scopes: with scopes [A]
                                    // and A stored as 11, ScopeIds becomes {1, 11}.
                                    args.Identity.ScopeIds.Add(_scopes.FirstOrDefault(x => x.Name == role).Id);
                                }
                            }
                        }
                        // The status is Good whenever Login succeeds, even when the scope list is
                        // null or empty and no Identity was assigned above.
                        args.IdentityValidationError = StatusCodes.Good;
                    }
                    else
                    {
                        args.IdentityValidationError = StatusCodes.BadIdentityTokenInvalid;
                    }
                }

            }
            else if (args.NewIdentity is UserNameIdentityToken)
            {
                var user = (UserNameIdentityToken)args.NewIdentity;
                // An empty user name is reported as an invalid token, while an empty password, an
                // unknown user or a failed login is reported as access denied.
                if (string.IsNullOrEmpty(user.UserName))
                {
                    args.IdentityValidationError = StatusCodes.BadIdentityTokenInvalid;
                    return;
                }

                if (string.IsNullOrEmpty(user.DecryptedPassword))
                {
                    args.IdentityValidationError = StatusCodes.BadUserAccessDenied;
                    return;
                }

                if (_opcServerConfigService.UserExists(user.UserName))
                {
                    string displayname = null;
                    // Password login passes false as the last argument, unlike the two
                    // certificate-based logins.
                    bool authenticated = _opcServerConfigService.Login(user.UserName, user.DecryptedPassword, session.Id.ToString(), out displayname, false);
                    if (authenticated)
                    {
                        // Here the scopes are looked up by the token's user name, and the
                        // identity's UserName is not replaced with the display name.
                        List<string> scopes = _opcServerConfigService.GetUserScopes(user.UserName, session.Id.ToString());
                        if (scopes != null)
                        {
                            if (scopes.Count > 0)
                            {
                                args.Identity = new UserIdentity((UserIdentityToken)args.NewIdentity);
                                args.Identity.ScopeIds.Add(1);
                                foreach (var role in scopes)
                                {
                                    args.Identity.ScopeIds.Add(_scopes.FirstOrDefault(x => x.Name == role).Id);
                                }
                            }
                        }
                        args.IdentityValidationError = StatusCodes.Good;
                    }
                    else
                    {
                        args.IdentityValidationError = StatusCodes.BadUserAccessDenied;
                    }
                }
                else
                {
                    args.IdentityValidationError = StatusCodes.BadUserAccessDenied;
                }
            }
            else if (args.NewIdentity is X509IdentityToken)
            {
                X509IdentityToken token = (X509IdentityToken)args.NewIdentity;

                // An exception from certificate validation or from any call in this block ends in
                // BadIdentityTokenRejected.
                try
                {
                    // validate user certificate.
                    UserCertificateValidator.Validate(((X509IdentityToken)args.NewIdentity).Certificate, null, null);

                    string displayname = null;
                    // The user certificate's thumbprint is the login name, with an empty password
                    // and true as the last argument.
                    bool authenticated = _opcServerConfigService.Login(token.Certificate.Thumbprint, string.Empty, session.Id.ToString(), out displayname, true);
                    if (authenticated)
                    {
                        List<string> scopes = _opcServerConfigService.GetUserScopes(displayname, session.Id.ToString());
                        if (scopes != null)
                        {
                            if (scopes.Count > 0)
                            {
                                args.Identity = new UserIdentity((UserIdentityToken)args.NewIdentity);
                                args.Identity.UserName = displayname;
                                args.Identity.ScopeIds.Add(1);
                                foreach (var role in scopes)
                                {
                                    args.Identity.ScopeIds.Add(_scopes.FirstOrDefault(x => x.Name == role).Id);
                                }
                            }
                        }
                        // As in the other branches, a successful login gives Good even if no
                        // scopes were found.
                        args.IdentityValidationError = StatusCodes.Good;
                    }
                    else
                    {
                        args.IdentityValidationError = StatusCodes.BadUserAccessDenied;
                    }
                }
                catch (Exception)
                {
                    args.IdentityValidationError = StatusCodes.BadIdentityTokenRejected;
                }
            }
        }        
    }
}
