/*
 * Represents one client session on the server. The constructor adds a diagnostics node to the
 * address space and binds the session to the creating secure channel. ValidateBeforeActivate
 * checks the client signature and identity token, and Activate then stores the identity, locales
 * and a fresh nonce. Each later service request passes through ValidateRequest or
 * ValidateRequestContext, which check the channel and activation and update per-service counters,
 * while RequestStarted and RequestComplete track outstanding requests. Browse, history and query
 * continuation points and registered node aliases are kept per session and released by Close and
 * Dispose.
 */
using System;
using System.Security.Principal;                 
using System.Collections.Generic;                
using NormeTra.UaBase;
using NormeTra.UaSchema;
using LocalizedText = NormeTra.UaBase.LocalizedText;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Instances are shared by concurrent request threads. Most mutable state is read or written
	/// under m_lock, while diagnostics and the last contact time use the diagnostics object as a
	/// lock. Within this class, m_lock is always taken before the diagnostics lock when both are
	/// held.
	/// </summary>
	public class Session : IDisposable, IMapperContext
	{
		/// <summary>
		/// Throws ArgumentNullException for a null context and BadSecureChannelIdInvalid when the
		/// request has no channel context, because the session is bound to that channel's id and
		/// endpoint for all later validation.
		/// </summary>
		public Session(RequestContext context, ICertificate serverCertificate, NodeId authenticationToken, byte[] serverNonce, string sessionName, 
			ApplicationDescription clientDescription, string endpointUrl, ICertificate clientCertificate, double sessionTimeout, uint maxResponseMessageSize,
			double maxRequestAge, uint maxBrowseContinuationPoints, uint maxHistoryContinuationPoints, uint maxQueryContinuationPoints)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.Constructor()");
			}
			try
			{
				if (context == null)
				{
					throw new ArgumentNullException("context");
				}
				if (context.ChannelContext == null)
				{
					throw new StatusException(StatusCodes.BadSecureChannelIdInvalid);
				}
				m_server = context.Server;
				m_context = context;
				m_authenticationToken = authenticationToken;
				m_serverNonce = serverNonce;
				m_sessionName = sessionName;
				m_serverCertificate = serverCertificate;
				m_clientCertificate = clientCertificate;
				// Only this channel may use the session until a reactivation replaces the id; see
				// IsSecureChannelValid and Activate.
				m_secureChannelId = context.ChannelContext.SecureChannelId;
				m_maxResponseMessageSize = maxResponseMessageSize;
				m_maxRequestAge = maxRequestAge;
				m_maxBrowseContinuationPoints = maxBrowseContinuationPoints;
				m_maxHistoryContinuationPoints = maxHistoryContinuationPoints;
				m_maxQueryContinuationPoints = maxQueryContinuationPoints;
				m_endpoint = context.ChannelContext.EndpointDescription;
				m_requests = new LinkedList<RequestContext>();
				// Starting the contact clock here gives the client the timeout interval to
				// activate; CheckIfExpired measures from this value.
				m_lastContactTime = Utils.GetTickCount();
				// A default identity is used until Activate installs the client's identity, so its
				// display name seeds the security diagnostics below.
				m_identity = new UserIdentity();
				m_diagnostics = new SessionDiagnosticsObjectModel(m_server);
				// SessionId stays null until AddNode below returns the node id that becomes the
				// session id.
				m_diagnostics.SessionDiagnostics.SessionId = null;
				m_diagnostics.SessionDiagnostics.SessionName = sessionName;
				m_diagnostics.SessionDiagnostics.ClientDescription = clientDescription;
				m_diagnostics.SessionDiagnostics.ServerUri = null;
				m_diagnostics.SessionDiagnostics.EndpointUrl = endpointUrl;
				m_diagnostics.SessionDiagnostics.LocaleIds = null;
				m_diagnostics.SessionDiagnostics.ActualSessionTimeout = sessionTimeout;
				m_diagnostics.SessionDiagnostics.ClientConnectionTime = DateTime.UtcNow;
				m_diagnostics.SessionDiagnostics.ClientLastContactTime = DateTime.UtcNow;
				m_diagnostics.SessionDiagnostics.CurrentSubscriptionsCount = 0;
				m_diagnostics.SessionDiagnostics.CurrentMonitoredItemsCount = 0;
				m_diagnostics.SessionDiagnostics.CurrentPublishRequestsInQueue = 0;
				// Each counter is a fresh object because UpdateDiagnosticCounters increments
				// TotalCount and ErrorCount on these instances in place.
				m_diagnostics.SessionDiagnostics.TotalRequestCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.UnauthorizedRequestCount = 0;
				m_diagnostics.SessionDiagnostics.ReadCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.HistoryReadCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.WriteCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.HistoryUpdateCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.CallCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.CreateMonitoredItemsCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.ModifyMonitoredItemsCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.SetMonitoringModeCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.SetTriggeringCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.DeleteMonitoredItemsCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.CreateSubscriptionCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.ModifySubscriptionCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.SetPublishingModeCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.PublishCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.RepublishCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.TransferSubscriptionsCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.DeleteSubscriptionsCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.AddNodesCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.AddReferencesCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.DeleteNodesCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.DeleteReferencesCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.BrowseCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.BrowseNextCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.TranslateBrowsePathsToNodeIdsCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.QueryFirstCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.QueryNextCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.RegisterNodesCount = new ServiceCounterDataType();
				m_diagnostics.SessionDiagnostics.UnregisterNodesCount = new ServiceCounterDataType();
				m_diagnostics.SessionSecurityDiagnostics.SessionId = m_sessionId;
				m_diagnostics.SessionSecurityDiagnostics.ClientUserIdOfSession = m_identity.DisplayName;
				m_diagnostics.SessionSecurityDiagnostics.AuthenticationMechanism = m_identity.TokenType.ToString();
				m_diagnostics.SessionSecurityDiagnostics.Encoding = context.ChannelContext.MessageEncoding.ToString();
				// The user id history starts with one entry, and UpdateUserIdentity appends one
				// per call, so after two activations with tokens it holds three names.
				m_diagnostics.SessionSecurityDiagnostics.ClientUserIdHistory = new string[1];
				m_diagnostics.SessionSecurityDiagnostics.ClientUserIdHistory[0] = m_identity.DisplayName;
				EndpointDescription endpoint = context.ChannelContext.EndpointDescription;
				if (endpoint != null)
				{
					// Only the scheme part of the endpoint URL is recorded as the transport
					// protocol.
					m_diagnostics.SessionSecurityDiagnostics.TransportProtocol = new Uri(endpoint.EndpointUrl).Scheme;
					m_diagnostics.SessionSecurityDiagnostics.SecurityMode = m_endpoint.SecurityMode;
					m_diagnostics.SessionSecurityDiagnostics.SecurityPolicyUri = m_endpoint.SecurityPolicyUri;
				}
				// The raw client certificate bytes are kept here because the audit events read
				// them back from the diagnostics instead of from m_clientCertificate.
				if (clientCertificate != null)
				{
					m_diagnostics.SessionSecurityDiagnostics.ClientCertificate = clientCertificate.GetRawData();
				}
				NodeId sessionId = null;
				// The diagnostics object is created as a HasComponent child of the sessions
				// summary, with the session name as browse name in namespace 1.
				AddNodeSettings settings = new AddNodeSettings
				{
					BrowseName = new QualifiedName(sessionName, 1),
					ParentNodeId = ObjectIds.Server_ServerDiagnostics_SessionsDiagnosticsSummary,
					ReferenceTypeId = ReferenceTypeIds.HasComponent,
					TypeDefinitionId = ObjectTypeIds.SessionDiagnosticsObjectType,
					Attributes = new ObjectAttributes() 
				};
				// The node manager assigns the node id, so the session id is not known until this
				// call returns.
				m_server.RootNodeManager.AddNode(context, settings, out sessionId);
				m_diagnostics.SessionDiagnostics.SessionId = sessionId;
				m_diagnostics.SessionSecurityDiagnostics.SessionId = sessionId;
				m_sessionId = sessionId;
				// Links m_diagnostics to the new node and stores the returned handle, which Close
				// passes to UnlinkModelFromNode.
				m_diagnostics.ModelHandle = m_server.RootNodeManager.LinkModelToNode(sessionId, m_diagnostics, null, null, 1000.0, false);
				// Resolves the SubscriptionDiagnosticsArray component of the new node by browse
				// path and exposes it through SubscriptionDiagnosticsArrayNodeId.
				RelativePath relativePath = new RelativePath();
				relativePath.Elements.Add(new RelativePathElement()
				{
					ReferenceTypeId = ReferenceTypeIds.HasComponent,
					IsInverse = false,
					TargetName = "SubscriptionDiagnosticsArray"
				});
				BrowsePathResult subscriptionDiagnosticsArray = new BrowsePathResult();
				StatusCode resultCode = Server.InternalClient.Translate(context, sessionId, relativePath, 0, subscriptionDiagnosticsArray);
				// If the translation fails or returns no target, the node id stays null. When
				// there is more than one target, only the first is used.
				if (resultCode.IsGood())
				{
					if (subscriptionDiagnosticsArray.StatusCode.IsGood() && subscriptionDiagnosticsArray.Targets.Count > 0)
					{
						m_subscriptionDiagnosticsArrayNodeId = (NodeId)subscriptionDiagnosticsArray.Targets[0].TargetId;
					}
				}
				// Auditing comes last, after m_sessionId has been set, because the event carries
				// the session id.
				if (Server.IsAuditEnabled)
				{
					ReportAuditCreateSessionEvent(context);
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.Constructor()");
				}
			}
		}

		/// <summary>
		/// Builds the creation audit event from the session id, the first server URI of the
		/// context, the current user, the client's audit entry id, the client certificate bytes and
		/// the channel id. context.ServerUris must hold at least one entry, or the indexing throws.
		/// </summary>
		private void ReportAuditCreateSessionEvent(RequestContext context)
		{
			GenericEvent e = new GenericEvent(Server.FilterManager);
			LocalizedText message = new LocalizedText("AuditCreateSessionEvent", "en-US", "Session {0} created.", new object[] { m_sessionName });
			e.Initialize(null, ObjectTypeIds.AuditCreateSessionEventType, m_sessionId, m_sessionName, EventSeverity.MediumLow, message);
			e.Set("SessionId", m_sessionId);
			e.Set("ServerId", context.ServerUris[0]);
			e.Set("ClientUserId", m_identity.DisplayName);
			e.Set("ClientAuditEntryId", context.AuditEntryId);
			e.Set("ClientCertificate", m_diagnostics.SessionSecurityDiagnostics.ClientCertificate); 
			e.Set("SecureChannelId", m_secureChannelId);
			ReportAuditSessionEvent(context, e);
		}

		/// <summary>
		/// Same payload as the create event but typed AuditActivateSessionEventType. Activate calls
		/// it after updating the identity, so ClientUserId is the newly activated user.
		/// </summary>
		private void ReportAuditActivateSessionEvent(RequestContext context)
		{
			GenericEvent e = new GenericEvent(Server.FilterManager);
			LocalizedText message = new LocalizedText("AuditActivateSessionEvent", "en-US", "Session {0} activated.", new object[] { m_sessionName });
			e.Initialize(null, ObjectTypeIds.AuditActivateSessionEventType, m_sessionId, m_sessionName, EventSeverity.MediumLow, message);
			e.Set("SessionId", m_sessionId);
			e.Set("ServerId", context.ServerUris[0]);
			e.Set("ClientUserId", m_identity.DisplayName);
			e.Set("ClientAuditEntryId", context.AuditEntryId);
			e.Set("ClientCertificate", m_diagnostics.SessionSecurityDiagnostics.ClientCertificate);
			e.Set("SecureChannelId", m_secureChannelId);
			ReportAuditSessionEvent(context, e);
		}

		/// <summary>
		/// The close event uses the generic AuditSessionEventType and carries only the session id.
		/// </summary>
		private void ReportAuditCloseSessionEvent(RequestContext context)
		{
			GenericEvent e = new GenericEvent(Server.FilterManager);
			LocalizedText message = new LocalizedText("AuditCloseSessionEvent", "en-US", "Session {0} closed.", new object[] { m_sessionName });
			e.Initialize(null, ObjectTypeIds.AuditSessionEventType, m_sessionId, m_sessionName, EventSeverity.MediumLow, message);
			e.Set("SessionId", m_sessionId);
			ReportAuditSessionEvent(context, e);
		}

		/// <summary>
		/// Each session audit event gets the same restrictions before it is reported: role
		/// permissions evaluated from the admin role configuration and the effective role
		/// configurations, plus EncryptionRequired access.
		/// </summary>
		private void ReportAuditSessionEvent(RequestContext context, GenericEvent e)
		{
			IRolePermissions rolePermissions = RolePermissions.Evaluate(Server.GetAdminRoleConfiguration(), Server.EffectiveRoleConfigurations);
			e.RolePermissions = rolePermissions;
			e.AccessRestriction = AccessRestrictionType.EncryptionRequired;
			m_server.ReportEvent(e);
		}

		/// <summary>
		/// Releases the continuation points held by the session through Dispose(bool).
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Each continuation point list is detached under m_lock and set to null, then its entries
		/// are disposed outside the lock, so slow disposals do not hold up request threads.
		/// Afterwards the Restore methods return null for every id, while a Save call starts a new
		/// list.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				List<ContinuationPoint> continuationPoints1 = null;
				lock (m_lock)
				{
					continuationPoints1 = m_browseContinuationPoints;
					m_browseContinuationPoints = null;
				}
				if (continuationPoints1 != null)
				{
					for (int ii = 0; ii < continuationPoints1.Count; ii++)
					{
						IDisposable disposeContinuationPoint = continuationPoints1[ii];
						// Null entries are skipped.
						if (disposeContinuationPoint != null) disposeContinuationPoint.Dispose();
					}
				}

				List<HistoryContinuationPoint> continuationPoints2 = null;
				lock (m_lock)
				{
					continuationPoints2 = m_historyContinuationPoints;
					m_historyContinuationPoints = null;
				}
				if (continuationPoints2 != null)
				{
					for (int ii = 0; ii < continuationPoints2.Count; ii++)
					{
						IDisposable disposeContinuationPoint = continuationPoints2[ii];
						if (disposeContinuationPoint != null) disposeContinuationPoint.Dispose();
					}
				}

				List<QueryContinuationPoint> continuationPoints3 = null;
				lock (m_lock)
				{
					continuationPoints3 = m_queryContinuationPoints;
					m_queryContinuationPoints = null;
				}
				if (continuationPoints3 != null)
				{
					for (int ii = 0; ii < continuationPoints3.Count; ii++)
					{
						IDisposable disposeContinuationPoint = continuationPoints3[ii];
						if (disposeContinuationPoint != null) disposeContinuationPoint.Dispose();
					}
				}
			}
		}

		public ServerManager Server
		{
			get { return m_server; }
		}

		internal RequestContext Context
		{
			get { return m_context; }
		}

		public NodeId Id
		{
			get { return m_sessionId; }
		}

		public uint SessionScopeId
		{
			get { return m_sessionScopeId; }
			internal set { m_sessionScopeId = value; }
		}

		public UserIdentity Identity
		{
			get { return m_identity; }
		}

		/// <summary>
		/// Null until an activation supplies an identity token; UpdateUserIdentity sets it together
		/// with Identity.
		/// </summary>
		public UserIdentity EffectiveIdentity
		{
			get { return m_effectiveIdentity; }
		}

		public UserIdentityToken IdentityToken
		{
			get { return m_identityToken; }
		}

		/// <summary>
		/// Returns the diagnostics object itself, which this class also locks when it touches
		/// diagnostics and m_lastContactTime. Callers that read SessionDiagnostics should lock it
		/// to see consistent values.
		/// </summary>
		public object DiagnosticsLock
		{
			get { return m_diagnostics; }
		}

		public SessionDiagnosticsObjectModel SessionDiagnostics
		{
			get { return m_diagnostics; }
		}

		public NodeId SubscriptionDiagnosticsArrayNodeId
		{
			get { return m_subscriptionDiagnosticsArrayNodeId; }
		}

		public string SessionName
		{
			get { return m_sessionName; }
		}

		public ICertificate ClientCertificate
		{
			get { return m_clientCertificate; }
		}

		/// <summary>
		/// Holds the array last stored by UpdateLocaleIds; null before then.
		/// </summary>
		public string[] PreferredLocales
		{
			get { return m_localeIds; }
		}

		/// <summary>
		/// An unactivated session expires minSessionTimeout after its last contact, and any session
		/// expires ActualSessionTimeout after it, both measured with Utils.GetTickCount. Example:
		/// with last contact 10000, minSessionTimeout 2000 and now 12500, an unactivated session is
		/// expired even when its actual timeout is 60000.
		/// </summary>
		public bool CheckIfExpired(uint minSessionTimeout)
		{
			lock (m_diagnostics)
			{
				long now = Utils.GetTickCount();
				if (!m_activated && m_lastContactTime + minSessionTimeout < now)
				{
					return true;
				}
				// This check applies whether or not the session is activated.
				if (m_lastContactTime + m_diagnostics.SessionDiagnostics.ActualSessionTimeout < now)
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Set by Close and read without taking m_lock.
		/// </summary>
		internal bool IsClosed
		{
			get { return m_closed; }
		}

		/// <summary>
		/// Becomes true on the first Activate and is never reset to false in this class.
		/// </summary>
		public bool Activated
		{
			get { return m_activated; }
		}

		/// <summary>
		/// Checks a request before dispatch. The channel check comes first, so a request from
		/// another channel reports BadSecureChannelIdInvalid even on an unactivated session.
		/// ActivateSession skips it because a reactivation may arrive on a new channel.
		/// </summary>
		public virtual void ValidateRequest(RequestHeader requestHeader, ServiceType requestType, SecureChannelContext channelContext)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.ValidateRequest()");
			}
			try
			{
				if (requestHeader == null)
				{
					throw new ArgumentNullException("requestHeader");
				}
				lock (m_lock)
				{
					if (requestType != ServiceType.ActivateSession)
					{
						if (channelContext == null || !IsSecureChannelValid(channelContext.SecureChannelId))
						{
							UpdateDiagnosticCounters(requestType, true, true);
							throw new StatusException(StatusCodes.BadSecureChannelIdInvalid);
						}
					}
					// Before activation, only ActivateSession and CloseSession get through; any
					// other request is counted as an unauthorized error.
					if (!m_activated)
					{
						if (requestType != ServiceType.ActivateSession && requestType != ServiceType.CloseSession)
						{
							UpdateDiagnosticCounters(requestType, true, true);
							throw new StatusException(StatusCodes.BadSessionNotActivated);
						}
					}
					// m_requests holds the requests between RequestStarted and RequestComplete. At
					// the configured maximum, for example 100 pending with a limit of 100, the new
					// request is rejected as BadServerTooBusy and counted as an error but not as
					// unauthorized.
					if (m_requests.Count >= (long)m_server.SessionManager.SessionLimits.MaxOutstandingServiceRequests)
					{
						UpdateDiagnosticCounters(requestType, true, false);
						throw new StatusException(StatusCodes.BadServerTooBusy);
					}
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.ValidateRequest()");
				}
			}
		}

		/// <summary>
		/// Repeats the channel and activation checks against the request context and, on success,
		/// records the request in the counters. Unlike ValidateRequest, it does not check the
		/// outstanding request limit, and for ActivateSession both checks are skipped.
		/// </summary>
		public virtual void ValidateRequestContext(RequestContext request)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.ValidateRequestContext()");
			}
			try
			{
				lock (m_lock)
				{
					SecureChannelContext channelContext = request.ChannelContext;

					if (request.RequestType != ServiceType.ActivateSession)
					{
						if (channelContext == null || !IsSecureChannelValid(channelContext.SecureChannelId))
						{
							UpdateDiagnosticCounters(request.RequestType, true, true);
							throw new StatusException(StatusCodes.BadSecureChannelIdInvalid);
						}

						if (!m_activated)
						{
							if (request.RequestType != ServiceType.CloseSession)
							{
								UpdateDiagnosticCounters(request.RequestType, true, true);
								throw new StatusException(StatusCodes.BadSessionNotActivated);
							}
						}
					}

					// Only a successful validation refreshes the contact time, so rejected
					// requests do not postpone expiry.
					UpdateDiagnosticCounters(request.RequestType, false, false);
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.ValidateRequestContext()");
				}
			}
		}

		/// <summary>
		/// Adds the request to the outstanding list that ValidateRequest counts. Each call must be
		/// matched by RequestComplete with the same object, or the slot stays taken.
		/// </summary>
		public void RequestStarted(RequestContext context)
		{
			lock (m_lock)
			{
				m_requests.AddLast(context);
			}
		}

		/// <summary>
		/// Removes the first node holding this exact instance. Matching is by reference, and an
		/// unknown context is ignored.
		/// </summary>
		public void RequestComplete(RequestContext context)
		{
			lock (m_lock)
			{
				LinkedListNode<RequestContext> node = m_requests.First;

				while (node != null)
				{
					if (Object.ReferenceEquals(context, node.Value))
					{
						m_requests.Remove(node);
						break;
					}

					node = node.Next;
				}
			}
		}

		/// <summary>
		/// Marks every outstanding request whose ClientHandle equals requestHandle as
		/// BadRequestCancelledByClient, so all duplicates with that handle are cancelled. Only
		/// those with a non-null Incoming are returned; the rest keep the new status and stay
		/// listed until RequestComplete.
		/// </summary>
		public List<RequestContext> CancelRequests(uint requestHandle)
		{
			List<RequestContext> cancelledRequests = new List<RequestContext>();

			lock (m_lock)
			{
				LinkedListNode<RequestContext> node  = m_requests.First;

				while (node != null)
				{
					if (node.Value.ClientHandle == requestHandle)
					{
						node.Value.OperationStatus = StatusCodes.BadRequestCancelledByClient;

						if (node.Value.Incoming != null)
						{
							cancelledRequests.Add(node.Value);
						}
					}
					node = node.Next;
				}
			}

			return cancelledRequests;
		}

		/// <summary>
		/// Restarts the idle interval that CheckIfExpired measures, from now.
		/// </summary>
		internal void SystemClockChanged()
		{
			lock (m_diagnostics)
			{
				m_diagnostics.SessionDiagnostics.ClientLastContactTime = DateTime.UtcNow;
				m_lastContactTime = Utils.GetTickCount();
			}
		}

		/// <summary>
		/// Compares ids with string equality. The stored id is the creating channel's until a
		/// reactivation replaces it.
		/// </summary>
		public virtual bool IsSecureChannelValid(string secureChannelId)
		{
			lock (m_lock)
			{
				return m_secureChannelId == secureChannelId;
			}
		}

		/// <summary>
		/// Returns true only when the new list differs from the stored one, and Activate treats
		/// that as a change. A null collection throws ArgumentNullException, so Activate needs a
		/// non-null list.
		/// </summary>
		public bool UpdateLocaleIds(StringCollection localeIds)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.UpdateLocaleIds()");
			}
			try
			{
				if (localeIds == null)
				{
					throw new ArgumentNullException("localeIds");
				}
				lock (m_lock)
				{
					string[] localeIdList = localeIds.ToArray();
					if (!TypeUtils.IsEqual(localeIdList, m_localeIds))
					{
						m_localeIds = localeIdList;
						// The diagnostics lock is taken inside m_lock, matching the order used
						// elsewhere in this class.
						lock (m_diagnostics)
						{
							m_diagnostics.SessionDiagnostics.LocaleIds = new StringCollection(localeIds).ToArray();
						}
						return true;
					}
					return false;
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.UpdateLocaleIds()");
				}
			}
		}

		/// <summary>
		/// Restricts the session's SessionSecurityDiagnostics child to the admin role configuration
		/// plus Browse for the anonymous role, and requires encryption to access it.
		/// </summary>
		internal void SetDisgnosticNodesPermissions() 
		{
			RolePermissionTypeCollection rolePermissions = Server.GetAdminRoleConfiguration();
			rolePermissions.Add(new RolePermissionType()
			{
				RoleId = ObjectIds.WellKnownRole_Anonymous,
				Permissions = PermissionTypeDataType.Browse
			});
			m_server.RootNodeManager.CoreNodeManager.SetNodePermissions(m_sessionId, new QualifiedName("SessionSecurityDiagnostics"), rolePermissions, true);
			m_server.RootNodeManager.CoreNodeManager.SetNodeAccessRestriction(m_sessionId, new QualifiedName("SessionSecurityDiagnostics"), AccessRestrictionType.EncryptionRequired, true);
		}

		/// <summary>
		/// Runs the ActivateSession checks without changing session state, and returns the
		/// validated token and its matched policy through the out parameters. It must come before
		/// Activate, because Activate replaces m_serverNonce, which the client signature here is
		/// checked against.
		/// </summary>
		public void ValidateBeforeActivate(RequestContext context, SignatureData clientSignature, List<SignedSoftwareCertificate> clientSoftwareCertificates, ExtensionObject userIdentityToken, SignatureData userTokenSignature, StringCollection localeIds, byte[] serverNonce, out UserIdentityToken identityToken, out UserTokenPolicy userTokenPolicy)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.ValidateBeforeActivate()");
			}
			try
			{
				lock (m_lock)
				{
					SecureChannelContext channelContext = context.ChannelContext;
					if (channelContext == null)
					{
						throw new StatusException(StatusCodes.BadSecureChannelIdInvalid);
					}

					// The channel must use the same security policy and mode as the endpoint the
					// session was created on.
					if (channelContext.SecurityPolicyUri != m_endpoint.SecurityPolicyUri || channelContext.SecurityMode != m_endpoint.SecurityMode)
					{
						throw new StatusException(StatusCodes.BadSecurityPolicyRejected);
					}

					// An application signature is required only for a secured policy with both
					// certificates known. The client must sign the server certificate bytes
					// followed by the server nonce it was given.
					if (m_endpoint.SecurityPolicyUri != SecurityPolicies.None && m_clientCertificate != null && m_serverCertificate != null)
					{
						if (clientSignature == null || clientSignature.Signature == null)
						{
							TraceBase<TraceServerModuleInfo>.Error("Signature Verification Failed: ClientSignature is null {0}, {1}");
							throw new StatusException(StatusCodes.BadApplicationSignatureInvalid);
						}

						byte[] certificateData = m_serverCertificate.GetRawData();
						byte[] dataToSign = SecurityUtils.Concat(certificateData, m_serverNonce);
						bool verified = false;

						using (ICryptoProvider cryptoProvider = context.SecurityProvider.CreateCryptoProvider(new CryptoProviderSettings() { SecurityProfileUri = m_endpoint.SecurityPolicyUri }))
						{
							verified = cryptoProvider.AsymmetricVerify(m_clientCertificate, new ArraySegment<byte>(dataToSign), new ArraySegment<byte>(clientSignature.Signature));
							if (!verified)
							{
								bool failed = false;
								// If the loaded certificate's raw data and the endpoint's
								// ServerCertificate bytes differ in length, the signature is tried
								// once more over the endpoint bytes plus the nonce. Equal lengths
								// mean there is no second attempt.
								if (certificateData.Length != m_endpoint.ServerCertificate.Length)
								{
									dataToSign = SecurityUtils.Concat(m_endpoint.ServerCertificate, m_serverNonce);
									verified = cryptoProvider.AsymmetricVerify(m_clientCertificate, new ArraySegment<byte>(dataToSign), new ArraySegment<byte>(clientSignature.Signature));
									if (!verified) failed = true;
								}
								else
								{
									failed = true;
								}

								if (failed)
								{
									TraceBase<TraceServerModuleInfo>.Error("Signature Verification Failed: {0}, {1}", SecurityProfiles.GetDisplayName(m_endpoint.SecurityPolicyUri), (ByteString)m_serverNonce);
									throw new StatusException(StatusCodes.BadApplicationSignatureInvalid);
								}
							}
						}
					}

					// The first activation must come on the creating channel.
					if (!m_activated)
					{
						if (m_secureChannelId != context.ChannelContext.SecureChannelId)
						{
							throw new StatusException(StatusCodes.BadSecureChannelIdInvalid);
						}
					}
					else
					{
						// On reactivation the channel may differ. If both the new channel and the
						// session have client certificates, their raw bytes must match, and no
						// software certificates may be sent.
						if (context.ChannelContext.ClientCertificate != null &&
							ClientCertificate != null &&
							!TypeUtils.IsEqual(context.ChannelContext.ClientCertificate.GetRawData(), ClientCertificate.GetRawData()))
						{
							throw new StatusException(StatusCodes.BadCertificateUseNotAllowed);
						}

						if (clientSoftwareCertificates != null && clientSoftwareCertificates.Count > 0)
						{
							throw new StatusException(StatusCodes.BadInvalidArgument);
						}
					}
					// Identity validation runs last, after the channel and signature checks pass.
					identityToken = ValidateUserIdentityToken(context, userIdentityToken, userTokenSignature, out userTokenPolicy);
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.ValidateBeforeActivate()");
				}
			}
		}

		/// <summary>
		/// Commits an activation that ValidateBeforeActivate has approved, and returns true when
		/// the effective identity or the locale list changed. The first call only sets the
		/// activated flag; later calls move the session to the calling channel's id. The new
		/// serverNonce replaces the old one, so the next activation must be signed over it.
		/// </summary>
		public bool Activate(RequestContext context, List<SignedSoftwareCertificate> clientSoftwareCertificates, UserIdentityToken identityToken, UserIdentity identity, UserIdentity effectiveIdentity, StringCollection localeIds, byte[] serverNonce)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.Activate()");
			}
			try
			{
				lock (m_lock)
				{
					m_context = context;
					bool identityChanged = false;
					// A null token leaves the current identity in place, which is how a
					// reactivation without a token keeps its user.
					if (identityToken != null && UpdateUserIdentity(identityToken, identity, effectiveIdentity))
					{
						identityChanged = true;
					}
					if (UpdateLocaleIds(localeIds))
					{
						identityChanged = true;
					}
					if (!m_activated)
					{
						m_activated = true;
					}
					else
					{
						m_secureChannelId = context.ChannelContext.SecureChannelId;
					}

					m_serverNonce = serverNonce;
					if (Server.IsAuditEnabled)
					{
						ReportAuditActivateSessionEvent(context);
					}
					// Activation counts as contact and restarts the expiry interval.
					lock (m_diagnostics)
					{
						m_diagnostics.SessionDiagnostics.ClientLastContactTime = DateTime.UtcNow;
						m_lastContactTime = Utils.GetTickCount();
					}

					return identityChanged;
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.Activate()");
				}
			}
		}

		/// <summary>
		/// Unlinks the model and deletes the session's diagnostics node. Then, under m_lock, it
		/// marks the session closed and disposes and clears the browse and history continuation
		/// points; query continuation points are left for Dispose. The close audit event uses
		/// m_context, the context of the last activation or of creation.
		/// </summary>
		public void Close()
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.Close()");
			}
			try
			{
				RootNodeManager rootNodeManager = m_server.RootNodeManager;
				// With no root node manager, the node steps are skipped but the session is still
				// marked closed.
				if (rootNodeManager != null)
				{
					rootNodeManager.UnlinkModelFromNode(m_sessionId, m_diagnostics.ModelHandle);
					rootNodeManager.DeleteNode(m_server.DefaultRequestContext, m_sessionId, true);
				}
				lock (m_lock)
				{
					m_closed = true;

					if (m_browseContinuationPoints != null)
					{
						foreach (ContinuationPoint continuationPoint in m_browseContinuationPoints)
						{
							continuationPoint.Dispose();
						}
						// The list stays allocated but empty, so a later Dispose finds nothing
						// left to release here.
						m_browseContinuationPoints.Clear();
					}
					if (m_historyContinuationPoints != null)
					{
						foreach (HistoryContinuationPoint continuationPoint in m_historyContinuationPoints)
						{
							continuationPoint.Dispose();
						}
						m_historyContinuationPoints.Clear();
					}
					if (Server.IsAuditEnabled)
					{
						ReportAuditCloseSessionEvent(Context);
					}
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.Close()");
				}
			}
		}

		/// <summary>
		/// Stores a browse continuation point for BrowseNext. Before appending, the oldest entries
		/// are removed from the front and disposed while the count is above the limit. Example:
		/// with a limit of 2 and 3 stored, one is evicted and the new point brings the count back
		/// to 3.
		/// </summary>
		public void SaveContinuationPoint(ContinuationPoint continuationPoint)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.SaveContinuationPoint()");
			}
			try
			{
				if (continuationPoint == null)
				{
					throw new ArgumentNullException("continuationPoint");
				}

				lock (m_lock)
				{
					if (m_browseContinuationPoints == null)
					{
						m_browseContinuationPoints = new List<ContinuationPoint>();
					}
					while (m_browseContinuationPoints.Count > m_maxBrowseContinuationPoints)
					{
						ContinuationPoint temp = m_browseContinuationPoints[0];
						m_browseContinuationPoints.RemoveAt(0);
						temp.Dispose();
					}
					m_browseContinuationPoints.Add(continuationPoint);
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.SaveContinuationPoint()");
				}
			}
		}

		/// <summary>
		/// Looks the point up by the 16 bytes of its Guid id; null, any other length, an unknown id
		/// or no list yields null. A found point is removed, so each id can be restored once; the
		/// caller then owns it and must save it again to keep it.
		/// </summary>
		public ContinuationPoint RestoreContinuationPoint(byte[] continuationPoint)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.RestoreContinuationPoint()");
			}
			try
			{
				lock (m_lock)
				{
					if (m_browseContinuationPoints == null)
					{
						return null;
					}
					if (continuationPoint == null || continuationPoint.Length != 16)
					{
						return null;
					}
					// The bytes are read in the layout of the Guid(byte[]) constructor, so clients
					// must send them back exactly as issued.
					Guid guid = new Guid(continuationPoint);
					for (int ii = 0; ii < m_browseContinuationPoints.Count; ii++)
					{
						if (m_browseContinuationPoints[ii].Id == guid)
						{
							ContinuationPoint cp = m_browseContinuationPoints[ii];
							m_browseContinuationPoints.RemoveAt(ii);
							return cp;
						}
					}
					return null;
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.RestoreContinuationPoint()");
				}
			}
		}
		/// <summary>
		/// Query version of SaveContinuationPoint, with the same eviction rule against
		/// m_maxQueryContinuationPoints. Its trace calls are not gated by IncludeProgramFlow.
		/// </summary>
		public void SaveQueryContinuationPoint(QueryContinuationPoint continuationPoint)
		{
			TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.SaveQueryContinuationPoint()");
			try
			{
				if (continuationPoint == null)
				{
					throw new ArgumentNullException("continuationPoint");
				}

				lock (m_lock)
				{
					if (m_queryContinuationPoints == null)
					{
						m_queryContinuationPoints = new List<QueryContinuationPoint>();
					}
					while (m_queryContinuationPoints.Count > m_maxQueryContinuationPoints)
					{
						QueryContinuationPoint temp = m_queryContinuationPoints[0];
						m_queryContinuationPoints.RemoveAt(0);
						temp.Dispose();
					}
					m_queryContinuationPoints.Add(continuationPoint);
				}
			}
			finally
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.SaveQueryContinuationPoint()");
			}
		}

		/// <summary>
		/// Same single-use lookup and removal as RestoreContinuationPoint, over the query list.
		/// </summary>
		public QueryContinuationPoint RestoreQueryContinuationPoint(byte[] continuationPoint)
		{
			TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.RestoreQueryContinuationPoint()");
			try
			{
				lock (m_lock)
				{
					if (m_queryContinuationPoints == null)
					{
						return null;
					}
					if (continuationPoint == null || continuationPoint.Length != 16)
					{
						return null;
					}
					Guid guid = new Guid(continuationPoint);
					for (int ii = 0; ii < m_queryContinuationPoints.Count; ii++)
					{
						if (m_queryContinuationPoints[ii].Id == guid)
						{
							QueryContinuationPoint cp = m_queryContinuationPoints[ii];
							m_queryContinuationPoints.RemoveAt(ii);
							return cp;
						}
					}
					return null;
				}
			}
			finally
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.RestoreQueryContinuationPoint()");
			}
		}
		/// <summary>
		/// History version of SaveContinuationPoint, with the same eviction rule against
		/// m_maxHistoryContinuationPoints.
		/// </summary>
		public void SaveHistoryContinuationPoint(HistoryContinuationPoint continuationPoint)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.SaveHistoryContinuationPoint()");
			}
			try
			{
				if (continuationPoint == null)
				{
					throw new ArgumentNullException("continuationPoint");
				}

				lock (m_lock)
				{
					if (m_historyContinuationPoints == null)
					{
						m_historyContinuationPoints = new List<HistoryContinuationPoint>();
					}
					while (m_historyContinuationPoints.Count > m_maxHistoryContinuationPoints)
					{
						HistoryContinuationPoint temp = m_historyContinuationPoints[0];
						m_historyContinuationPoints.RemoveAt(0);
						temp.Dispose();
					}
					m_historyContinuationPoints.Add(continuationPoint);
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.SaveHistoryContinuationPoint()");
				}
			}
		}

		/// <summary>
		/// Same single-use lookup and removal as RestoreContinuationPoint, over the history list.
		/// </summary>
		public HistoryContinuationPoint RestoreHistoryContinuationPoint(byte[] continuationPoint)
		{
			if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
			{
				TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> Session.RestoreHistoryContinuationPoint()");
			}
			try
			{
				lock (m_lock)
				{
					if (m_historyContinuationPoints == null)
					{
						return null;
					}
					if (continuationPoint == null || continuationPoint.Length != 16)
					{
						return null;
					}
					Guid guid = new Guid(continuationPoint);
					for (int ii = 0; ii < m_historyContinuationPoints.Count; ii++)
					{
						HistoryContinuationPoint hcp = m_historyContinuationPoints[ii];
						if (hcp.Id == guid)
						{
							m_historyContinuationPoints.RemoveAt(ii);
							return hcp;
						}
					}
					return null;
				}
			}
			finally
			{
				if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
				{
					TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= Session.RestoreHistoryContinuationPoint()");
				}
			}
		}

		/// <summary>
		/// Issues a session-local alias: a numeric NodeId in namespace 1 from an incrementing
		/// counter, mapped to the real node. Server must be a ServerBase, or the cast below throws.
		/// </summary>
		public RegisteredNode RegisterNode(NodeId nodeId)
		{
			lock (m_lock)
			{
				if (m_registeredNodes == null)
				{
					m_registeredNodes = new Dictionary<NodeId, RegisteredNode>();
				}

				// check if the limit has been reached.
				SessionSettings configuration = ((ServerBase)Server).Application.ApplicationSettings.SessionSettings;

				// The limit is MaxRegisteredNodes, or 10000 when the settings or the value are
				// null. Past it, the id is returned mapped to itself and nothing is stored, so
				// FindRegisteredNode will not find it. With a limit of 3, a fourth alias is still
				// issued and the fifth call gets the plain id.
				if (m_registeredNodes.Count > (configuration?.MaxRegisteredNodes ?? 10000))
				{
					return new RegisteredNode
					{
						RegisteredNodeId = nodeId,
						ActualNodeId = nodeId
					};
				}

				// Ids start at 1 because the counter is incremented before use, and they are not
				// reused after UnregisterNode.
				m_lastRegisteredNodeId++;

				RegisteredNode node = new RegisteredNode();
				node.RegisteredNodeId = new NodeId(m_lastRegisteredNodeId, 1);
				node.ActualNodeId = nodeId;

				m_registeredNodes[node.RegisteredNodeId] = node;
				return node;
			}
		}

		/// <summary>
		/// Looks up by alias, not by the actual node id, and returns null when nothing matches.
		/// </summary>
		public RegisteredNode FindRegisteredNode(NodeId nodeId)
		{
			lock (m_lock)
			{
				if (m_registeredNodes != null)
				{
					RegisteredNode node = null;

					if (m_registeredNodes.TryGetValue(nodeId, out node))
					{
						return node;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Removing an unknown alias has no effect.
		/// </summary>
		public void UnregisterNode(NodeId nodeId)
		{
			lock (m_lock)
			{
				if (m_registeredNodes != null)
				{
					m_registeredNodes.Remove(nodeId);
				}
			}
		}

		/// <summary>
		/// Chooses the endpoint token policy that applies to the client's identity token.
		/// </summary>
		private UserTokenPolicy FindUserTokenPolicy(ExtensionObject identityToken)
		{
			// find the user token policy.
			UserTokenPolicy policy = null;
			// A missing token or body on first activation means anonymous. The endpoint's first
			// Anonymous policy is used, access is denied if the endpoint lists policies but none
			// is Anonymous, and null is returned when it lists none.
			if (identityToken == null || identityToken.Body == null)
			{					
				// session can be reactivated with a NULL token.
				if (m_activated)
				{
					// Null here leads Activate to keep the current identity.
					return null;
				}

				// check if a default policy is required.
				if (m_endpoint.UserIdentityTokens != null && m_endpoint.UserIdentityTokens.Count > 0)
				{
					bool found = false;
					for (int i = 0; i < m_endpoint.UserIdentityTokens.Count; i++)
					{
						if (m_endpoint.UserIdentityTokens[i].TokenType == UserTokenType.Anonymous)
						{
							found = true;
							policy = m_endpoint.UserIdentityTokens[i];
							break;
						}
					}

					if (!found)
					{
						throw new StatusException(StatusCodes.BadUserAccessDenied, "Anonymous user token policy not supported.");
					}
				}

				return policy;
			}

			// A body of any other type is rejected before the policy lookup.
			if (!(identityToken.Body is UserIdentityToken))
			{
				throw new StatusException(StatusCodes.BadUserAccessDenied, "Invalid user identity token provided.");
			}

			UserIdentityToken token = (UserIdentityToken)identityToken.Body;

			// An exact PolicyId match takes precedence.
			policy = m_endpoint.FindUserTokenPolicy(token.PolicyId);

			if (policy == null)
			{
				// try guessing the token type based on its type id.
				if (token.PolicyId != "abc123")
				{
					// Scans the endpoint policies in order and takes the first whose type fits the
					// token's TypeId: Anonymous with AnonymousIdentityToken, UserName with
					// UserNameIdentityToken, Certificate with X509IdentityToken. A policy of a
					// non-matching type is skipped.
					for (int ii = 0; ii < m_endpoint.UserIdentityTokens.Count; ii++)
					{
						if (m_endpoint.UserIdentityTokens[ii].TokenType == UserTokenType.Anonymous)
						{
							if (token.TypeId != DataTypeIds.AnonymousIdentityToken)
							{
								continue;
							}

							policy = m_endpoint.UserIdentityTokens[ii];
							break;
						}

						if (m_endpoint.UserIdentityTokens[ii].TokenType == UserTokenType.UserName)
						{
							if (token.TypeId != DataTypeIds.UserNameIdentityToken)
							{
								continue;
							}

							policy = m_endpoint.UserIdentityTokens[ii];
							break;
						}

						if (m_endpoint.UserIdentityTokens[ii].TokenType == UserTokenType.Certificate
							&& token.TypeId == DataTypeIds.X509IdentityToken)
						{
							policy = m_endpoint.UserIdentityTokens[ii];
							break;
						}
					}
				}
				// Neither an exact nor a type-based match gives BadIdentityTokenInvalid.
				if (policy == null)
				{
					throw new StatusException(StatusCodes.BadIdentityTokenInvalid, "User token policy not supported.");
				}
			}

			m_endpoint.FindUserTokenPolicy(token.PolicyId);

			// Loads the server certificate from the endpoint when the session was created without
			// one, so the later verification and decryption have a certificate to use.
			if (m_serverCertificate == null && !ByteString.IsNull(m_endpoint.ServerCertificate))
			{
				m_serverCertificate = SecurityUtils.LoadCertificate(m_endpoint.ServerCertificate);
			}
			return policy;
		}

		/// <summary>
		/// Checks a non-anonymous token against its policy. The policy's SecurityPolicyUri governs
		/// the token, and when it is empty the endpoint's policy is used.
		/// </summary>
		private void ValidateUserIdentityToken(RequestContext context, UserIdentityToken token, SignatureData userTokenSignature, UserTokenPolicy policy)
		{
			string securityPolicyUri = policy.SecurityPolicyUri;
			if (String.IsNullOrEmpty(securityPolicyUri))
			{
				securityPolicyUri = m_endpoint.SecurityPolicyUri;
			}
			// X509 tokens must carry certificate bytes. The loaded certificate is stored on the
			// token and, when the server certificate is known, the user signature over server
			// certificate plus nonce must verify.
			if (token is X509IdentityToken)
			{
				// check for empty token.
				if (ByteString.IsNull(((X509IdentityToken)token).CertificateData))
				{
					throw new StatusException(StatusCodes.BadIdentityTokenInvalid);
				}
				((X509IdentityToken)token).Certificate = SecurityUtils.LoadCertificate(((X509IdentityToken)token).CertificateData);

				if (m_serverCertificate != null)
				{
					byte[] serverCertificateAndNonce = SecurityUtils.Concat(m_serverCertificate.GetRawData(), m_serverNonce);
					if (!token.Verify(context.SecurityProvider, serverCertificateAndNonce, userTokenSignature, securityPolicyUri))
					{
						throw new StatusException(StatusCodes.BadUserSignatureInvalid);
					}
				}
			}
			else
			{
				// Other token types are decrypted with the server certificate and the current
				// nonce. Any failure is logged with the thumbprint, nonce and policy and reported
				// as BadIdentityTokenInvalid.
				if (m_serverCertificate != null)
				{
					try
					{
						token.Decrypt(context.SecurityProvider, m_serverCertificate, m_serverNonce, securityPolicyUri);
					}
					catch (Exception e)
					{
						TraceBase<TraceServerModuleInfo>.Error(e, "Could not decrypt identity token. Certificate={0} Nonce={1} Policy={2}", m_serverCertificate.Thumbprint, (ByteString)m_serverNonce, securityPolicyUri);
						throw new StatusException(StatusCodes.BadIdentityTokenInvalid);
					}
				}
			}
		}

		/// <summary>
		/// A null policy returns null, which means keep the current identity on reactivation or use
		/// no identity when the endpoint lists no policies. An Anonymous policy yields a new
		/// AnonymousIdentityToken with that policy id, even when the client sent no token.
		/// Otherwise the client's own token is validated and returned.
		/// </summary>
		private UserIdentityToken ValidateUserIdentityToken(RequestContext context, ExtensionObject identityToken, SignatureData userTokenSignature, out UserTokenPolicy policy)
		{
			// extract the identity token.
			UserIdentityToken token = identityToken?.Body as UserIdentityToken;

			// find the user token policy.
			policy = FindUserTokenPolicy(identityToken);

			if (policy == null)
			{
				return null;
			}

			// handle anonymous tokens.
			if (policy.TokenType == UserTokenType.Anonymous)
			{
				return new AnonymousIdentityToken() { PolicyId = policy.PolicyId };
			}

			// validate the user identity token.
			ValidateUserIdentityToken(context, token, userTokenSignature, policy);
			return token;
		}

		/// <summary>
		/// Stores the token and identities and reports whether the effective identity changed. With
		/// no previous one, that means the new one is non-null; otherwise it is the negation of
		/// Equals. identity must be non-null, because its display name and token type go into the
		/// security diagnostics, and each call appends one name to ClientUserIdHistory.
		/// </summary>
		private bool UpdateUserIdentity(UserIdentityToken identityToken, UserIdentity identity, UserIdentity effectiveIdentity)
		{
			if (identityToken == null)
			{
				throw new ArgumentNullException("identityToken");
			}
			bool changed;
			lock (m_lock)
			{
				changed = !(m_effectiveIdentity == null && effectiveIdentity == null);
				if (m_effectiveIdentity != null)
				{
					changed = !m_effectiveIdentity.Equals(effectiveIdentity);
				}
				m_identityToken = identityToken;
				m_identity = identity;
				m_effectiveIdentity = effectiveIdentity;
			}

			lock (m_diagnostics)
			{
				m_diagnostics.SessionSecurityDiagnostics.ClientUserIdOfSession = identity.DisplayName;
				m_diagnostics.SessionSecurityDiagnostics.AuthenticationMechanism = identity.TokenType.ToString();
				List<string> userIdHistory = new List<string>(m_diagnostics.SessionSecurityDiagnostics.ClientUserIdHistory);
				userIdHistory.Add(identity.DisplayName);
				m_diagnostics.SessionSecurityDiagnostics.ClientUserIdHistory = userIdHistory.ToArray();
			}
			return changed;
		}

		/// <summary>
		/// Counts every validated request in TotalRequestCount, adds failures to its ErrorCount and
		/// to UnauthorizedRequestCount, and bumps the matching per-service counter. Only a success
		/// refreshes the contact time that CheckIfExpired uses.
		/// </summary>
		private void UpdateDiagnosticCounters(ServiceType requestType, bool error, bool authorizationError)
		{
			lock (m_diagnostics)
			{
				if (!error)
				{
					m_diagnostics.SessionDiagnostics.ClientLastContactTime = DateTime.UtcNow;
					m_lastContactTime = Utils.GetTickCount();
				}

				m_diagnostics.SessionDiagnostics.TotalRequestCount.TotalCount++;

				if (error)
				{
					m_diagnostics.SessionDiagnostics.TotalRequestCount.ErrorCount++;

					if (authorizationError)
					{
						m_diagnostics.SessionDiagnostics.UnauthorizedRequestCount++;
					}
				}

				ServiceCounterDataType counter = null;

				// Services without a case here, for example ActivateSession and CloseSession,
				// change only the totals.
				switch (requestType)
				{
					case ServiceType.Read: counter = m_diagnostics.SessionDiagnostics.ReadCount; break;
					case ServiceType.HistoryRead: counter = m_diagnostics.SessionDiagnostics.HistoryReadCount; break;
					case ServiceType.Write: counter = m_diagnostics.SessionDiagnostics.WriteCount; break;
					case ServiceType.HistoryUpdate: counter = m_diagnostics.SessionDiagnostics.HistoryUpdateCount; break;
					case ServiceType.Call: counter = m_diagnostics.SessionDiagnostics.CallCount; break;
					case ServiceType.CreateMonitoredItems: counter = m_diagnostics.SessionDiagnostics.CreateMonitoredItemsCount; break;
					case ServiceType.ModifyMonitoredItems: counter = m_diagnostics.SessionDiagnostics.ModifyMonitoredItemsCount; break;
					case ServiceType.SetMonitoringMode: counter = m_diagnostics.SessionDiagnostics.SetMonitoringModeCount; break;
					case ServiceType.SetTriggering: counter = m_diagnostics.SessionDiagnostics.SetTriggeringCount; break;
					case ServiceType.DeleteMonitoredItems: counter = m_diagnostics.SessionDiagnostics.DeleteMonitoredItemsCount; break;
					case ServiceType.CreateSubscription: counter = m_diagnostics.SessionDiagnostics.CreateSubscriptionCount; break;
					case ServiceType.ModifySubscription: counter = m_diagnostics.SessionDiagnostics.ModifySubscriptionCount; break;
					case ServiceType.SetPublishingMode: counter = m_diagnostics.SessionDiagnostics.SetPublishingModeCount; break;
					case ServiceType.Publish: counter = m_diagnostics.SessionDiagnostics.PublishCount; break;
					case ServiceType.Republish: counter = m_diagnostics.SessionDiagnostics.RepublishCount; break;
					case ServiceType.TransferSubscriptions: counter = m_diagnostics.SessionDiagnostics.TransferSubscriptionsCount; break;
					case ServiceType.DeleteSubscriptions: counter = m_diagnostics.SessionDiagnostics.DeleteSubscriptionsCount; break;
					case ServiceType.AddNodes: counter = m_diagnostics.SessionDiagnostics.AddNodesCount; break;
					case ServiceType.AddReferences: counter = m_diagnostics.SessionDiagnostics.AddReferencesCount; break;
					case ServiceType.DeleteNodes: counter = m_diagnostics.SessionDiagnostics.DeleteNodesCount; break;
					case ServiceType.DeleteReferences: counter = m_diagnostics.SessionDiagnostics.DeleteReferencesCount; break;
					case ServiceType.Browse: counter = m_diagnostics.SessionDiagnostics.BrowseCount; break;
					case ServiceType.BrowseNext: counter = m_diagnostics.SessionDiagnostics.BrowseNextCount; break;
					case ServiceType.TranslateBrowsePathsToNodeIds: counter = m_diagnostics.SessionDiagnostics.TranslateBrowsePathsToNodeIdsCount; break;
					case ServiceType.QueryFirst: counter = m_diagnostics.SessionDiagnostics.QueryFirstCount; break;
					case ServiceType.QueryNext: counter = m_diagnostics.SessionDiagnostics.QueryNextCount; break;
					case ServiceType.RegisterNodes: counter = m_diagnostics.SessionDiagnostics.RegisterNodesCount; break;
					case ServiceType.UnregisterNodes: counter = m_diagnostics.SessionDiagnostics.UnregisterNodesCount; break;
				}

				if (counter != null)
				{
					counter.TotalCount++;

					if (error)
					{
						counter.ErrorCount++;
					}
				}
			}
		}

		/// <summary>
		/// Guards request tracking, activation, identity, locales, the channel id, continuation
		/// points and registered nodes. Take it before the diagnostics lock when both are needed.
		/// </summary>
		private readonly object m_lock = new object();
		private readonly NodeId m_sessionId;
		private uint m_sessionScopeId;
		private readonly NodeId m_authenticationToken;
		private RequestContext m_context;
		private readonly ServerManager m_server;
		private UserIdentityToken m_identityToken;
		private UserIdentity m_identity;
		private UserIdentity m_effectiveIdentity;
		private bool m_activated;
		private bool m_closed;
		/// <summary>
		/// Value of Utils.GetTickCount at the last successful contact, read and written under the
		/// diagnostics lock.
		/// </summary>
		private long m_lastContactTime;
		private readonly ICertificate m_clientCertificate;
		/// <summary>
		/// The nonce that signatures and token decryption use; Activate replaces it each time.
		/// </summary>
		private byte[] m_serverNonce;
		private readonly string m_sessionName;
		/// <summary>
		/// Id of the channel allowed to use the session; only reactivation changes it.
		/// </summary>
		private string m_secureChannelId;
		private readonly EndpointDescription m_endpoint;
		/// <summary>
		/// Not readonly, because FindUserTokenPolicy may load it from the endpoint.
		/// </summary>
		private ICertificate m_serverCertificate;
		private string[] m_localeIds;
		private readonly uint m_maxResponseMessageSize;
		private readonly double m_maxRequestAge;
		private readonly uint m_maxBrowseContinuationPoints;
		private readonly uint m_maxHistoryContinuationPoints;
		private readonly uint m_maxQueryContinuationPoints;
		private readonly SessionDiagnosticsObjectModel m_diagnostics;
		private readonly NodeId m_subscriptionDiagnosticsArrayNodeId;
		/// <summary>
		/// Null until the first save and again after Dispose. The session owns each entry until it
		/// is restored.
		/// </summary>
		private List<ContinuationPoint> m_browseContinuationPoints;
		private List<HistoryContinuationPoint> m_historyContinuationPoints;
		private List<QueryContinuationPoint> m_queryContinuationPoints;
		/// <summary>
		/// Maps alias node ids to registrations; created on the first RegisterNode.
		/// </summary>
		private Dictionary<NodeId, RegisteredNode> m_registeredNodes;
		/// <summary>
		/// Number of the last alias issued.
		/// </summary>
		private uint m_lastRegisteredNodeId;
		/// <summary>
		/// Requests between RequestStarted and RequestComplete, in start order.
		/// </summary>
		private readonly LinkedList<RequestContext> m_requests;
	}
}
