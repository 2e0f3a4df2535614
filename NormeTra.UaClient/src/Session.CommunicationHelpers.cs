using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public partial class Session : IDisposable, IMapperContext
    {
        #region ReadComplete Methods

        /// <summary>
        /// Called after a WatchdogRead Async has returned.
        /// Should not throw Exceptions or hang.
        /// </summary>
        /// <param name="result">The result.</param>
        private void OnWatchdogReadComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnWatchdogReadComplete(SessionId={0})", m_sessionId);

            try
            {
                bool lostConnection = false;
                int watchdogsFailed = 0;
                List<DataValue> results = null;
                // The pending flag is cleared and the failure count is copied under the lock. The
                // rest of the method works from this copy, so watchdogsFailed is the count from
                // before this read.
                lock (m_lock)
                {
                    m_watchdogReadPending = false;
                    watchdogsFailed = m_watchdogsFailedCount;
                }

                // Ignore results that belong to a session which is no longer the current one.
                if (m_session != result.AsyncState)
                {
                    // The result is dropped when it belongs to a session object that has since
                    // been replaced. No status event or counter change may come from a watchdog
                    // read of an old session.
                    return;
                }

                try
                {
                    results = EndRead(result);

                    // REConnection to server, resets failed watchdog status.
                    if (watchdogsFailed > 0)
                    {
                        lock (m_lock)
                        {
                            m_watchdogsFailedCount = 0;
                        }
                        RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Connected, StatusCodes.Good);
                        TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Connected (OnWatchdogReadComplete)");
                    }
                }
                catch (StatusException e)
                {
                    // Once the session is closing, closed or disposed, failed reads are expected.
                    // They must not raise status events or start a reconnect, so the handler
                    // leaves here without touching the counter.
                    lock (m_lock) { if (m_state == State.Disposed || m_state == State.Closed || m_state == State.Disconnecting) return; }

                    // Only one Watchdog and one Session can exist at any given moment, because Watchdogs are destroyed and recreated every time a Session is (de-)activated.
                    if (m_session == result.AsyncState || m_session == null)
                    {
                        lock (m_lock)
                        {
                            m_watchdogsFailedCount++;
                        }
                        // A first failure only raises a warning and never starts a reconnect. It
                        // takes a second consecutive failure, with the counter already above zero,
                        // to reach the error or disconnect path. Example: count 0 gives a warning
                        // and a count of 1. The next failure sees 1 and escalates.
                        if (watchdogsFailed == 0)
                        { //First Failed Watchdog Read
                            // While a shutdown announced by the server is being handled, the
                            // warning is suppressed, because the shutdown event already told the
                            // user why reads fail.
                            if (m_lastServerState != ServerState.Shutdown)
                            { //No Shutdown handled -> Show warning
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionWarningWatchdogTimeout, e.StatusCode);
                                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: ConnectionWarningWatchdogTimeout (StatusCode {0}) (OnWatchdogReadComplete)", e.StatusCode);
                            }
                            return;
                        }
                        else
                        { //Multiple Failed Watchdog Reads
                            // With AutomaticReconnect set, the reconnect itself is started further
                            // down, after the catch blocks, through lostConnection. This keeps one
                            // place that guards against starting a second cycle.
                            if (AutomaticReconnect)
                            {
                                if (m_lastServerState != ServerState.Shutdown)
                                { //No Shutdown handled -> Show error
                                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionErrorClientReconnect, e.StatusCode);
                                    TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: ConnectionErrorClientReconnect (StatusCode {0}) (OnWatchdogReadComplete)", e.StatusCode);
                                }
                                lostConnection = true;
                            }
                            else
                            { //No Automatic Reconnect
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, e.StatusCode);
                                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected (OnWatchdogCycle), WatchdogRead failed with StatusCode {0}", e.StatusCode);
                                // Without automatic reconnect the session is moved to Disconnected
                                // and its subscriptions are deleted. From here only a new Connect
                                // makes it usable again.
                                ChangeSessionState(State.Disconnected);
                                ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
                                return; //Session Object not usefull anymore at this point (except also Session.Connect)
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // Only one Watchdog and one Session can exist at any given moment, because Watchdogs are destroyed and recreated every time a Session is (de-)activated.
                    if (m_session == result.AsyncState || m_session == null)
                    {
                        lock (m_lock)
                        {
                            m_watchdogsFailedCount++;
                        }
                        // A timeout gets the same two-step treatment as a StatusException: a
                        // warning first, then an error on the next failure. Any other exception
                        // escalates at once, without a warning step.
                        if (e is TimeoutException)
                        {
                            if (watchdogsFailed == 0)
                            { //First Watchdog READ Timeout Exception
                                if (m_lastServerState != ServerState.Shutdown)
                                { //No Shutdown handled -> show warning
                                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionWarningWatchdogTimeout);
                                    TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: ConnectionWarningWatchdogTimeout (OnWatchdogReadComplete)");
                                }
                                return;
                            }
                            else
                            {
                                if (AutomaticReconnect)
                                {
                                    if (m_lastServerState != ServerState.Shutdown)
                                    { //No Shutdown handled -> Show error
                                        RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionErrorClientReconnect);
                                        TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: ConnectionErrorClientReconnect (OnWatchdogReadComplete)");
                                    }
                                    lostConnection = true;
                                }
                                else
                                {
                                    // The Disconnected event reports BadTimeout because a
                                    // TimeoutException carries no status code of its own.
                                    RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCodes.BadTimeout);
                                    TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected (OnWatchdogCycle), WatchdogRead timed out");
                                    ChangeSessionState(State.Disconnected);
                                    ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
                                    return;
                                }
                            }
                        }
                        else
                        { // Any other Reason than Timeout Exception
                            if (AutomaticReconnect)
                            {
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ConnectionErrorClientReconnect);
                                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: ConnectionErrorClientReconnect (OnWatchdogCycle)");
                                lostConnection = true;
                            }
                            else
                            {
                                // This path also reports BadTimeout, even though the cause was
                                // some other exception. The message is only in the trace.
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.Disconnected, StatusCodes.BadTimeout);
                                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: Disconnected (OnWatchdogCycle), WatchdogRead failed with message " + e.Message);
                                ChangeSessionState(State.Disconnected);
                                ChangeSubscriptionStatusAfterDisconnect(SubscriptionCleanupPolicy.Delete);
                                return;
                            }
                        }
                    }
                }

                if (lostConnection)
                {
                    // A reconnect cycle starts only if none is running, which is shown by
                    // m_reconnectTimer being null, and the session is not closed or disposed.
                    // Repeated failed reads during a reconnect therefore do not stack cycles.
                    if ((m_state != State.Closed) && (m_state != State.Disposed) && (m_reconnectTimer == null))
                    {
                        BeginReconnectCycle(null, true);
                    }
                    return;
                }

                // This point is only reached after a successful EndRead, so results is set here.
                // The state checks and timer changes below run under the lock so they do not race
                // OnServerShutDownTimer.
                lock (m_lock)
                {
                    // Check for Shutdown
                    ServerState currentState = (ServerState)results[1].GetValue<Int32>(-1);
                    UInt32 secondsTilShutdown = results[2].GetValue<UInt32>(0);
                    LocalizedText shutdownReason = results[3].GetValue<LocalizedText>(null);

                    // Shutdown events are raised only on a change of server state. Later reads
                    // that still report Shutdown do not raise them again, because
                    // m_lastServerState already matches.
                    if (m_lastServerState != currentState)
                    { //Server state changed

                        if (currentState == ServerState.Shutdown)
                        { //Was just Shutdown
                            // A nonzero countdown means the shutdown is still pending. Zero means
                            // the server reports it as immediate, which is shown as halted.
                            if (secondsTilShutdown != 0)
                            {
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ServerShutdownInProgress, new StatusCode(StatusCodes.BadShutdown, "{0} ({1}s)", shutdownReason, secondsTilShutdown));
                                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: ServerShutdownInProgress (OnWatchdogReadComplete)" );
                            }
                            else
                            {
                                RaiseConnectionStatusUpdateEvent(ServerConnectionStatus.ServerShutdown, new StatusCode(StatusCodes.BadServerHalted, "{0}", shutdownReason));
                                TraceBase<TraceClientModuleInfo>.Info("CONNECTION STATUS CHANGED: ServerShutdown (OnWatchdogReadComplete)");
                            }
                        }

                        m_lastServerState = currentState;
                    }
                    // End Check for Shutdown

                    // Handle Shutdown
                    if (currentState == ServerState.Shutdown && AutomaticReconnect)
                    {
                        // If the server goes down before the next watchdog tick, the watchdog is
                        // stopped so it does not report failures that the shutdown timer will
                        // handle. Example: 3 s gives 3000 ms, which is below a WatchdogCycleTime
                        // of 5000 ms, so the timer is stopped.
                        if (secondsTilShutdown * 1000 < WatchdogCycleTime)
                        {
                            if (TraceBase<TraceClientModuleInfo>.IncludeInfo) TraceBase<TraceClientModuleInfo>.Info("Stopping WatchDog timer (secondsTilShutdown {0} * 1000 < WatchdogCycleTime {1})", secondsTilShutdown, WatchdogCycleTime);
                            m_watchdogTimer.Dispose();
                            m_watchdogTimer = null;
                        }

                        if (m_serverShutDownTimer == null)
                        { //Start shut down timer, to reconnect in that time
                            if (TraceBase<TraceClientModuleInfo>.IncludeInfo) TraceBase<TraceClientModuleInfo>.Info("Reconnecting in {0} seconds (SecondsTillShutdown {1})", secondsTilShutdown + 2, secondsTilShutdown);
                            // This is a one-shot timer set to the announced countdown plus 2
                            // seconds, so the reconnect is tried after the server should be gone.
                            // Example: 10 s gives 12000 ms.
                            m_serverShutDownTimer = new Timer(OnServerShutDownTimer, null, (secondsTilShutdown * 1000) + 2000, Timeout.Infinite);
                        }
                    }
                    // End Handle Shutdown
                } // End lock(m_lock)
                return; // Dont Try/Catch this.

            }
            catch (Exception e)
            {
                // Only one Watchdog and one Session can exist at any given moment, because Watchdogs are destroyed and recreated every time a Session is (de-)activated.
                if (m_session == result.AsyncState)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error during Session.WatchdogRead.");
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnWatchdogReadComplete");
            }
        }

        /// <summary>
        /// Starts a reconnect cycle when the shutdown timer fires. Called once the delay announced in the shutdown signal
        /// plus two seconds is over.
        /// </summary>
        /// <param name="state"></param>
        private void OnServerShutDownTimer(Object state)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnServerShutDownTimer");

            try
            {
                lock (m_lock)
                {
                    if (m_watchdogTimer != null)
                    { // Dispose watchdog (if not already done).
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo) TraceBase<TraceClientModuleInfo>.Info("Disposing WatchdogTimer (OnServerShutDownTimer)");
                        m_watchdogTimer.Dispose();
                        m_watchdogTimer = null;
                    }
                    // This callback runs only from m_serverShutDownTimer, so the field is set
                    // here. It is cleared so a later shutdown can create a new timer.
                    m_serverShutDownTimer.Dispose();
                    m_serverShutDownTimer = null;
                    // The reconnect starts only from Connected. If the session was closed or is
                    // already reconnecting, the timer just cleans up.
                    if (m_state == State.Connected)
                    {// Reconnect if Session is in Connected (Watchdogs runs)
                        BeginReconnectCycle(null, true);
                    }

                    return; // Dont try to handle any errors
                } //End lock
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnServerShutDownTimer");
            }
        }

        #endregion

        #region CommunicationHelper Methods
        
        /// <summary>
        /// Gets the ApplicationDescription that should be sent in requests (usually in CreateSessionRequest/ActivateSession).
        /// </summary>
        /// <returns>The application description.</returns>
        private ApplicationDescription GetApplicationDescription()
        {
            return new ApplicationDescription()
            {
                ApplicationName = Application.ApplicationName,
                ApplicationUri = Application.ApplicationUri,
                ApplicationType = Application.ApplicationType,
                ProductUri = Application.ProductUri,
            };
        }

        /// <summary>
        /// Gets the endpoint configuration.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <returns>The endpoint configuration.</returns>
        private EndpointConfiguration GetEndpointConfiguration(RequestSettings settings)
        {
            return new EndpointConfiguration(Application.DefaultEndpointConfiguration)
            {
                ChannelLifetime = SecureChannelLifetime,
                OperationTimeout = SecureChannelTimeout
            };
        }

        /// <summary>
        /// Calculates a new client signature object.
        /// </summary>
        /// <remarks>
        /// The client signature for the server is a combination of the server cert and the server nonce.
        /// </remarks>
        private SignatureData GetClientSignature(string securityPolicyUri, ICertificate serverCertificate, byte[] serverNonce)
        {
            // Without both the client and the server certificate, an empty signature is sent in
            // place of a signed one.
            if (Application.ApplicationCertificate != null && serverCertificate != null)
            {
                byte[] serverCert = serverCertificate.GetRawData(false);
                byte[] dataToSign = SecurityUtils.Concat(serverCert, serverNonce);
                return SecurityUtils.Sign(Application.SecurityProvider, securityPolicyUri, Application.ApplicationCertificate, dataToSign);
            }
            return new SignatureData();
        }

        /// <summary>
        /// Determines whether the AllowInsecureCredentials flag is set in an insecure connection and gives a chance to override it.
        /// </summary>
        private void CheckAllowInsecureCredentials(string reason, string encryptionAlgorithm, byte[] serverNonce, StatusCode statusCode)
        {
            // The event and the flag are read once into locals, so a handler removed at the same
            // moment cannot cause a null call and the decision uses one consistent value.
            InsecureCredentialsEventHandler insecureCredentialsEventHandler = InsecureCredentials;
            bool allowInsecureCredentials = AllowInsecureCredentials;

            // check for InsecureCredentials event handler only, if user does not allow insecure credentials
            if (insecureCredentialsEventHandler != null && allowInsecureCredentials == false)
            {
                //Create InsecureCredentialsEventArgs instance and let user decide
                InsecureCredentialsEventArgs args = new InsecureCredentialsEventArgs
                {
                    EncryptionAlgorithm = encryptionAlgorithm,
                    ServerNonce = serverNonce,
                    StatusCode = statusCode
                };

                // An exception in the user's handler is logged, not passed on. The decision then
                // falls back to whatever args.AllowInsecureCredentials holds.
                try
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("Calling InsecureCredentials EventHandler");
                    insecureCredentialsEventHandler(this, args);
                }
                catch (Exception e)
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error raising InsecureCredentials event.");
                }

                // get its allowInsecureCredentials flag to decide send/not send further proceeding
                allowInsecureCredentials = args.AllowInsecureCredentials;
            }

            // throw StatusException if regardless of previous check, insecure credentials are still not allowed
            if (!allowInsecureCredentials)
            {
                throw new StatusException(statusCode.Code, "Cannot send user credentials over an insecure connection [{0}].", reason);
            }
        }

        /// <summary>
        /// Checks if endpoint default policy list contains a user name token with policy <see cref="SecurityPolicies.None"/>.
        /// </summary>
        private bool HasUserTokenWithUsernameAndPolicyNone(EndpointDescription endpoint)
        {
            foreach (UserTokenPolicy userTokenPolicy in endpoint.UserIdentityTokens)
            {
                if (userTokenPolicy.TokenType == UserTokenType.UserName)
                {
                    // A null or empty policy URI on a user name token counts the same as None.
                    if (userTokenPolicy.SecurityPolicyUri == SecurityPolicies.None || String.IsNullOrEmpty(userTokenPolicy.SecurityPolicyUri))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Gets the user identity token from an identity.
        /// </summary>
        private UserIdentityToken GetUserIdentityToken(UserIdentity identity, EndpointDescription endpoint, ICertificate serverCertificate, byte[] serverNonce, out SignatureData tokenSignature)
        {
            tokenSignature = null;
            UserTokenPolicy selectedPolicy = null;

            // use anonymous by default if no IdentityType is specified
            if (endpoint != null && endpoint.UserIdentityTokens != null)
            {
                // The first matching policy wins for every token type except UserName. For
                // UserName, every supported policy is compared and the strongest one is kept.
                foreach (UserTokenPolicy policy in endpoint.UserIdentityTokens)
                {
                    // look for AnonymousIdentityToken
                    if (identity == null && policy.TokenType == UserTokenType.Anonymous)
                    {
                        selectedPolicy = policy;
                        break;
                    }
                    // look for AnonymousIdentityToken
                    if (identity != null       && identity.IdentityType == UserIdentityType.Anonymous  && policy.TokenType == UserTokenType.Anonymous)
                    {
                        selectedPolicy = policy;
                        break;
                    }
                    // look for UserNameIdentityToken
                    if (identity != null && identity.IdentityType == UserIdentityType.UserName && policy.TokenType == UserTokenType.UserName)
                    {
                        // UserName policies whose security profile the local provider cannot
                        // create are skipped. They are never chosen.
                        if (IsSecurityPolicySupportedForUserNameToken(policy.SecurityPolicyUri, serverCertificate))
                        {
                            if (selectedPolicy == null)
                            {
                                selectedPolicy = policy;
                            }
                            else
                                //Check Any Security Profiles for UserName Credentials selection, and take the 
                                //profile with the best security to use. This is very important, as other credentials doesn't allow to encrypt a username at all.
                            {
                                if (IndicatesSecurityProfileBetterSecurity(policy.SecurityPolicyUri, selectedPolicy.SecurityPolicyUri))
                                {
                                    selectedPolicy = policy;
                                }
                            }
                        }
                    }
                    // look for X509 Certificate identity token
                    else if (identity != null && identity.IdentityType == UserIdentityType.Certificate && policy.TokenType == UserTokenType.Certificate)
                    {
                        selectedPolicy = policy;
                        break;
                    }
                    // look for XML based identity token
                    else if (identity != null && identity.IdentityType == UserIdentityType.XmlToken && policy.TokenType == UserTokenType.IssuedToken && identity.XmlTokenType == policy.IssuedTokenType)
                    {
                        selectedPolicy = policy;
                        break;
                    }
                }
            }

            // matching token policy found.
            if (selectedPolicy != null)
            {
                TraceBase<TraceClientModuleInfo>.Info("GetUserIdentityToken: TokenType={0} SecurityPolicyUri={1}", selectedPolicy.TokenType, selectedPolicy.SecurityPolicyUri);

                //Get security profile of UserToken
                string securityProfileOfUserToken = selectedPolicy.SecurityPolicyUri;
                // An empty token policy inherits the endpoint's security policy. That inherited
                // policy is what is used for encryption and signing below.
                if (endpoint != null && String.IsNullOrEmpty(securityProfileOfUserToken))
                {
                    //If userToken security profile is not set, the Endpoint profile is taken.
                    securityProfileOfUserToken = endpoint.SecurityPolicyUri;
                }

                string encryptionAlgorithm = null;

                // create an anonymous token.
                if (selectedPolicy.TokenType == UserTokenType.Anonymous)
                {
                    AnonymousIdentityToken token = new AnonymousIdentityToken();
                    token.PolicyId = selectedPolicy.PolicyId;
                    tokenSignature = new SignatureData();
                    return token;
                }

                else if (selectedPolicy.TokenType == UserTokenType.UserName)
                {
                    // create a user name token, encrypt the password.
                    UserNameIdentityToken token = new UserNameIdentityToken();
                    token.PolicyId = selectedPolicy.PolicyId;
                    token.UserName = identity.UserName;

                    token.DecryptedPassword = identity.Password;

                    if (serverCertificate != null)
                    {
                        TraceBase<TraceClientModuleInfo>.Info("Encrypting UserName: Certificate={0} Nonce={1} Policy={2}", serverCertificate.Thumbprint, (ByteString)serverNonce, securityProfileOfUserToken);
                        token.Encrypt(Application.SecurityProvider, serverCertificate, serverNonce, securityProfileOfUserToken);
                        encryptionAlgorithm = token.EncryptionAlgorithm;

                        // A null EncryptionAlgorithm after Encrypt means the policy did not
                        // encrypt the password. Sending goes on only if
                        // CheckAllowInsecureCredentials does not throw.
                        if (encryptionAlgorithm == null)
                        {
                            CheckAllowInsecureCredentials("The UserToken SecurityPolicy provided by the Server allows unencrypted passwords", null, serverNonce, StatusCodes.BadSecurityModeInsufficient);
                            TraceBase<TraceClientModuleInfo>.Error("Sending Plaintext UserName/Password because of security policy {0}!", securityProfileOfUserToken);
                        }
                        // Check random data in serverNonce which is used to set encryption keys
                        else if (serverNonce == null || serverNonce.Length < 32)
                        {
                            CheckAllowInsecureCredentials("The Server did not provide enough random data to use for encryption", token.EncryptionAlgorithm, serverNonce, StatusCodes.BadNonceInvalid);
                            TraceBase<TraceClientModuleInfo>.Error(StatusCodes.BadNonceInvalid, "The serverNonce is not valid for encrypting a password: {0}", serverNonce);
                        }
                    }
                    // No Server Certificate: Check UserNameToken for Profile None
                    else if (HasUserTokenWithUsernameAndPolicyNone(endpoint))
                    {
                        CheckAllowInsecureCredentials("The Server does not have a Certificate available for the selected Endpoint", token.EncryptionAlgorithm, serverNonce, StatusCodes.BadSecurityModeInsufficient);
                        TraceBase<TraceClientModuleInfo>.Error("Sending Plaintext UserName/Password!");
                        // Without a server certificate the password is sent as plain UTF-8 bytes.
                        // This happens only when the endpoint lists a UserName token with policy
                        // None and insecure credentials are permitted.
                        token.Password = TypeUtils.UTF8.GetBytes(token.DecryptedPassword);
                    }
                    // No Certificate AND No usernametoken in Profile none in Endpoint -> Throw Error
                    else
                    {
                        // With no certificate and no UserName/None token, there is no permitted
                        // way to send the password, so the connect attempt fails here.
                        throw new StatusException(StatusCodes.BadSecurityPolicyRejected,
                            "Cannot send user credentials over an insecure connection [The server does not provide a certificate which is required for encryption the password].");
                    }

                    // don't bother providing an user name token signature - the encryption cert is good enough.
                    tokenSignature = new SignatureData();
                    return token;
                }

                // create a certificate token - signing the server cert and nonce is necessary.
                else if (selectedPolicy.TokenType == UserTokenType.Certificate)
                {
                    if (identity.Certificate == null)
                    {
                        throw new StatusException(StatusCodes.BadConfigurationError,
                            "IdentityType.Certificate is selected, but Certificate is not set at the UserIdentity.");
                    }

                    X509IdentityToken token = new X509IdentityToken();
                    token.PolicyId = selectedPolicy.PolicyId;
                    token.Certificate = identity.Certificate;
                    // The raw certificate bytes are what is sent to the server. Certificate itself
                    // stays on the token object.
                    token.CertificateData = identity.Certificate.GetRawData(false);

                    if (serverCertificate != null)
                    {
                        // the signature is formed by combining the server certificate with the server nonce.
                        byte[] dataToSign = SecurityUtils.Concat(serverCertificate.GetRawData(false), serverNonce);
                        // The identity certificate signs the server certificate followed by the
                        // server nonce, which proves the client holds the private key.
                        tokenSignature = token.Sign(Application.SecurityProvider, dataToSign, securityProfileOfUserToken);
                    }
                    else
                    {
                        //The Security Token will not be set here.
                        tokenSignature = new SignatureData();
                    }

                    return token;
                }

                // create a xml based token - encrypt the token data if necessary.
                else if (selectedPolicy.TokenType == UserTokenType.IssuedToken)
                {
                    IssuedIdentityToken token = new IssuedIdentityToken();
                    token.PolicyId = selectedPolicy.PolicyId;
                    token.DecryptedTokenData = System.Text.Encoding.UTF8.GetBytes(identity.XmlToken);

                    if (serverCertificate != null)
                    {
                        TraceBase<TraceClientModuleInfo>.Info("Encrypting IssuedToken: Certificate={0} Nonce={1} Policy={2}", serverCertificate.Thumbprint, (ByteString)serverNonce, securityProfileOfUserToken);
                        token.Encrypt(Application.SecurityProvider, serverCertificate, serverNonce, securityProfileOfUserToken);
                        encryptionAlgorithm = token.EncryptionAlgorithm;

                        if (encryptionAlgorithm == null)
                        {
                            CheckAllowInsecureCredentials("The UserToken SecurityPolicy provided by the Server allows unencrypted passwords", token.EncryptionAlgorithm, serverNonce, StatusCodes.BadSecurityModeInsufficient);
                            TraceBase<TraceClientModuleInfo>.Error("Sending Plaintext UserName/Password because of security policy {0}!", securityProfileOfUserToken);
                        }
                        // Check random data in serverNonce which is used to set encryption keys
                        else if (serverNonce == null || serverNonce.Length < 32)
                        {
                            CheckAllowInsecureCredentials("The Server did not provide enough random data to use for encryption", token.EncryptionAlgorithm, serverNonce, StatusCodes.BadNonceInvalid);
                            TraceBase<TraceClientModuleInfo>.Error(StatusCodes.BadNonceInvalid, "The serverNonce is not valid for encrypting a password: {0}", serverNonce);
                        }
                    }
                    // No Server Certificate: Check UserNameToken for Profile None
                    else if (HasUserTokenWithUsernameAndPolicyNone(endpoint))
                    {
                        CheckAllowInsecureCredentials("The Server does not have a Certificate available for the selected Endpoint", token.EncryptionAlgorithm, serverNonce, StatusCodes.BadSecurityModeInsufficient);
                        TraceBase<TraceClientModuleInfo>.Error("Sending Plaintext IssuedToken!");
                        token.TokenData = token.DecryptedTokenData;
                    }
                    // No Certificate AND No usernametoken in Profile none in Endpoint -> Throw Error
                    else
                    {
                        throw new StatusException(StatusCodes.BadSecurityPolicyRejected,
                            "Cannot send user credentials over an insecure connection [The server does not provide a certificate which is required for encryption the IssuedToken].");
                    }

                    // don't bother providing an user name token signature - the encryption cert is good enough.
                    tokenSignature = new SignatureData();
                    return token;
                }
            }

            // This is reached when the endpoint lists no matching policy. An anonymous identity
            // still gets a token, but without a PolicyId.
            if ((identity == null) || (identity.IdentityType == UserIdentityType.Anonymous))
            {
                AnonymousIdentityToken token = new AnonymousIdentityToken();
                tokenSignature = new SignatureData();
                return token;
            }

            // Any non-anonymous identity without a matching endpoint policy ends here.
            throw new StatusException(StatusCodes.BadNotSupported, "The current endpoint does not support the specified user identity token.");
        }

        /// <summary>
        /// Checks if a security policy is supported for username tokens.
        /// </summary>
        /// <param name="securityPolicyUri">The security policy URI.</param>
        /// <param name="serverCertificate">The server certificate.</param>
        /// <returns>bool flag to indicate the state</returns>
        private bool IsSecurityPolicySupportedForUserNameToken(string securityPolicyUri, ICertificate serverCertificate)
        {
            // An empty URI means the token inherits the endpoint policy, so it is accepted without
            // probing.
            if (String.IsNullOrEmpty(securityPolicyUri) ) return true;

            try
            {
                // Creating a crypto provider is only used as a probe for whether the profile is
                // supported. The provider is disposed at once.
                var cryptoProvider = Application.SecurityProvider.CreateCryptoProvider(new CryptoProviderSettings() { SecurityProfileUri = securityPolicyUri });
                cryptoProvider.Dispose();
            }
            catch (Exception)
            {
                // SecurityProfile is not supported, or there was an error checking the Profile, so we return false;
                TraceBase<TraceStackModuleInfo>.Info("Ignoring UserIdentityToken with unsupported SecurityPolicyUri={0}", securityPolicyUri);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the two given security profiles to check if the first one has a better security level.
        /// If security levels are the same then the first one will be returned.
        /// </summary>
        private bool IndicatesSecurityProfileBetterSecurity(string securityProfileToCheck, string securityProfileToCheckAgainst)
        {
            // An empty current choice is always replaced, and an empty candidate never replaces a
            // set one.
            if (String.IsNullOrEmpty(securityProfileToCheckAgainst)) return true;
            if (String.IsNullOrEmpty(securityProfileToCheck)) return false;

            // The ranking is None < Basic128Rsa15 < Basic256 < Basic256Sha256 <
            // Aes128_Sha256_RsaOaep < Aes256_Sha256_RsaPss. Equal profiles return false, so the policy found first is
            // kept.
            switch (securityProfileToCheck)
            {
                case SecurityPolicies.None: { return false; }
                case SecurityPolicies.Basic128Rsa15:
                {
                    if (securityProfileToCheckAgainst == SecurityPolicies.None) return true;
                    break;
                }
                case SecurityPolicies.Basic256:
                {
                    if (securityProfileToCheckAgainst == SecurityPolicies.None || securityProfileToCheckAgainst == SecurityPolicies.Basic128Rsa15)
                        return true;
                    break;
                }
                case SecurityPolicies.Basic256Sha256:
                {
                    if (securityProfileToCheckAgainst == SecurityPolicies.None || securityProfileToCheckAgainst == SecurityPolicies.Basic128Rsa15 || securityProfileToCheckAgainst == SecurityPolicies.Basic256)
                        return true;
                    break;
                }
                case SecurityPolicies.Aes128_Sha256_RsaOaep:
                {
                    if (securityProfileToCheckAgainst == SecurityPolicies.None || securityProfileToCheckAgainst == SecurityPolicies.Basic128Rsa15 || securityProfileToCheckAgainst == SecurityPolicies.Basic256 || securityProfileToCheckAgainst == SecurityPolicies.Basic256Sha256)
                        return true;
                    break;
                }
                case SecurityPolicies.Aes256_Sha256_RsaPss:
                {
                    if (securityProfileToCheckAgainst == SecurityPolicies.None || securityProfileToCheckAgainst == SecurityPolicies.Basic128Rsa15 || securityProfileToCheckAgainst == SecurityPolicies.Basic256 || securityProfileToCheckAgainst == SecurityPolicies.Basic256Sha256 || securityProfileToCheckAgainst == SecurityPolicies.Aes128_Sha256_RsaOaep)
                        return true;
                    break;
                }
                // Unknown URIs never replace a policy already selected.
                default:
                {
                    break;
                }
            }

            return false;
        }

        /// <summary>
        /// Validates the certificate.
        /// </summary>
        /// <param name="certificate">The certificate.</param>
        /// <param name="chain">The potentially empty intermediate chain</param>
        /// <param name="applicationUri">The application URI.</param>
        /// <param name="endpointUrl">The endpoint URL.</param>
        /// <param name="checkOwnCertificate">if set to <c>true</c> [check our own certificate].</param>
        private void ValidateCertificate(ICertificate certificate, ICertificate[] chain, string applicationUri, string endpointUrl, bool checkOwnCertificate)
        {
            // Own-certificate checking needs the client certificate. Without it the check fails
            // before the server certificate is validated.
            if (checkOwnCertificate && Application.ApplicationCertificate == null)
            {
                throw new StatusException(StatusCodes.BadCertificateInvalid, "The client application does not have a certificate assigned. Secured connections are not possible.");
            }

            Application.CertificateValidator.Validate(certificate, chain, applicationUri, endpointUrl);
        }

        #endregion

        /// <summary>
        /// Checks the session state.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <exception cref="System.InvalidOperationException"></exception>
        protected void CheckSessionState(State state)
        {
            if (m_state != state)
            {
                throw new InvalidOperationException("The operation is not available because the session is in the '" + m_state + "' state.");
            }
        }

        #region Synchronized Timeouts Helper

        /// <summary>
        /// Just a Helper Method for internal usage
        /// </summary>
        private void AdaptWatchDogTimes()
        {
            // The watchdog cycle is capped at half the session timeout, so at least two reads fall
            // within each timeout. Example: a timeout of 10000 ms limits the cycle to 5000 ms. A
            // shorter cycle is left unchanged.
            if (WatchdogCycleTime > (RevicedSessionTimeout / 2))
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInfo) TraceBase<TraceClientModuleInfo>.Info("Overriding WatchdogCycleTime to {0}.", (UInt32)RevicedSessionTimeout / 2);
                WatchdogCycleTime = (UInt32)RevicedSessionTimeout / 2;
            }
        }
        
        #endregion
    }
}
