/*
 * Handles the server-object and server-configuration method calls of this ServerManager part:
 * listing a subscription's monitored items, changing or shutting down the server state, resending
 * data, and managing certificates (replacing the server certificate, creating signing requests,
 * listing rejected certificates). Every write to m_serverObject in this file happens under a lock
 * on that object, because timer callbacks on thread-pool threads also change it. Deferred work
 * runs on System.Threading.Timer callbacks: RequestServerStateChange arms a one-shot timer whose
 * OnShutdownComplete stops and optionally restarts the server, and ApplyChanges arms one whose
 * OnRestartListeners closes and recreates the transport listeners. UpdateCertificate and
 * CreateSigningRequest both resolve their target through GetCertificateGroup and keep the pending
 * certificate in m_newCertificate. UpdateCertificate reports ApplyChangesRequired, and
 * ApplyChanges is the method here that restarts the listeners.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using LocalizedText = NormeTra.UaBase.LocalizedText;
using EndpointConfiguration = NormeTra.UaSchema.EndpointConfiguration;
using NormeTra.UaServer.Model;
using ObjectIds = NormeTra.UaBase.ObjectIds;
using System.Xml.Serialization;
using System.Threading;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;


namespace NormeTra.UaServer
{
    public partial class ServerManager : 
    	IServerMethods,
    	IServerConfigurationMethods,
    	ITraceObjectMethods
    {
        #region Private Methods
        /// <summary>
        /// Builds per-operation diagnostics that run parallel to results, or returns null when none
        /// are needed. There are two null cases: the client asked for no operation-level
        /// diagnostics, or every result is Good. Otherwise entry ii is null for a Good result and a
        /// CreateDiagnostics value for a bad one. For example, results [Good, BadNodeIdUnknown,
        /// Good] give [null, info, null].
        /// </summary>
        private DiagnosticInfoCollection UpdateDiagnostics(RequestContext context, IList<StatusCode> results)
        {
            // Only the operation-level bits matter here, so a request that asks only for
            // service-level diagnostics still gets null back.
            if ((context.DiagnosticsMasks & (
                DiagnosticsMasks.OperationSymbolicId |
                DiagnosticsMasks.OperationLocalizedText |
                DiagnosticsMasks.OperationAdditionalInfo |
                DiagnosticsMasks.OperationInnerStatusCode |
                DiagnosticsMasks.OperationInnerDiagnostics)) == 0)
            {
                return null;
            }
            
            DiagnosticInfoCollection diagnostics = null;
            bool hasErrors = false;

            // A first pass only checks whether any result is non-Good, and it stops at the first
            // such result, so an all-Good batch never allocates a collection.
            for (int ii = 0; ii < results.Count; ii++)
            {
                if (results[ii] != StatusCodes.Good)
                {
                    hasErrors = true;
                    break;
                }
            }

            if (hasErrors)
            {
                diagnostics = new DiagnosticInfoCollection();

                // Adding a null placeholder first gives index ii an element, so the indexed
                // assignment below stays inside the list and the collection stays aligned
                // one-to-one with results.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    diagnostics.Add(null);

                    if (results[ii] != StatusCodes.Good)
                    {
                        diagnostics[ii] = CreateDiagnostics(context, results[ii]);
                    }
                }
            }

            // This is null when every result was Good, even when diagnostics were requested.
            return diagnostics;
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Returns the server and client handles of a subscription's monitored items, but only to
        /// the session that owns the subscription. The out arrays start as null, so any error
        /// return before the subscription is queried leaves them null.
        /// </summary>
        public StatusCode GetMonitoredItems(RequestContext context, ServerModel model, uint subscriptionId, out uint[] serverHandles, out uint[] clientHandles)
        {
            serverHandles = null;
            clientHandles = null;
            try
            {
              	// Any exception thrown by the lookup, for example for an unknown id, is caught
              	// below and turned into the returned status instead of escaping to the caller.
              	Subscription subscription = SubscriptionManager.GetSubscription(context, subscriptionId, false);
                
                // Ownership is decided by session identity alone: another session of the same user
                // is still refused with BadUserAccessDenied.
                if (subscription.SessionId != context.SessionId)
                {
                    return new StatusCode(StatusCodes.BadUserAccessDenied, "Only the owner of the subscription can call this method.");
                }

    			subscription.GetMonitoredItems(out serverHandles, out clientHandles); 
                return StatusCodes.Good;
            }
            catch (Exception e)
            {
                // The StatusCode is built from the exception, so its status and message reach the
                // client instead of a generic failure.
                return new StatusCode(e);
            }
        }

        /// <summary>
        /// Either applies the new state at once through ChangeServerState or, when Restart is set
        /// or State is Shutdown, publishes a pending shutdown and schedules it on timers. In the
        /// timer path the method returns Good before anything is stopped, and the real stop and
        /// restart happen later in OnShutdownComplete.
        /// </summary>
        public StatusCode RequestServerStateChange(
            RequestContext context,
            ServerModel model,

            ServerState State,
            DateTime EstimatedReturnTime,
            uint SecondsTillShutdown,
            LocalizedText Reason,
            bool Restart)
        {
            // Entry and exit traces are paired through the finally block, so the exit trace is
            // written even when argument validation throws.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.RequestServerStateChange");
            }

            try
            {
                // must be running, failed, no configuration, suspended, shutdown, test or communication fault.
                if (State < ServerState.Running || State > ServerState.CommunicationFault)
                {
                    // The range test relies on the enum order from Running through
                    // CommunicationFault. The method has no catch, so this exception propagates to
                    // the caller, and only the finally trace runs.
                    throw new MethodCallArgumentException("State", StatusCodes.BadOutOfRange);
                }
                
                // reset return time if server changing to running.
                if (State == ServerState.Running)
                {
                    // DateTime.MinValue is the "no return time" value, so a server going back to
                    // Running never advertises a stale return time.
                    EstimatedReturnTime = DateTime.MinValue;
                }
                
                // starts a timer to shutdown and/or restart the server.
                if (Restart || State == ServerState.Shutdown)
                {
                    // The flag is set before the timers are armed so that it already reflects the
                    // pending restart during the countdown.
                    IsRestartInProgress = Restart;

                    // The published state is Shutdown even when the requested State is, for
                    // example, Running with Restart set. The requested state travels in the timer
                    // data and is applied only after the restart.
                    lock (m_serverObject)
                    {
                        // update server state.
                    	m_serverObject.EstimatedReturnTime = EstimatedReturnTime;
                    	// During the countdown the server advertises no service, whatever state
                    	// was requested.
                    	m_serverObject.ServiceLevel = 0;
                        m_serverObject.ServerStatus.State = ServerState.Shutdown;
                        m_serverObject.ServerStatus.SecondsTillShutdown = SecondsTillShutdown;
                        m_serverObject.ServerStatus.ShutdownReason = Reason;
                    }
                    
                    // stop existing timers.
                    if (m_shutdownTimer != null)
                    {
                        // Disposing an earlier shutdown timer cancels any pending shutdown, so a
                        // new request replaces the old countdown instead of running next to it.
                        m_shutdownTimer.Dispose();
                        m_shutdownTimer = null;
                    }

                    lock (m_serverObject)
                    {
                        // This field is cleared under the same lock that
                        // OnSecondsTillShutDownUpdate holds when it disposes the field itself, so
                        // both places see a consistent value.
                        if (m_secondsTillShutDownTimer != null)
                        {
                            m_secondsTillShutDownTimer.Dispose();
                            m_secondsTillShutDownTimer = null;
                        }
                    }

                    // start timer to notify clients of shutdown.
                    m_shutdownTimer = new Timer(
                        OnShutdownComplete, 
                        new RequestServerStateChangeData() { Restart = Restart, State = State, EstimatedReturnTime = EstimatedReturnTime },
                        (int)SecondsTillShutdown * 1000, 
                        Timeout.Infinite);

					// start timer to indicate values for secondsTillShutDown changed.
					if (SecondsTillShutdown > 0)
					{
                        // The countdown fires after one second and then every second, and each
                        // tick lowers the published SecondsTillShutdown by one. With 5 seconds,
                        // clients see 5, 4, 3, 2, 1, 0, and the timer then disposes itself. With
                        // 0, no countdown is created.
                        m_secondsTillShutDownTimer = new Timer(
                            OnSecondsTillShutDownUpdate, 
                            null, 
                            1000,
                            1000);
                    }
                    // The shutdown timer above is one-shot (period Timeout.Infinite) with a due
                    // time of SecondsTillShutdown * 1000 ms, so 10 seconds gives 10000 ms. Good
                    // here only means the shutdown is scheduled.
                    return StatusCodes.Good;
                }
                
            	// Any other valid state is applied at once, and ChangeServerState derives the
            	// service level and clears the shutdown fields.
            	ChangeServerState(State, EstimatedReturnTime);
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.RequestServerStateChange");
                }
            }
        }

        /// <summary>
        /// Called when the shutdown time is completed.
        /// </summary>
        /// <param name="state">The state.</param>
        private void OnShutdownComplete(object state)
        {
            try
            {
                // The state object is the RequestServerStateChangeData captured when the timer was
                // created, so it carries the original Restart, State and EstimatedReturnTime even
                // if fields changed since.
                RequestServerStateChangeData data = (RequestServerStateChangeData)state;

				// The flag is set again from the captured request so that it matches this shutdown
				// while Stop and Start run.
				IsRestartInProgress = data.Restart;
                Stop();
                                                
                // restart or wait for external process to manage restart.
                if (data.Restart)
                {
                    // The same Application object is handed back to Start, so the restarted server
                    // keeps its configuration, including any certificate saved in the meantime.
                    Start(Application);

                    // After a restart, any requested state other than Shutdown is applied. For
                    // example, Restart with State Running ends in Running, with service level 255
                    // and an EstimatedReturnTime of DateTime.MinValue (reset earlier). A Shutdown
                    // request leaves whatever state Start set.
                    if (ServerState.Shutdown != data.State)
                    {
                        ChangeServerState(data.State, data.EstimatedReturnTime);
                    }
                }

				IsRestartInProgress = false;
            }
            catch (Exception e)
            {
                // Each inner exception of an AggregateException is logged on its own so that the
                // individual causes are recorded, and then the wrapper is logged with the summary
                // message.
                if (e is AggregateException ae)
                {
                    foreach(var inner in ae.InnerExceptions)
                    {
                        TraceBase<TraceServerModuleInfo>.Error(inner, String.Empty);
                    }
                }

                // The exception is logged and not rethrown because this runs as a timer callback,
                // and an unhandled exception on a thread-pool timer thread ends the process.
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error stopping server.");
            }
        }
        /// <summary>
        /// Runs once per second while a shutdown countdown is active. It lowers the published
        /// SecondsTillShutdown, and when the value reaches zero it disposes its own timer and
        /// clears the field.
        /// </summary>
        private void OnSecondsTillShutDownUpdate(object state)
        {
            // This takes the same lock as RequestServerStateChange and ChangeServerState, so a
            // tick never interleaves with a state change or with a new countdown being armed.
            lock (m_serverObject)
            {
                // The guard keeps the unsigned value from wrapping: decrementing 0 would give
                // uint.MaxValue.
                if (m_serverObject.ServerStatus.SecondsTillShutdown > 0)
                {
                    m_serverObject.ServerStatus.SecondsTillShutdown--;
                }

                // The null check covers a timer that RequestServerStateChange has already disposed
                // and cleared. A late tick then only sees zero and does nothing more.
                if (m_serverObject.ServerStatus.SecondsTillShutdown == 0 && m_secondsTillShutDownTimer != null)
                {
                    m_secondsTillShutDownTimer.Dispose();
                    m_secondsTillShutDownTimer = null;
                }
            }
        }

        /// <summary>
        /// Changes the server state and estimated return time.
        /// And sets the service level accordingly
        /// </summary>
        /// <param name="state">The state.</param>
        /// <param name="estimatedReturnTime">The estimated return time.</param>
        protected virtual StatusCode ChangeServerState(ServerState state, DateTime estimatedReturnTime)
        {
            // The whole update runs under the server-object lock, so readers never see a new State
            // paired with an old ServiceLevel or a leftover shutdown reason.
            lock (m_serverObject)
            {
                // Shutdown and any state not listed keep the current ServiceLevel. During a
                // scheduled shutdown that is the 0 set by RequestServerStateChange.
                switch (state)
                {
                    case ServerState.Failed:
                    case ServerState.NoConfiguration:
                    case ServerState.Suspended:
                    case ServerState.CommunicationFault:
                    {
                        // States in which the server cannot serve clients advertise the lowest
                        // service level.
                        m_serverObject.ServiceLevel = 0;
                        break;
                    }
                    case ServerState.Running:
                    case ServerState.Test:
                    {
                        // Running and Test advertise the highest service level, 255.
                        m_serverObject.ServiceLevel = 255;
                        break;
                    }
                }

                m_serverObject.EstimatedReturnTime = estimatedReturnTime;
                m_serverObject.ServerStatus.State = state;
                // Countdown and reason only mean something while a shutdown is pending, so any
                // direct state change clears both.
                m_serverObject.ServerStatus.SecondsTillShutdown = 0;
                m_serverObject.ServerStatus.ShutdownReason = LocalizedText.Null;
            }

            // There is no failure path here, so callers always receive Good.
            return StatusCodes.Good;
        }

        /// <summary>
        /// Delegates to the subscription manager without a try/catch, unlike GetMonitoredItems. Any
        /// exception, for example for an unknown subscription, propagates to the caller instead of
        /// becoming a status.
        /// </summary>
        public StatusCode ResendData(RequestContext context, ServerModel model, uint subscriptionId)
        {
            SubscriptionManager.ResendData(context, subscriptionId);
            return StatusCodes.Good;
        }

        public StatusCode SetSubscriptionDurable(
            RequestContext context,
            ServerModel model,

            uint subscriptionId,
            uint lifetimeInHours,
            out uint revisedLifetimeInHours)
        {
              revisedLifetimeInHours = 0;    
              
              return StatusCodes.BadNotImplemented;
        }

        /// <summary>
        /// Applies any changes to the server configuration.
        /// </summary>
        /// <returns>Any error.</returns>
		public virtual StatusCode ApplyChanges(RequestContext context, ServerConfigurationModel model)
        {
            // ApplyChanges only schedules the listener restart. The transport listeners are closed
            // and recreated on a timer thread one second after this method has returned Good.
            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.ApplyChanges");
            }

            try
            {
                // assign a timer to restart the transport listeners.
                m_shutdownTimer = new Timer(OnRestartListeners, null, 1000, Timeout.Infinite);
                // The timer is one-shot (period Timeout.Infinite), and OnRestartListeners disposes
                // it and clears m_shutdownTimer when it fires.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.ApplyChanges");
                }
            }
        }

        /// <summary>
        /// Called when the RestartListeners timer expires.
        /// </summary>
        /// <param name="state"></param>
        private void OnRestartListeners(object state)
        {
            // Runs on the timer thread armed by ApplyChanges, wrapped in program-flow traces that
            // the finally block closes.
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.OnRestartListeners");
            }

            try
            {
                // The one-shot timer has already fired, so it is disposed and the field cleared
                // before the restart begins.
                m_shutdownTimer?.Dispose();      
                m_shutdownTimer = null;       

                RestartTransportListeners();
            }
            catch (Exception e)
            {
                // Errors are logged and not rethrown because an unhandled exception in a timer
                // callback would end the process.
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error restarting listeners.");
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.OnRestartListeners");
                }
            }
        }

        /// <summary>
        /// Stops and starts all listeners.
        /// </summary>
        public virtual void RestartTransportListeners()
        {
            // Closes and disposes every current listener and then calls CreateListener to build
            // new ones from Application. It can be called directly or from OnRestartListeners
            // after ApplyChanges.
            if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerModuleInfo>.ProgramFlow("=> ServerManager.RestartTransportListeners");
            }

            try
            {
                // stop existing listeners.
                var listeners = m_listeners;

                // A null list means no listeners exist, so the code goes straight to creating
                // them.
                if (listeners != null)
                {
                    for (int ii = 0; ii < listeners.Count; ii++)
                    {
                        try
                        {
                            // Each listener is closed and then disposed through IDisposable. A
                            // failure on one listener is caught inside the loop, so the remaining
                            // listeners are still closed.
                            listeners[ii].Close();
                            ((IDisposable)listeners[ii]).Dispose();
                        }
                        catch (Exception e)
                        {
                            // The log entry includes the listener's runtime type name, which tells
                            // apart failures from different transport kinds.
                            TraceBase<TraceStackModuleInfo>.Error(e, "Unexpected error closing a listener. {0}", listeners[ii].GetType().FullName);
                        }
                    }

                    // The same list instance is emptied, so no closed listener stays in
                    // m_listeners when the new ones are created.
                    listeners.Clear();
                }

                // start new listeners.
                CreateListener(Application);
            }
            catch (Exception e)
            {
                // Failures, including those from CreateListener, are logged and not thrown, so
                // callers of this method get no error signal.
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error restarting listeners.");
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerModuleInfo>.ProgramFlow("<= ServerManager.RestartTransportListeners");
                }
            }
        }

        /// <summary>
        /// Called when a client invokes the restart method.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="error"></param>
        private void OnRestart(object state, StatusCode error)
        {
            try
            {
                // Uses the three-argument Stop overload with a fixed reason text. Failures are
                // only logged because this runs as a callback.
                Stop(5, (LocalizedText)"Server restarted by client.", true);
            }
            catch (Exception e)
            {
                TraceBase<TraceServerModuleInfo>.Error(e, "Unexpected error restarting server.");
            }
        }

        /// <summary>
        /// Checks that the new certificate matches the old certificate.
        /// </summary>
        /// <param name="oldCertificate">The old certificate</param>
        /// <param name="newCertificate">The new certificate.</param>
        private void CheckCertificateContent(ICertificate oldCertificate, ICertificate newCertificate)
        {
            // check certificate if specified.
            if (!SecurityUtils.CompareDistinguishedName(oldCertificate.Subject, newCertificate.Subject))
            {
                // check if new cert has a common name.
                if (!SecurityUtils.TryGetCommonName(SecurityUtils.ParseDistinguishedName(newCertificate.SubjectName), out _))
                {
                    // A certificate may change its subject only if the new subject still has a
                    // Common Name. Without one, the replacement is rejected with
                    // BadCertificateInvalid.
                    throw new StatusException(StatusCodes.BadCertificateInvalid, "Certificates SubjectName does not have a CommonName");
                }

                // An accepted subject change is only reported in the info trace. It does not stop
                // the update.
                if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
                {
                    TraceBase<TraceServerModuleInfo>.Info("Certificate has new SubjectName. " + newCertificate.SubjectName);
                }
            }

            // This is a plain C# string comparison, so it is ordinal and case-sensitive, and it
            // runs even when the subjects match. A URI that differs only in letter case is
            // rejected.
            if (oldCertificate.ApplicationUri != newCertificate.ApplicationUri)
            {
                throw new StatusException(StatusCodes.BadCertificateInvalid, "The ApplicationUri of the new certificate is not correct");
            }
        }

        /// <summary>
        /// Updates the server certificate
        /// </summary>
        public virtual StatusCode UpdateCertificate(
            RequestContext context,
            ServerConfigurationModel model,

            NodeId CertificateGroupId,
            NodeId CertificateTypeId,
            byte[] Certificate,
            byte[][] IssuerCertificates,
            string PrivateKeyFormat,
            byte[] PrivateKey,
            out bool ApplyChangesRequired)
        {
            // Set false first, so every error return, thrown or returned, reports that no listener
            // restart is needed. It becomes true only at the end of the try block.
            ApplyChangesRequired = false;

            try
            {
                // The entry trace sits inside the try, so the exit trace in finally always has a
                // matching entry.
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.UpdateCertificate");
                }
                
                // check for default argument.
                if (NodeId.IsNull(CertificateGroupId))
                {
                    // A null group id selects the server's default application certificate group.
                    CertificateGroupId = ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup;
                }

                CertificateGroupModel group;
                CertificateGroup.CertificateType certificateType;

                // GetCertificateGroup reports an unknown group or a disallowed type by throwing
                // MethodCallArgumentException, which the catch below turns into the returned
                // status.
                var error = GetCertificateGroup(CertificateGroupId, CertificateTypeId, out group, out certificateType);

                if (error.IsBad())
                {
                    return error;
                }

                // load any old certificate.
                ICertificate oldCertificate = null;

                // The store is opened only to read the current certificate. A null Thumbprint
                // means no certificate is configured yet, and oldCertificate then stays null.
                using (ICertificateStore store = SecurityUtils.CreateStore(context.SecurityProvider, certificateType.StorePath, false, false))
                {
                    if (certificateType.Thumbprint != null)
                    {
                        oldCertificate = store.Find(certificateType.Thumbprint, true);
                    }
                }

                // apply the new certificate.
                if (PrivateKey != null && PrivateKey.Length > 0)
                {
                    // check private key format.
                    if (PrivateKeyFormat != "PFX")
                    {
                        // Only the exact string "PFX" is accepted: "pfx" or a null format fails.
                        // In this branch the new certificate is built from the PFX bytes alone.
                        throw new MethodCallArgumentException("PrivateKeyFormat", "The private key must be in PFX format.");
                    }

                    // The PFX is opened with an empty password.
                    Certificate newCertificate = new Certificate(PrivateKey, String.Empty);

                    // Content checks need a previous certificate, so the first certificate ever
                    // installed is accepted without subject or URI comparison.
                    if (oldCertificate != null)
                    {
                        CheckCertificateContent(oldCertificate, newCertificate);
                    }

                    m_newCertificate = newCertificate;
                }
                else
                {
                    // Without a private key, the existing certificate is the only source of a key,
                    // so there must already be one.
                    if (oldCertificate == null)
                    {
                        throw new MethodCallArgumentException("CertificateTypeId", "No existing certificate. A private key must be supplied.");
                    }

                    // The certificate bytes here carry only the public certificate. The private
                    // key is attached below from the old certificate.
                    ICertificate newCertificate = SecurityUtils.LoadCertificate(Certificate, false);

                    // Subject and ApplicationUri are checked before any key work, so a certificate
                    // for another application fails with BadCertificateInvalid.
                    CheckCertificateContent(oldCertificate, newCertificate);

                    m_newCertificate = newCertificate;

                    // check that a private key exists.
                    ICertificate privateKey = oldCertificate;

                    // ExportParameters(false) exports only the public parts, which is all that is
                    // needed to tell whether both certificates were issued for the same key pair.
                    var newPublicKey = PlatformUtils.GetPublicKey(m_newCertificate).ExportParameters(false);
                    var oldPublicKey = PlatformUtils.GetPublicKey(oldCertificate).ExportParameters(false);

                    // RSAParameters holds arrays, so the keys are compared by their contents.
                    if (privateKey != null && !(TypeUtils.IsEqual(newPublicKey.Modulus, oldPublicKey.Modulus) && TypeUtils.IsEqual(newPublicKey.Exponent, oldPublicKey.Exponent)))
                    {
                        // Different keys mean the old certificate's private key cannot be used
                        // with the new certificate.
                        privateKey = null;
                    }

                    if (privateKey == null)
                    {
                        // This failure is returned directly and not thrown. m_newCertificate
                        // already holds the new public certificate, but nothing has been written
                        // to the store.
                        return new StatusCode(StatusCodes.BadSecurityChecksFailed, "Cannot find private key matching the new certificate.");
                    }

                    // apply the private key to the new certificate.
                    using (ICertificateFactory factory = SecurityProvider.CreateCertificateFactory())
                    {
                        // The factory combines the new certificate with the old certificate's
                        // private key, and its result replaces m_newCertificate, so the
                        // key-bearing certificate is what gets saved.
                        m_newCertificate = factory.UpdateCertificate(m_newCertificate, privateKey);
                    }
                }

                // save the new certificate.
                using (ICertificateStore store = SecurityUtils.CreateStore(context.SecurityProvider, certificateType.StorePath, false, false))
                {
                    // The old entry is removed by its thumbprint before the new certificate is
                    // added and before Thumbprint is overwritten below, so the store keeps one
                    // certificate for this type.
                    if (certificateType.Thumbprint != null)
                    {
                        store.Remove(certificateType.Thumbprint);
                    }

                    store.Add(m_newCertificate, true, true, null);

                    // The configured thumbprint now points at the new certificate.
                    // Application.SaveConfiguration later persists this change.
                    certificateType.Thumbprint = m_newCertificate.Thumbprint;
                }

                // save any issuers.
                if (IssuerCertificates != null && IssuerCertificates.Length > 0)
                {
                    // Each issuer certificate is handled on its own, and trusted and issuers
                    // stores are opened again for each one.
                    foreach (var issuerCertificateData in IssuerCertificates)
                    {
                        var newCertificate = new Certificate(issuerCertificateData, true);

                        // no expansion of variables.
                        using (ICertificateStore store = SecurityUtils.CreateStore(context.SecurityProvider, group.Group.TrustedStoreLocation, false, false))
                        {
                            // An issuer already present in the trusted store is not copied into
                            // the issuers store, so a trusted CA is not stored twice.
                            var issuer = store.Find(newCertificate.Thumbprint, false);

                            if (issuer == null)
                            {
                                // no expansion of variables.
                                using (ICertificateStore issuersStore = SecurityUtils.CreateStore(context.SecurityProvider, group.Group.IssuersStoreLocation, false, false))
                                {
                                    // The Add call here passes false as its third argument, where
                                    // the server-certificate Add above passes true.
                                    issuersStore.Add(newCertificate, true, false, null);
                                }
                            }
                        }
                    }
                }
                
                // activate new server certificate.
                Application.ChangeCertificate(oldCertificate, m_newCertificate);

                // save configuration.
                Application.SaveConfiguration(true);
                
                // request restart of the transport listeners.
                ApplyChangesRequired = true;
            }
            catch (Exception e)
            {
                // Any exception, including argument errors from the helpers, becomes the returned
                // status. ApplyChangesRequired stays false, and store changes made before the
                // exception stay in place.
                return new StatusCode(e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.UpdateCertificate");
                }
            }

            // Reached only when the try block finished, which means the new certificate is active,
            // the configuration is saved and ApplyChangesRequired is true.
            return StatusCodes.Good;
        }

        /// <summary>
        /// Gets the certificate group and type.
        /// </summary>
        /// <param name="CertificateGroupId">The certificate group id.</param>
        /// <param name="CertificateTypeId">The certificate type id.</param>
        /// <param name="group">The group.</param>
        /// <param name="certificateType">Type of the certificate.</param>
        /// <returns></returns>
        private StatusCode GetCertificateGroup(
            NodeId CertificateGroupId, 
            NodeId CertificateTypeId, 
            out CertificateGroupModel group,
            out CertificateGroup.CertificateType certificateType)
        {
            // group is set by TryGetValue and certificateType by the search below, so both out
            // values are defined on every non-throwing return.
            certificateType = null;

            // m_lock guards m_certificateGroups, so the lookup and the type search see one
            // consistent group.
            lock (m_lock)
            {
                // find the certificate group.
                if (!m_certificateGroups.TryGetValue(CertificateGroupId, out group))
                {
                    // Unknown groups are reported by throwing and not by a Bad status, so callers
                    // must catch.
                    throw new MethodCallArgumentException("CertificateGroupId", "The CertificateGroup is not supported by the Server.");
                }

                // use default certificate type id.
                if (NodeId.IsNull(CertificateTypeId))
                {
                    // A null type id falls back to the group's first configured type. If the group
                    // has no types, the id stays null and the search below finds nothing.
                    if (group.CertificateTypes != null && group.CertificateTypes.Length > 0)
                    {
                        CertificateTypeId = group.CertificateTypes[0];
                    }
                }

                // find the certificate type.
                for (int ii = 0; ii < group.CertificateTypes.Length; ii++)
                {
                    // The two CertificateTypes arrays are used with the same index: the model's
                    // array holds type ids and group.Group's array holds the matching entries. The
                    // first configured type for which IsTypeOf(requested, configured) holds wins.
                    if (TypeManager.IsTypeOf(CertificateTypeId, group.CertificateTypes[ii]))
                    {
                        certificateType = group.Group.CertificateTypes[ii];
                        break;
                    }
                }

                // handle Application and Https types specially.
                if (certificateType == null)
                {
                    // When the generic application or HTTPS base type is requested, the relation
                    // is tested the other way round, and only against the first configured type.
                    // That first type is chosen if it is of the requested base type.
                    if (CertificateTypeId == ObjectTypeIds.ApplicationCertificateType || CertificateTypeId == ObjectTypeIds.HttpsCertificateType)
                    {
                        if (TypeManager.IsTypeOf(group.CertificateTypes[0], CertificateTypeId))
                        {
                            certificateType = group.Group.CertificateTypes[0];
                        }
                    }
                }

                if (certificateType == null)
                {
                    // Throws when neither the direct search nor the base-type fallback matched.
                    throw new MethodCallArgumentException("CertificateTypeId", "The Id is not allowed by the CertificateGroup.");
                }
            }

            // Good is the only value returned. Every failure leaves through an exception.
            return StatusCodes.Good;
        }

        /// <summary>
        /// Creates a certificate signing request.
        /// </summary>
        public virtual StatusCode CreateSigningRequest(
            RequestContext context,
            ServerConfigurationModel model,

            NodeId CertificateGroupId,
            NodeId CertificateTypeId,
            string SubjectName,
            bool RegeneratePrivateKey,
            byte[] Nonce,
            out byte[] CertificateRequest)
        { 
            // The request stays null on any failure, because it is assigned only as the last step
            // of the try block.
            CertificateRequest = null;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.CreateSigningRequest");
            }

            try
            { 
                // check for default argument.
                if (NodeId.IsNull(CertificateGroupId))
                {
                    // As in UpdateCertificate, a null group id selects the default application
                    // group.
                    CertificateGroupId = ObjectIds.ServerConfiguration_CertificateGroups_DefaultApplicationGroup;
                }

                CertificateGroupModel group;
                CertificateGroup.CertificateType certificateType;

                // Lookup failures arrive as exceptions, which the catch below turns into the
                // returned status.
                var error = GetCertificateGroup(CertificateGroupId, CertificateTypeId, out group, out certificateType);

                if (error.IsBad())
                {
                    return error;
                }

                // use the common name in the supplied certificate type if no name was provided.
                if (String.IsNullOrEmpty(SubjectName))
                {
                    // An empty SubjectName falls back to the configured subject of the certificate
                    // type. A supplied name must contain a Common Name, or the call fails with
                    // BadInvalidArgument.
                    SubjectName = certificateType.SubjectName; 
                }
                else
                {
                    // check if the subject name has a common name.
                    if (!SecurityUtils.TryGetCommonName(SecurityUtils.ParseDistinguishedName(SubjectName), out _))
                    {
                        // force a bad request.
                        throw new StatusException(StatusCodes.BadInvalidArgument, "SubjectName does not have a Common Name");
                    }
                }
                                
                // load an existing certificate.
                m_newCertificate = null;
                // certificate ends up holding either the stored certificate or a freshly generated
                // one. m_newCertificate is set only when a new key pair is generated and stays
                // null when the stored key is reused.
                ICertificate certificate = null;

                // The certificate is looked up by both the configured subject name and the
                // thumbprint, so a missing certificate forces key generation below.
                using (ICertificateStore store = SecurityUtils.CreateStore(context.SecurityProvider, certificateType.StorePath, false, false))
                {
                    // load an existing certificate.
                    certificate = store.Find(certificateType.SubjectName, certificateType.Thumbprint, true, null);

                    // update the new certificate name
                    if (certificate == null || RegeneratePrivateKey)
                    {
                        // Fallback order for the subject: the supplied name, then the type's
                        // configured SubjectName, then the existing certificate's subject. The
                        // last step matters only when the first two are empty.
                        if (String.IsNullOrEmpty(SubjectName))
                        {
                            SubjectName = certificateType.SubjectName;

                            if (String.IsNullOrEmpty(SubjectName) && certificate != null)
                            {
                                SubjectName = certificate.SubjectName;
                            }
                        }
                    }

                    // set the subject name if nothing was provided.
                    if (String.IsNullOrEmpty(SubjectName) && certificate != null)
                    {
                        // The same final fallback applies when the existing certificate and its
                        // key are kept.
                        SubjectName = certificate.SubjectName;
                    }

                    // create a certificate signing request using the provided name.
                    if (certificate == null || RegeneratePrivateKey)
                    {
                        // create a self signed replacement for the holder.
                        var createSettings = new CreateCertificateSettings()
                        {
                            ApplicationUri = Application.ApplicationUri,
                            SubjectName = SubjectName,
                            DomainNames = certificateType.Domains,
                            KeySize = SecurityUtils.GetPublicKeySize(certificateType.PublicKeyAlgorithm),
                            HashSizeInBits = SecurityUtils.GetHashSize(certificateType.HashAlgorithm),
                            LifetimeInMonths = 1,
                        };

                        // The temporary directory is the absolute trusted-store path with
                        // "\temporary" appended. SuppressExceptions makes path resolution report
                        // no exceptions.
                        string tempPath = FilePathUtils.GetAbsoluteDirectoryPath(group.Group.TrustedStoreLocation, new FilePathSettings() { SuppressExceptions = true }) + @"\temporary";

                        using (ICertificateFactory factory = SecurityProvider.CreateCertificateFactory())
                        {
                            // The self-signed holder lives for one month and uses the key size and
                            // hash size derived from the type's configured algorithms. It only
                            // carries the new key pair into the request.
                            m_newCertificate = certificate = factory.CreateCertificate(tempPath, createSettings);
                        }

                        // no expansion of variables.
                        using (ICertificateStore temporaryStore = SecurityUtils.CreateStore(context.SecurityProvider, m_newCertificate.StorePath, false, false))
                        {
                            // The holder's copy in the temporary store is removed right after
                            // creation. The in-memory certificate object is what the request is
                            // built from.
                            temporaryStore.Remove(m_newCertificate.Thumbprint);
                        }
                    }
                }

                // X509Certificate2.Export with X509ContentType.Pfx needs an exportable private
                // key. If the key cannot be exported, the thrown CryptographicException is caught
                // below and returned as the status.
                var keyPair = new CertificateKeyPair()
                {
                    Certificate = certificate,
                    PrivateKey = certificate.InternalCertificate.Export(X509ContentType.Pfx),
                    PrivateKeyFormat = "PFX"
                };

                // create the signing request.
                var createRequestSettings = new CreateRequestSettings()
                {
                    SubjectName = SubjectName,
                    ApplicationUri = certificate.ApplicationUri,
                    DomainNames = new List<string>(certificate.DomainNames),
                    HashSizeInBits = SecurityUtils.GetHashSize(certificateType.HashAlgorithm),
                    LifetimeInMonths = 1,
                };

                // The request bytes come from the key pair and settings. The SubjectName used here
                // may differ from the certificate's own subject when a new name was supplied.
                using (ICertificateFactory factory = SecurityProvider.CreateCertificateFactory())
                {
                    CertificateRequest = factory.CreateCertificateRequest(keyPair, createRequestSettings);
                }
            }
            catch (Exception e)
            {
                // Exceptions, including the Common Name check and store errors, become the
                // returned status, and CertificateRequest stays null.
                return new StatusCode(e);
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.CreateSigningRequest");
                }
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Returns the list of certificates that have been rejected by the server.
        /// </summary>
        /// <returns>Any error.</returns>
        public virtual StatusCode GetRejectedList(RequestContext context, ServerConfigurationModel model, out byte[][] certificates)
        {
            // Null until the try block succeeds. With a rejected store that is null or empty the
            // caller gets an empty array, not null.
            certificates = null;

            if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceServerModuleInfo>.InterfaceCall("=> ServerManager.GetRejectedList");
            }

            try
            {
                // fetch all the rejected certificates.
                List<byte[]> rejectedCertificates = new List<byte[]>();

                // Without a rejected store the result is an empty array.
                if (Application.RejectedStore != null)
                {
                    foreach (ICertificate rejectedCertificate in Application.RejectedStore)
                    {
                        // Each rejected certificate adds one raw byte array, in the order the
                        // store enumerates them.
                        rejectedCertificates.Add(rejectedCertificate.GetRawData(false));
                    }
                }

                certificates = rejectedCertificates.ToArray();
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceServerModuleInfo>.InterfaceCall("<= ServerManager.GetRejectedList");
                }
            }
        }

        /// <summary>
        /// Removes the acceptance from all certificate validators that belong to the application's endpoints.
        /// </summary>
        private void RemoveAcceptanceFromCertificateValidatorsIfRequired(string thumbprint, CertificateGroup group)
        {
            // Chooses which validator forgets a thumbprint. The first endpoint whose trusted store
            // equals the group's store and that has its own validator receives the removal, and
            // the method stops there. If there is no such endpoint, the application's default
            // validator is used.
            if (Application.Endpoints != null)
            {
                foreach (var endpoint in Application.Endpoints)
                {
                    // Endpoints whose UserData is not an EndpointConfiguration are skipped.
                    var configuration = endpoint.UserData as EndpointConfiguration;

                    if (configuration != null)
                    {
                        if (configuration.TrustedCertificateStore == group.TrustedStoreLocation)
                        {
                            // remove from certificate verifier if endpoint uses a non-default verifier
                            if (configuration.CertificateValidator != null)
                            {
                                configuration.CertificateValidator.RemoveAcceptance(thumbprint);
                                // Only the first matching endpoint validator is updated. In this
                                // case the default validator is left untouched.
                                return;
                            }
                        }
                    }
                }
            }

            // remove from default verifier which all endpoint use in this case
            Application.CertificateValidator.RemoveAcceptance(thumbprint);
        }

        /// <summary>
        /// Removes all acceptances from all certificate validators that belong to the application's endpoints.
        /// </summary>
        private void RemoveAllAcceptancesFromCertificateValidatorsIfRequired(CertificateGroup group)
        {
            // Uses the same selection as RemoveAcceptanceFromCertificateValidatorsIfRequired, but
            // clears every acceptance of the chosen validator instead of a single thumbprint.
            if (Application.Endpoints != null)
            {
                foreach (var endpoint in Application.Endpoints)
                {
                    var configuration = endpoint.UserData as EndpointConfiguration;

                    if (configuration != null)
                    {
                        // Store locations are compared as plain strings, so two spellings of the
                        // same path do not match.
                        if (configuration.TrustedCertificateStore == group.TrustedStoreLocation)
                        {
                            // remove from certificate verifier if endpoint uses a non-default verifier
                            if (configuration.CertificateValidator != null)
                            {
                                configuration.CertificateValidator.RemoveAll();
                                // Returning here means the default validator keeps its acceptances
                                // when an endpoint-specific validator was cleared.
                                return;
                            }
                        }
                    }
                }
            }

            // remove from default verifier which all endpoint use in this case
            Application.CertificateValidator.RemoveAll();
        }

        #endregion
    }
}
