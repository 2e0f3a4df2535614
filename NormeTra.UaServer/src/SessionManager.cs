/*
 * Keeps the server's table of sessions, keyed by the authentication token handed to the client,
 * and moves each session through creation, activation, request handling and closing or expiry.
 * CreateSession checks the session limits, picks a token, bounds the timeout and makes a nonce,
 * then stores the session. ActivateSession finds the session by that token, validates the user
 * identity through the ImpersonateUser handler or the built-in policy checks, maps roles and
 * activates it. CreateRequestContext looks the session up again for each later request, and a
 * timer started by Startup runs DoSessionCleanup to report expired sessions to the ServerManager.
 * All access to the table goes through m_lock, while the Created, Activated and Closing handlers
 * are called outside it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	#region SessionManager Class

	/// <summary>
	/// Manages the lifecycle of sessions.
	/// </summary>
	public class SessionManager : ISessionManager, IDisposable
	{
		#region Constructors, Destructor, Initialization
		/// <summary>
		/// Initializes the session manager.
		/// </summary>
		public SessionManager(ServerManager server, SessionLimits limits)
		{
			// Both arguments are dereferenced later without further null checks, so a null is
			// rejected here rather than failing in the middle of a create, activate or cleanup
			// pass.
			if (server == null) throw new ArgumentNullException("server");
			if (limits == null) throw new ArgumentNullException("limits");

			m_server = server;
			m_limits = limits;
			// The table is keyed by authentication token, not by session id, which is why
			// CloseSession has to scan it to find a session by id.
			m_sessions = new Dictionary<NodeId, Session>();
			// One generator is created here and reused for every server nonce made by
			// CreateSession and ActivateSession, both of which call it only while holding m_lock.
			m_nonceGenerator = RandomNumberGenerator.Create();
			m_shutdownEvent = new ManualResetEvent(true);
		}

		/// <summary>
		/// Frees any unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// An overrideable version of the Dispose.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				List<Session> sessionsToDispose = null;

				lock (m_lock)
				{
					// GetSessions takes m_lock again, which is allowed because a C# lock is
					// reentrant on the same thread; the snapshot is taken and the table cleared
					// together, so no other thread can look up a session that is about to be
					// disposed.
					sessionsToDispose = GetSessions(null);
					m_sessions.Clear();
				}
				
				// clean up outside of lock to avoid potential deadlocks
				foreach (Session session in sessionsToDispose)
                {
                    session.Dispose();
				}

				// Each resource field is set to null after disposal, so calling Dispose a second
				// time skips it.
				if (m_monitoringTimer != null)
				{
					m_monitoringTimer.Dispose();
					m_monitoringTimer = null;
				}

				if (m_shutdownEvent != null)
				{
					((IDisposable)m_shutdownEvent).Dispose();
					m_shutdownEvent = null;
				}

				if (m_nonceGenerator != null)
				{
					if (m_nonceGenerator is IDisposable disposable)
					{
						disposable.Dispose();
					}
					m_nonceGenerator = null;
				}

			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Starts the session manager.
		/// </summary>
		public virtual void Startup()
		{
		    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("=> SessionManager.Startup()");
			try
			{
				lock (m_lock)
				{
					// Calling Startup again replaces the running timer instead of leaving two
					// timers calling DoSessionCleanup.
					if (m_monitoringTimer != null)
					{
						m_monitoringTimer.Dispose();
						m_monitoringTimer = null;
					}
					
					// The cast binds before the division, so a MinSessionTimeout of 10005.7
					// becomes 10005 and then 1000 by integer division; both the first due time and
					// the period are that many milliseconds, so an expired session is seen within
					// about a tenth of the minimum timeout.
					m_monitoringTimer = new Timer(
						DoSessionCleanup, 
						null, 
						(int)m_limits.MinSessionTimeout/10,
						(int)m_limits.MinSessionTimeout/10);
				}
			}
			finally
			{
			    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("<= SessionManager.Startup()");
			}
		}

		/// <summary>
		/// Stops the session manager.
		/// </summary>
		public virtual void Shutdown()
		{
		    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("=> SessionManager.Shutdown()");
			try
			{
				lock (m_lock)
				{
					// The timer is stopped first so it does not fire again while the sessions
					// below are being disposed.
					if (m_monitoringTimer != null)
					{
						m_monitoringTimer.Dispose();
						m_monitoringTimer = null;
					}

                
					// Sessions are disposed here without raising SessionClosing or calling Close,
					// unlike CloseSession, and this loop runs while m_lock is held.
					foreach (Session session in m_sessions.Values)
					{
						session.Dispose();
					}

					m_sessions.Clear();
				}
			}
			finally
			{
			    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("<= SessionManager.Shutdown()");
			}
		}

		/// <summary>
		/// Gets the limits that are imposed when creating Sessions.
		/// </summary>
		/// <value>The session limits.</value>
		public SessionLimits SessionLimits
		{
			get { return m_limits; }
		}
		#endregion

		#region Session Creation
		/// <summary>
		/// Creates a new session.
		/// </summary>
		/// <param name="context">The request context.</param>
		/// <param name="serverCertificate">The server's certificate.</param>
		/// <param name="sessionName">Name of the session.</param>
		/// <param name="clientNonce">The client nonce.</param>
		/// <param name="clientDescription">The client description.</param>
		/// <param name="endpointUrl">The endpoint URL.</param>
		/// <param name="clientCertificate">The client certificate.</param>
		/// <param name="requestedSessionTimeout">The requested session timeout.</param>
		/// <param name="maxResponseMessageSize">Maximum size of the response message.</param>
		/// <param name="sessionId">The session id.</param>
		/// <param name="authenticationToken">The authentication token.</param>
		/// <param name="serverNonce">The server nonce.</param>
		/// <param name="revisedSessionTimeout">The revised session timeout.</param>
		/// <returns>A new <see cref="Session"/>.</returns>
		public virtual Session CreateSession(
			RequestContext context,
			ICertificate serverCertificate,
			string sessionName,
			byte[] clientNonce,
			ApplicationDescription clientDescription,
			string endpointUrl,
			ICertificate clientCertificate,
			double requestedSessionTimeout,
			uint maxResponseMessageSize,
			out NodeId sessionId,
			out NodeId authenticationToken,
			out byte[] serverNonce,
			out double revisedSessionTimeout)
		{
		    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("=> SessionManager.CreateSession(SessionName={0},ClientCertificate={1})", sessionName, (clientCertificate != null)?clientCertificate.CommonName: null);

			try
			{
				// revisedSessionTimeout starts as the requested value and is only replaced below
				// when a bound applies.
				sessionId = NodeId.Null;
				revisedSessionTimeout = requestedSessionTimeout;
				Session session = null;

				lock (m_lock)
				{
					// A MaxSessionCount of 0 means no limit. Expired sessions are counted but not
					// removed: with a limit of 3, three stored sessions and one expired, 3 - 1 = 2
					// is below 3, so the request is accepted and the table then holds four
					// sessions.
					if (m_limits.MaxSessionCount > 0 && m_sessions.Count >= m_limits.MaxSessionCount)
					{
						// count expired sessions before rejecting due to too many sessions.
						int purgedSessions = 0;
                        foreach (Session s in m_sessions.Values)
						{
                            if (s.CheckIfExpired(m_limits.MinSessionTimeout))
							{
								purgedSessions++;
							}
						}

						// too many sessions.
						if (m_sessions.Count - purgedSessions >= m_limits.MaxSessionCount)
						{
							throw new StatusException(StatusCodes.BadTooManySessions);
						}
					}

					// If the whole table holds fewer sessions than the per-client limit, no client
					// can have reached it, so the scan is skipped. Clients are matched by
					// ApplicationUri from each session's diagnostics, and expired sessions are not
					// counted; with a limit of 2 and two live sessions from the same URI, a third
					// is refused.
					if (m_limits.MaxSessionsPerClient > 0 && m_sessions.Count >= m_limits.MaxSessionsPerClient)
					{
						// count the sessions for the client.
						int sessionCount = 0;
						string applicationUri = clientDescription.ApplicationUri;

                        foreach (Session s in m_sessions.Values)
						{
							string otherApplicationUri = s.SessionDiagnostics.SessionDiagnostics.ClientDescription.ApplicationUri;

							if (applicationUri == otherApplicationUri && !s.CheckIfExpired(m_limits.MinSessionTimeout))
							{
								sessionCount++;
							}
						}

						if (sessionCount >= m_limits.MaxSessionsPerClient)
						{
							throw new StatusException(StatusCodes.BadTooManySessions);
						}
					}

					authenticationToken = null;

                    // A GUID token in namespace 1 is issued only when the request came over a
                    // secure channel that has an id and a security mode other than None; otherwise
                    // the random fallback below is used.
                    if (!string.IsNullOrEmpty(context.ChannelContext.SecureChannelId) && context.ChannelContext.SecurityMode != MessageSecurityMode.None)
                    {
                        authenticationToken = new NodeId(Guid.NewGuid(), 1);
                    }

					// use a random opaque token if no other token was assigned.
					if (authenticationToken == null)
					{
						// 32 random bytes form an opaque NodeId in namespace 0; this token is all
						// a later request carries to find its session in the table.
						byte[] randomBytes = new byte[32];
						RandomNumberGenerator.Create().GetBytes(randomBytes);
						authenticationToken = new NodeId(randomBytes, 0);
					}

					// ensure that timeout are within bounds.
					if (m_limits.MaxSessionTimeout != 0 && requestedSessionTimeout > m_limits.MaxSessionTimeout)
					{
						revisedSessionTimeout = m_limits.MaxSessionTimeout;
					}

                    // make sure session timeout is not below the minimum session timeout.
                    if (requestedSessionTimeout < m_limits.MinSessionTimeout)
					{
						revisedSessionTimeout = m_limits.MinSessionTimeout;
					}

					// create a server nonce.
					serverNonce = new byte[m_limits.MinNonceLength];
					m_nonceGenerator.GetBytes(serverNonce);

					// set a default name.
					if (String.IsNullOrEmpty(sessionName))
					{
						// The counter is shared by all clients and advances only for unnamed
						// sessions, so default names run "Session #1", "Session #2" in creation
						// order.
						sessionName = String.Format(CultureInfo.InvariantCulture, "Session #{0}", ++m_lastSessionId);
					}
				}

				// The session is built outside the lock through the protected virtual overload, so
				// a subclass can return its own Session type; its Id is then returned to the
				// caller as sessionId.
				session = CreateSession(
					context,
					serverCertificate,
					authenticationToken,
					serverNonce,
					sessionName,
					clientDescription,
					endpointUrl,
					clientCertificate,
					revisedSessionTimeout,
					maxResponseMessageSize);

				sessionId = session.Id;

				lock (m_lock)
				{
					// Only from here on can ActivateSession and CreateRequestContext find the
					// session, since both look it up by this token.
					m_sessions.Add(authenticationToken, session);
				}

				// raise a session creation event.
				RaiseSessionEvent(session, SessionEventReason.Created);

				return session;
			}
			finally
			{
			    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("<= SessionManager.CreateSession()");
			}
		}

		/// <summary>
		/// Activate session.
		/// </summary>
		/// <param name="context">The request context.</param>
		/// <param name="authenticationToken">The authentication token.</param>
		/// <param name="clientSignature">The client signature.</param>
		/// <param name="clientSoftwareCertificates">The client software certificates.</param>
		/// <param name="userIdentityToken">The user identity token.</param>
		/// <param name="userTokenSignature">The user token signature.</param>
		/// <param name="localeIds">The locale ids.</param>
		/// <param name="serverNonce">The server nonce.</param>
		/// <returns>True if re-activated.</returns>
		public virtual bool ActivateSession(
			RequestContext context,
			NodeId authenticationToken,
			SignatureData clientSignature,
			List<SignedSoftwareCertificate> clientSoftwareCertificates,
			ExtensionObject userIdentityToken,
			SignatureData userTokenSignature,
			StringCollection localeIds,
			out byte[] serverNonce)
		{
		    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("=> SessionManager.ActivateSession(SessionId={0})", context.SessionId);

			try
			{
				serverNonce = null;

				Session session = null;
				UserIdentityToken identityToken = null;
				UserTokenPolicy userTokenPolicy = null;

				lock (m_lock)
				{
					// An unknown token is reported as BadSessionClosed, since closed sessions are
					// removed from the table.
					if (!m_sessions.TryGetValue(authenticationToken, out session))
					{
						throw new StatusException(StatusCodes.BadSessionClosed);
					}

					// create a server nonce.
					serverNonce = new byte[m_limits.MinNonceLength];
					m_nonceGenerator.GetBytes(serverNonce);

					// Runs under the lock and yields the decoded identity token and the matching
					// token policy that all identity checks below work from.
					session.ValidateBeforeActivate(
						context,
						clientSignature,
						clientSoftwareCertificates,
						userIdentityToken,
						userTokenSignature,
						localeIds,
						serverNonce,
						out identityToken,
						out userTokenPolicy);
				}

				// check identity for errors.
				UserIdentity identity = null;
				UserIdentity effectiveIdentity = null;

				StatusCode identityValidationError = StatusCodes.Good;

				try
				{
                    // When any ImpersonateUser handler is attached, it replaces the built-in
                    // policy checks and the IdentityValidationCompleted event entirely.
                    ImpersonateEventHandler callback = m_ImpersonateUser;
                    if (callback != null)
					{
                        ImpersonateEventArgs args = new ImpersonateEventArgs(identityToken, userTokenPolicy);
                        
                        if (TraceServer.IncludeInterfaceCall) TraceServer.InterfaceCall("CALL ImpersonateUser");
                        try
                        {
                            callback(session, args);
                        }
                        catch (Exception e)
                        {
                            if (TraceServer.IncludeError) TraceServer.Error(e, "Unexpected error raising {0} event", nameof(ImpersonateUser));
                            throw;
                        }

                        // A bad IdentityValidationError from the handler rejects the identity;
                        // otherwise Identity falls back to EffectiveIdentity when the handler set
                        // only the latter.
                        if (StatusCode.IsBad(args.IdentityValidationError))
						{
							identityValidationError = args.IdentityValidationError;
						}
						else
						{
							identity = (args.Identity == null)?args.EffectiveIdentity:args.Identity;
							effectiveIdentity = args.EffectiveIdentity;
						}
					}
					else 
					{
                        // check for built-in policy.
                        if (userTokenPolicy != null)
                        {
                            switch (userTokenPolicy.TokenType)
                            {
                                case UserTokenType.Anonymous:
                                {
                                    // validate the policy.
                                    if (session.Server.Settings.UserIdentitySettings != null && !session.Server.Settings.UserIdentitySettings.EnableAnonymous)
                                    {
                                        identityValidationError = StatusCodes.BadUserAccessDenied;
                                    }
                                
                                    identity = new UserIdentity(identityToken);
                                    break;
                                }

                                case UserTokenType.UserName:
                                {
                                    // validate the policy.
                                    if (session.Server.Settings.UserIdentitySettings == null || !session.Server.Settings.UserIdentitySettings.EnableUserName)
                                    {
                                        identityValidationError = StatusCodes.BadUserAccessDenied;
                                        break;
                                    }

                                    // extract token.
                                    UserNameIdentityToken userNameToken = identityToken as UserNameIdentityToken;

                                    if (String.IsNullOrEmpty(userNameToken.UserName))
                                    {
                                        identityValidationError = StatusCodes.BadIdentityTokenInvalid;
                                        break;
                                    }

                                    // An unknown user and a wrong password both give the same
                                    // BadUserAccessDenied, so the result does not tell which of
                                    // the two failed.
                                    if (session.Server.UserManager != null)
                                    {
                                        if (TraceServer.IncludeInterfaceCall) TraceServer.InterfaceCall("=> SessionManager.ActivateSession.UserManager");
                                        try
                                        {
                                            IUser user = session.Server.UserManager.FindUser(userNameToken.UserName);

                                            if (user == null)
                                            {
                                                identityValidationError = StatusCodes.BadUserAccessDenied;
                                            }
                                            else if (!user.VerifyUser(userNameToken.DecryptedPassword))
                                            {
                                                identityValidationError = StatusCodes.BadUserAccessDenied;
                                            }
                                            else
                                            {
                                                // The identity is built only after the password
                                                // check passes, and MustChangePassword is taken from
                                                // the user's configuration mask.
                                                identity = new UserIdentity(identityToken)
                                                {
                                                    MustChangePassword = (user.UserConfigurationMask & 8u) != 0
                                                };
                                            }

                                        }
                                        finally
                                        {
                                            if (TraceServer.IncludeInterfaceCall) TraceServer.InterfaceCall("<= SessionManager.ActivateSession.UserManager");
                                        }
                                    }
                                    else if (m_IdentityValidationCompleted == null)
                                    {
                                        // no user manager and no handler that could verify the password.
                                        identityValidationError = StatusCodes.BadUserAccessDenied;
                                    }

                                    break;
                                }

                                case UserTokenType.Certificate:
                                {
                                    // validate the policy.
                                    if (session.Server.Settings.UserIdentitySettings == null || !session.Server.Settings.UserIdentitySettings.EnableCertificate)
                                    {
                                        identityValidationError = StatusCodes.BadUserAccessDenied;
                                        break;
                                    }

                                    // extract token.
                                    X509IdentityToken x509Token = identityToken as X509IdentityToken;

                                    if (x509Token == null)
                                    {
                                        break;
                                    }
                                    
                                    if (TraceServer.IncludeInterfaceCall) TraceServer.InterfaceCall("=> SessionManager.ActivateSession.UserCertificateValidator");
                                    try
                                    {
                                        // Any exception from the validator becomes
                                        // BadIdentityTokenRejected, and the identity is set only
                                        // when Validate returns normally.
                                        session.Server.UserCertificateValidator.Validate(x509Token.Certificate, null, null);
                                        identity = new UserIdentity(identityToken);
                                    }
                                    catch (Exception)
                                    {
                                        identityValidationError = StatusCodes.BadIdentityTokenRejected;
                                    }
                                    finally
                                    {
                                        if (TraceServer.IncludeInterfaceCall) TraceServer.InterfaceCall("<= SessionManager.ActivateSession.UserCertificateValidator");
                                    }
                                    break;
                                }

                                case UserTokenType.IssuedToken:
                                {
                                    // Issued tokens and unknown token types are always denied by
                                    // the built-in path, though an IdentityValidationCompleted
                                    // handler can still change the result.
                                    identityValidationError = StatusCodes.BadUserAccessDenied;
                                    break;
                                }

                                default:
                                {
                                    identityValidationError = StatusCodes.BadUserAccessDenied;
                                    break;
                                }
                            }
                        }
                    
                        // The handler receives the built-in result, and whatever it leaves in the
                        // arguments becomes final, so it can reject an accepted identity or accept
                        // a rejected one by setting the error back to Good.
                        IdentityValidationCompletedEventHandler callback2 = m_IdentityValidationCompleted;
                        if (callback2 != null)
                        {
                            ImpersonateEventArgs args = new ImpersonateEventArgs(identityToken, userTokenPolicy);
                            
                            args.IdentityValidationError = identityValidationError;
                            args.Identity = identity;

                            if (TraceServer.IncludeInterfaceCall) TraceServer.InterfaceCall("CALL {0}", nameof(IdentityValidationCompleted));
                            try
                            {
                                callback2(session, args);
                            }
                            catch (Exception e)
                            {
                                if (TraceServer.IncludeError) TraceServer.Error(e, "Unexpected error raising {0} event", nameof(IdentityValidationCompleted));
                                throw;
                            }

                            identityValidationError = args.IdentityValidationError;
                            identity = (args.Identity == null)?args.EffectiveIdentity:args.Identity;
                            effectiveIdentity = args.EffectiveIdentity;
                        }
                    }

                    // check for uninitialized identity.
                    if (identity == null)
                    {
                        // Falling back to an identity built from the raw token means Activate
                        // always receives a non-null identity and effective identity.
                        identity = new UserIdentity(identityToken);
                    }

                    if (effectiveIdentity == null)
                    {
                        effectiveIdentity = identity;
                    }

                    // evaluate role mapping.
                    if (StatusCode.IsGood(identityValidationError))
					{
						if (TraceServer.IncludeInterfaceCall) TraceServer.InterfaceCall("CALL ServerManager.EvaluateRoles");
						uint[] roles = m_server.EvaluateRoles(identityToken, effectiveIdentity, session);
						if (TraceServer.IncludeInterfaceCall) TraceServer.InterfaceCall("DONE ServerManager.EvaluateRoles");

						// New roles are appended without removing duplicates: existing ids [1,2]
						// plus evaluated [2,3] give [1,2,2,3].
						if (effectiveIdentity.RoleIds == null)
						{
							effectiveIdentity.RoleIds = roles;
						}
						else
						{
							List<uint> newRolesIds = new List<uint>(effectiveIdentity.RoleIds);
							
							newRolesIds.AddRange(roles);
							
							effectiveIdentity.RoleIds = newRolesIds.ToArray();
						}
					}
				}
				catch (Exception e)
				{
					// StatusExceptions pass through unchanged; anything else, including a handler
					// exception rethrown above, becomes BadIdentityTokenInvalid with the token in
					// the message.
					if (e is StatusException)
					{
						throw;
					}

					throw new StatusException(e, StatusCodes.BadIdentityTokenInvalid, "Could not validate user identity token: {0}", identityToken);
				}

				// check for an unhandled error.
				if (StatusCode.IsBad(identityValidationError))
				{
					// A rejected identity throws here, so session.Activate is not reached for it.
					throw new StatusException(identityValidationError);
				}

				// do the session activation.
				bool activated = session.Activate(
					context,
					clientSoftwareCertificates,
					identityToken,
					identity,
					effectiveIdentity,
					localeIds,
					serverNonce);

				// notify activation.
				if (activated)
				{
					// raise a session activation event.
					RaiseSessionEvent(session, SessionEventReason.Activated);
				}

				// The Activated event is raised only when Activate returned true, and that same
				// value is returned to the caller.
				return activated;
			}
			finally
			{
			    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("<= SessionManager.ActivateSession()");
			}
		}

		/// <summary>
		/// Invoked when a client encounters a fatal error.
		/// </summary>
		/// <param name="sessionId">The session id.</param>
		public virtual void CloseSession(NodeId sessionId)
		{
		    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("=> SessionManager.CloseSession(SessionId={0})", sessionId);
			try
			{
				Session session = null;

				lock (m_lock)
				{
					// The table is keyed by token, so finding a session by id needs a linear scan;
					// the loop breaks right after Remove so the enumerator is never advanced over
					// the changed dictionary, which would throw.
					foreach (KeyValuePair<NodeId,Session> current in m_sessions)
					{
						if (current.Value.Id == sessionId)
						{
							session = current.Value;
							m_sessions.Remove(current.Key);
							break;
						}
					}
				}

				// raise a session closing event.
				if (session != null)
				{
					// The event, Close and Dispose run outside the lock in that order, so Closing
					// handlers see the session before it is closed; an unknown id does nothing.
					RaiseSessionEvent(session, SessionEventReason.Closing);
					session.Close();
					session.Dispose();
				}
			}
			finally
			{
			    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("<= SessionManager.CloseSession()");
			}
		}
		#endregion

		#region Request Management Functions
		/// <summary>
		/// Creates a request context.
		/// </summary>
		/// <param name="requestHeader">The request header.</param>
		/// <param name="requestType">The request type.</param>
		/// <param name="channelContext">The channel context.</param>
		/// <returns>A new <see cref="RequestContext"/>.</returns>
		public virtual RequestContext CreateRequestContext(
			RequestHeader requestHeader,
			ServiceType requestType,
			SecureChannelContext channelContext)
		{
			if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("=> SessionManager.CreateRequestContext(RequestType={0})", requestType);

            Session session = null;
            
            try
			{
				if (requestHeader == null) throw new ArgumentNullException("requestHeader");
				
                lock (m_lock)
				{
					// CreateSession service only has diagnostic info as additional header and no authentication token
                    if (requestType == ServiceType.CreateSession)
					{
						return new RequestContext(m_server, requestHeader, requestType, channelContext);
					}
                    
					// find the session.
					if (!m_sessions.TryGetValue(requestHeader.AuthenticationToken, out session))
					{
						// A token not in the table gives BadSessionIdInvalid, while a session
						// still in the table but closed gives BadSessionClosed.
						throw new StatusException(StatusCodes.BadSessionIdInvalid);
					}

					if (session.IsClosed)
					{
						throw new StatusException(StatusCodes.BadSessionClosed);
					}

					// validate the request.
					session.ValidateRequest(requestHeader, requestType, channelContext);

					// create the context.
					RequestContext context = new RequestContext(session, requestHeader, requestType, channelContext);
					// The session is told about the request before the context is returned to the
					// caller.
					session.RequestStarted(context);
					
                    return context;
				}
			}
			catch (Exception e)
			{
				StatusException se = e as StatusException;

				if (se != null)
				{
					// When ValidateRequest refuses a session that was never activated, the server
					// is told that session expired with that code; session is non-null here only
					// if the lookup succeeded.
					if (se.StatusCode.CodeBits == StatusCodes.BadSessionNotActivated && session != null)
					{
						m_server.SessionExpired(session, StatusCodes.BadSessionNotActivated);
					}

					throw;
				}

				// Any other exception, including the ArgumentNullException for a missing header,
				// is wrapped as BadUnexpectedError.
				throw new StatusException(e, StatusCodes.BadUnexpectedError);
			}
			finally
			{
			    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("<= SessionManager.CreateRequestContext()");
			}
        }
        #endregion

        #region Protected Members
        /// <summary>
        /// Creates a new session.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="serverCertificate">The server certificate.</param>
        /// <param name="sessionCookie">The session cookie.</param>
        /// <param name="serverNonce">The server nonce.</param>
        /// <param name="sessionName">Name of the session.</param>
        /// <param name="clientDescription">The client description.</param>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <param name="clientCertificate">The client certificate.</param>
        /// <param name="sessionTimeout">The session timeout.</param>
        /// <param name="maxResponseMessageSize">Maximum size of the response message.</param>
        /// <returns>A new <see cref="Session"/></returns>
        protected virtual Session CreateSession(
            RequestContext context,
            ICertificate serverCertificate,
            NodeId sessionCookie,
            byte[] serverNonce,
            string sessionName,
            ApplicationDescription clientDescription,
            string endpointUrl,
            ICertificate clientCertificate,
            double sessionTimeout,
            uint maxResponseMessageSize)
        {
            // Per-call values are combined with the per-session limits from SessionLimits when the
            // session is built.
            return new Session(
                context,
                serverCertificate,
                sessionCookie,
                serverNonce,
                sessionName,
                clientDescription,
                endpointUrl,
                clientCertificate,
                sessionTimeout,
                maxResponseMessageSize,
                m_limits.MaxRequestAge,
                m_limits.MaxBrowseContinuationPoints,
                m_limits.MaxHistoryContinuationPoints,
                m_limits.MaxQueryContinuationPoints);
        }

        /// <summary>
        /// Raises the session event.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="reason">The reason.</param>
        protected virtual void RaiseSessionEvent(Session session, SessionEventReason reason)
        {
            SessionEventHandler callback = null;

            // Reasons other than these three leave callback null and raise nothing; copying the
            // delegate to a local keeps a concurrent unsubscribe from nulling it between the check
            // and the call.
            switch(reason)
            {
                case SessionEventReason.Created:   { callback = m_SessionCreated; break; }
                case SessionEventReason.Activated: { callback = m_SessionActivated; break; }
                case SessionEventReason.Closing:   { callback = m_SessionClosing; break; }
            }

            if (callback != null)
            {
                try
                {
                    callback(session, reason);
                }
                catch (Exception e)
                {
                    // Handler exceptions are only traced, so a failing subscriber cannot fail the
                    // create, activate or close that raised the event.
                    TraceServerInternal.Error(e, "Session event handler raised an exception.");
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Cleans up sessions that have expired.
        /// </summary>
        /// <param name="data">Unused data.</param>
        private void DoSessionCleanup(object data)
		{
		    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("=> DoSessionCleanup()");
			try
			{
				bool clockChanged = false;

				// check if the system clock has been adjusted.
				lock (m_lock)
				{
                    // Passes run about MinSessionTimeout/10 apart, so a tick gap larger than the
                    // whole MinSessionTimeout is taken as a clock jump: with 10000, passes are
                    // about 1000 apart and a gap of 15000 sets the flag. Math.Abs also catches a
                    // backwards jump, and the 0 start value skips the test on the first pass.
                    if (m_lastSessionExpiryCheck > 0 && Math.Abs(m_lastSessionExpiryCheck - Utils.GetTickCount()) > m_limits.MinSessionTimeout)
					{
						clockChanged = true;
					}

                    m_lastSessionExpiryCheck = Utils.GetTickCount();
                }

				// need process session timeouts.
				List<Session> sessions = GetSessions(m_server.DefaultRequestContext);

				for (int ii = 0; ii < sessions.Count; ii++)
				{
					// notify the session if the clock has changed.
					if (clockChanged)
					{
						sessions[ii].SystemClockChanged();
					}

					// check if the session has expired.
                    if (sessions[ii].CheckIfExpired(m_limits.MinSessionTimeout))
					{
                        // The manager does not remove the session itself; it reports the expiry to
                        // the ServerManager with BadTimeout.
                        m_server.SessionExpired(sessions[ii], StatusCodes.BadTimeout);
					}
				}
			}
			catch (Exception e)
			{
                // The exception is traced and not rethrown, since this runs as a timer callback on
                // a pool thread, where an escaping exception would end the process.
                TraceServerInternal.Error(e, "Unexpected error cleaning up sessions.");
			}
			finally
			{
			    if (TraceServerInternal.IncludeProgramFlow) TraceServerInternal.ProgramFlow("<= DoSessionCleanup()");
			}
		}
        #endregion

        #region Private Fields
        private ServerManager m_server;
		/// <summary>
		/// Guards m_sessions, m_lastSessionId, m_monitoringTimer, m_lastSessionExpiryCheck and the
		/// use of m_nonceGenerator.
		/// </summary>
		private object m_lock = new object();
		private SessionLimits m_limits;
		/// <summary>
		/// Key is the authentication token given to the client, value the session it opens.
		/// </summary>
		private Dictionary<NodeId, Session> m_sessions;
		/// <summary>
		/// Advances only when a default session name is needed.
		/// </summary>
		private long m_lastSessionId;
		private Timer m_monitoringTimer;
		/// <summary>
		/// Tick count taken at the last cleanup pass; 0 means no pass has run yet.
		/// </summary>
		private long m_lastSessionExpiryCheck;
		private ManualResetEvent m_shutdownEvent;
		private RandomNumberGenerator m_nonceGenerator;
		#endregion

		#region Events
		/// <summary>
		/// Private delegates behind the public events; they are copied to locals before being
		/// invoked.
		/// </summary>
		private event SessionEventHandler m_SessionCreated;
		private event SessionEventHandler m_SessionActivated;
		private event SessionEventHandler m_SessionClosing;
		private event ImpersonateEventHandler m_ImpersonateUser;
		private event IdentityValidationCompletedEventHandler m_IdentityValidationCompleted;

		/// <summary>
		/// Raised after a session is created.
		/// </summary>
		public event SessionEventHandler SessionCreated
		{
			add { m_SessionCreated += value; }
			remove { m_SessionCreated -= value; }
		}

		/// <summary>
		/// Raised after a session is activated.
		/// </summary>
		public event SessionEventHandler SessionActivated
		{
			add { m_SessionActivated += value; }
			remove { m_SessionActivated -= value; }
		}

		/// <summary>
		/// Raised after a session is closed.
		/// </summary>
		public event SessionEventHandler SessionClosing
		{
			add { m_SessionClosing += value; }
			remove { m_SessionClosing -= value; }
		}

		/// <summary>
		/// Raised when a new identity is received by a session.
		/// </summary>
		public event ImpersonateEventHandler ImpersonateUser
		{
			add { m_ImpersonateUser += value; }
			remove { m_ImpersonateUser -= value; }
		}
      
		/// <summary>
		/// Raised after validation if no custom validation event was set.
		/// </summary>
		public event IdentityValidationCompletedEventHandler IdentityValidationCompleted
		{
			add { m_IdentityValidationCompleted += value; }
			remove { m_IdentityValidationCompleted -= value; }
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Returns a list of all active sessions.
		/// </summary>
		public List<Session> GetSessions(RequestContext context)
		{
			// Returns a copy made under the lock so callers can loop over, close or dispose the
			// sessions without holding m_lock; the order follows dictionary enumeration.
			lock (m_lock)
			{
				List<Session> sessions = new List<Session>();
				
				foreach (Session session in m_sessions.Values)
				{
					sessions.Add(session);
				}

				return sessions;
			}
		}
		#endregion
	}
	#endregion
}
