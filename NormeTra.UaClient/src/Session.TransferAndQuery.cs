/*
 * Transfers subscriptions between sessions and runs address-space queries, each as a Begin/End
 * pair around an async result object. A Begin method checks its input and the session state,
 * stores its working data on the async result, and passes that result as the state object of a
 * lower-level request on m_session. A completion callback reads the response, checks that
 * m_session is still the same object the request went to, enriches non-Good status codes with
 * diagnostics, and then completes or faults the result. The End method waits on that result and
 * unpacks it, and the synchronous overloads just call Begin and then End. Transfer takes one of
 * three routes: a chunked chain limited by MaxOperationsPerRequest, an automatic route after
 * reconnect that recreates failed subscriptions (possibly later, through the timer held in
 * m_recreateSubscriptionsTimer), and a public route that moves accepted subscriptions into
 * m_subscriptions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    /// <summary>
    /// An object responsible for sending service requests to the server.
    /// Uses a SecureChannel if required and manages the corresponding Session.
    /// </summary>
    public partial class Session : IDisposable, IMapperContext
    {
        #region Subscription handling

        /// <summary>
        /// Completes an asynchronous TransferSubscriptions operation that returns information on multiple subscriptions.
        /// It is used when too many subscriptions should be transferred.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        /// <exception cref="ServiceResultException">Thrown if the operation fails.</exception>
        public List<TransferResult> EndInternalTransferSubscriptions(IAsyncResult result)
        {
            // Entry and exit are traced only when interface-call tracing is enabled, so the string
            // formatting costs nothing otherwise; the finally block logs the exit even when
            // waiting or the cast throws.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndTransferSubscriptions(SessionId={0})", m_sessionId);
            }
            try
            {
                // Waits on the result object, which the chunk callbacks finish through
                // OperationCompleted or Fault.
                AsyncResultBase.WaitForComplete((AsyncResultBase)result);

                // The cast throws InvalidCastException if the result came from a different Begin
                // method. Results holds the TransferResult of every chunk, appended in request
                // order.
                TransferSubscriptionsAsyncResult asyncResult = (TransferSubscriptionsAsyncResult)result;
                return asyncResult.Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndTransferSubscriptions");
                }
            }
        }
        
        /// <summary>
        /// Transfer the provided subscriptions initiating.It is used when too many subscriptions should be transferred.
        /// </summary>
        private void BeginInternalTransferSubscriptions(TransferSubscriptionsAsyncResult ar)
        {

            // Runs once per chunk: first from the code that starts the chunked transfer, then from
            // OnTransferSubscriptionsComplete for each chunk after it.
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginInternalTransferSubscriptions(SessionId={0})", m_sessionId);
            }
            try
            {
                // Every chunk reuses the same collection, so it is emptied first. CurrentIndex
                // persists across chunks and points at the first subscription id that has not been
                // sent yet.
                ar.CurrentSubscriptionsToTransfer.Clear();
                // Worked example: with 250 ids and MaxOperationsPerRequest 100, the first call
                // takes indexes 0–99 and leaves CurrentIndex at 100, the second takes 100–199, and
                // the third takes 200–249. A limit of zero or less means no limit, so all
                // remaining ids go into one request.
                for (int i = ar.CurrentIndex; i < ar.SubscriptionsToTransfer.Count; i++)
                {
                    if ((ar.RequestSettings.MaxOperationsPerRequest > 0) &&
                        (ar.CurrentSubscriptionsToTransfer.Count >= ar.RequestSettings.MaxOperationsPerRequest))
                    {
                        break;
                    }

                    ar.CurrentSubscriptionsToTransfer.Add(ar.SubscriptionsToTransfer[i]);
                    // CurrentIndex advances only for ids that were actually added, so after the
                    // break it already names the first id of the next chunk.
                    ar.CurrentIndex++;
                }

                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    // The logged range is worked out after the loop: first index = CurrentIndex
                    // minus chunk size, last index = CurrentIndex minus 1. For the second chunk in
                    // the example above that is 100 - 199.
                    TraceBase<TraceClientModuleInfo>.Data("-- Transfer {0} subscriptions [{1} - {2}]", ar.CurrentSubscriptionsToTransfer.Count, ar.CurrentIndex - ar.CurrentSubscriptionsToTransfer.Count, ar.CurrentIndex - 1);
                }

                // The async result itself is the state object, so OnTransferSubscriptionsComplete
                // can recover it and either send the next chunk or finish. The request goes
                // through ar.Session, the session captured when the operation started, not the
                // current m_session.
                ar.Session.BeginTransferSubscriptions(
                    requestHeader,
                    ar.CurrentSubscriptionsToTransfer,
                    ar.SendInitialValues,
                    OnTransferSubscriptionsComplete,
                    ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginInternalTransferSubscriptions");
                }
            }
        }

        /// <summary>
        /// Handles a TransferSubscriptions chunk complete event.
        /// </summary>
        private void OnTransferSubscriptionsComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnTransferSubscriptionsComplete(SessionId={0})", m_sessionId);
            }

            // The state object carries the progress between chunks: CurrentIndex, the current
            // chunk, and the accumulated Results.
            TransferSubscriptionsAsyncResult ar = (TransferSubscriptionsAsyncResult)result.AsyncState;

            try
            {
                TransferResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;
                // The End call comes before any other check, so a transport or service failure
                // throws into the catch block and faults the whole operation.
                ResponseHeader responseHeader = ar.Session.EndTransferSubscriptions(result, out results, out diagnosticInfos);

                // If m_session was replaced while this chunk was in flight, the response belongs
                // to a session that is no longer used. The operation is then faulted as abandoned
                // and no further chunks are sent.
                if (!ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The response is checked against the current chunk rather than the whole list,
                // because each response covers only the ids sent in that request.
                ClientBase.ValidateResponse(results, ar.CurrentSubscriptionsToTransfer);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentSubscriptionsToTransfer);

                for (int i = 0; i < results.Count; i++)
                {
                    // Only non-Good codes are rebuilt, using index i into this chunk's diagnostics
                    // and the response string table, so they carry the server's diagnostic
                    // details. Good codes are kept as received.
                    if (results[i].StatusCode != StatusCodes.Good)
                    {
                        results[i].StatusCode = new StatusCode(results[i].StatusCode, i, diagnosticInfos, responseHeader.StringTable);
                    }

                    ar.Results.Add(results[i]);
                }

                // Completion compares all results collected so far with all ids requested. With
                // 250 ids, three chunks yield 250 results and the operation completes; with fewer,
                // another chunk starts from CurrentIndex.
                if (ar.Results.Count >= ar.SubscriptionsToTransfer.Count)
                {
                    ar.OperationCompleted();
                    return;
                }

                BeginInternalTransferSubscriptions(ar);
            }
            catch (Exception e)
            {
                // Any exception, including a failed response check, faults the aggregate result
                // and ends the chain of chunk requests.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnTransferSubscriptionsComplete");
                }
            }
        }

        /// <summary>
        /// Transfer the provided subscriptions initiating. It is used when transferring subscriptions automatically 
        /// when the connection is lost.
        /// </summary>
        private IAsyncResult BeginInternalTransferSubscriptions(RequestSettings settings, List<Subscription> subscriptions, ReconnectAsyncResult reconnectResult)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginInternalTransferSubscriptions(SessionId={0})", m_sessionId);
            }

            try
            {
                // A null or empty list is rejected before the session state is checked.
                if (subscriptions == null || subscriptions.Count == 0)
                {
                    throw new ArgumentException("One or more subscriptions must be specified.", "subscriptions");
                }

                // The session must be Connected before the transfer request is sent.
                CheckSessionState(State.Connected);

                RequestHeader requestHeader = GetRequestHeader(settings);

                // do not chunk
                TransferSubscriptionAsyncResult ar = new TransferSubscriptionAsyncResult(null, null, (int)requestHeader.TimeoutHint);
                // ar.Session captures m_session at this point; the callback later compares it with
                // m_session to notice that the session changed in the meantime.
                ar.Session = m_session;
                // Falls back to DefaultRequestSettings, so the later Transfer or Recreate calls
                // always receive a settings object.
                ar.RequestSettings = settings != null ? settings : DefaultRequestSettings;
                ar.Subscriptions = subscriptions;
                // The reconnect result is kept as InnerResult so the callback can read its
                // NamespaceUris when it has to recreate subscriptions.
                ar.InnerResult = reconnectResult;

                UInt32Collection subscriptionsToTransfer = new UInt32Collection();

                // Ids are collected in list order, so result i from the server maps back to
                // Subscriptions[i] in OnTransferSubscriptionComplete.
                foreach (Subscription subscription in subscriptions)
                {
                    subscriptionsToTransfer.Add(subscription.SubscriptionId);
                }

                // The literal true is passed where the chunked route passes ar.SendInitialValues,
                // so this route always asks for initial values.
                ar.Session.BeginTransferSubscriptions(
                    requestHeader,
                    subscriptionsToTransfer,
                    true,
                    OnTransferSubscriptionComplete,
                    ar);

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginInternalTransferSubscriptions");
                }
            }
        }

        /// <summary>
        /// Handles a TransferSubscription complete event in case of automatic recreate after reconnect.
        /// </summary>
        /// <remarks>
        /// First, the transfer of each subscription is tried, if they fail, the automatic recreate is performed.
        /// </remarks>
        private void OnTransferSubscriptionComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnTransferSubscriptionComplete(SessionId={0})", m_sessionId);
            }

            // The state object is the TransferSubscriptionAsyncResult built by the reconnect
            // overload of BeginInternalTransferSubscriptions, with InnerResult set to the
            // ReconnectAsyncResult.
            TransferSubscriptionAsyncResult ar = (TransferSubscriptionAsyncResult)result.AsyncState;

            try
            {
                TransferResultCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                // A failure here jumps to the catch block, which falls back to recreating every
                // subscription in the request.
                ar.Session.EndTransferSubscriptions(result, out results, out diagnosticInfos);

                // For a replaced session the method just returns: nothing is recreated and
                // publishing is not started, because both would act on a session no longer in use.
                if (!ReferenceEquals(ar.Session, m_session))
                {
                    return;
                }
                // Stays null unless at least one failed subscription has to wait for the delay, so
                // the timer is created only when it is needed.
                List<TransferSubscriptionData> subscriptionsData = null;
                for (int i = 0; i < results.Count; i++)
                {
                    // A failed transfer means the subscription is rebuilt on the server using the
                    // namespace table read during reconnect. This happens at once when the delay
                    // is zero, otherwise the subscription is queued for the timer.
                    if (StatusCode.IsBad(results[i].StatusCode))
                    {
                        // The cast relies on InnerResult being the ReconnectAsyncResult stored by
                        // the reconnect overload of BeginInternalTransferSubscriptions.
                        NamespaceTable namespaceUris = ((ReconnectAsyncResult)ar.InnerResult).NamespaceUris;
                        if (ReconnectCreateSubscriptionsDelay == 0)
                        {
                            TraceBase<TraceClientModuleInfo>.Info("Subscription #{0} transfer failed! Recreating.", ar.Subscriptions[i].SubscriptionId);
                            ar.Subscriptions[i].Recreate(namespaceUris, ar.RequestSettings);
                        }
                        else
                        {
                            if (subscriptionsData == null)
                            {
                                subscriptionsData = new List<TransferSubscriptionData>();
                            }

                            subscriptionsData.Add(new TransferSubscriptionData
                            {
                                Subscription = ar.Subscriptions[i],
                                NamespaceTable = namespaceUris,
                                RequestSettings = ar.RequestSettings
                            });

                            TraceBase<TraceClientModuleInfo>.Info("Subscription #{0} transfer failed! Recreating in {1} msecs.", ar.Subscriptions[i].SubscriptionId, ReconnectCreateSubscriptionsDelay);
                        }
                    }
                    else
                    {
                        // A successful transfer keeps the same subscription id and passes on the
                        // server's AvailableSequenceNumbers, the notification sequence numbers the
                        // server still holds for that subscription.
                        ar.Subscriptions[i].Transfer(ar.Subscriptions[i].SubscriptionId, results[i].AvailableSequenceNumbers, ar.RequestSettings);
                        TraceBase<TraceClientModuleInfo>.Info("Subscription #{0} transfer succeeded.", ar.Subscriptions[i].SubscriptionId);
                    }
                }

                //create the timer for recreating subscriptions if requested
                if (subscriptionsData != null)
                {
                    // One-shot timer: it fires after ReconnectCreateSubscriptionsDelay
                    // milliseconds, and Timeout.Infinite turns off repeats, so
                    // OnRecreateSubscriptions runs once with the collected list. The field keeps
                    // the timer reachable until the callback disposes it.
                    m_recreateSubscriptionsTimer = new Timer(OnRecreateSubscriptions, subscriptionsData, (int)ReconnectCreateSubscriptionsDelay, Timeout.Infinite);
                }
                // Reached only when every result was handled without an exception, whether the
                // subscription was transferred, recreated or queued.
                StartPublishing();
            }
            catch (Exception e)
            {
                // An error is acted on only if the request's session is still the current one; for
                // a replaced session it is dropped without logging.
                if (ReferenceEquals(ar.Session, m_session))
                {
                    TraceBase<TraceClientModuleInfo>.Error(e, "Unexpected error while transferring subscriptions.");

                    // Recreating requires a connected session; in any other state nothing more is
                    // done here.
                    if (m_state == State.Connected)
                    {
                        // Recreates every subscription in ar.Subscriptions, however far the result
                        // loop got before the exception.
                        RecreateSubscriptions(ar);
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnTransferSubscriptionComplete");
                }
            }
        }
        
        /// <summary>
        /// Recreates the subscriptions held by the given result, either immediately or, when
        /// <see cref="ReconnectCreateSubscriptionsDelay"/> is not zero, after that delay using a <see cref="Timer"/>.
        /// </summary>
        /// <param name="ar">The <see cref="TransferSubscriptionAsyncResult"/> containing the information about the subscriptions to recreate.</param>
        private void RecreateSubscriptions(TransferSubscriptionAsyncResult ar)
        {
            // With zero delay, recreation runs synchronously on the calling thread, one
            // subscription after another.
            if (ReconnectCreateSubscriptionsDelay == 0)
            {
                for (int i = 0; i < ar.Subscriptions.Count; i++)
                {
                    // The namespace table is the same for every entry; it is read again from the
                    // ReconnectAsyncResult on each pass.
                    NamespaceTable namespaceUris = ((ReconnectAsyncResult)ar.InnerResult).NamespaceUris;
                    ar.Subscriptions[i].Recreate(namespaceUris, ar.RequestSettings);
                }
                return;
            }

            // When there are no subscriptions, no timer is created.
            if (ar.Subscriptions.Count > 0)
            {
                List<TransferSubscriptionData> subscriptionsData = new List<TransferSubscriptionData>();
                for (int i = 0; i < ar.Subscriptions.Count; i++)
                {
                    NamespaceTable namespaceUris = ((ReconnectAsyncResult)ar.InnerResult).NamespaceUris;
                    subscriptionsData.Add(new TransferSubscriptionData
                    {
                        Subscription = ar.Subscriptions[i],
                        NamespaceTable = namespaceUris,
                        RequestSettings = ar.RequestSettings
                    });
                }
                // Same one-shot timer as in OnTransferSubscriptionComplete; the callback disposes
                // it and clears the field.
                m_recreateSubscriptionsTimer = new Timer(OnRecreateSubscriptions, subscriptionsData, (int)ReconnectCreateSubscriptionsDelay, Timeout.Infinite);
            }
        }

        /// <summary>
        /// The <see cref="ReconnectCreateSubscriptionsDelay"/> timer callback used to recreate the subscriptions that could not 
        /// be transferred after the reconnection was performed.
        /// </summary>
        /// <param name="state">Object containing the <see cref="TransferSubscriptionData"/>.</param>
        private void OnRecreateSubscriptions(object state)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnRecreateSubscriptions");
            }
            try
            {
                // state is the list built by OnTransferSubscriptionComplete or
                // RecreateSubscriptions. Each entry carries the namespace table and settings
                // captured when the reconnect result was handled.
                foreach (TransferSubscriptionData subscriptionData in (state as List<TransferSubscriptionData>))
                {
                    subscriptionData.Subscription.Recreate(subscriptionData.NamespaceTable, subscriptionData.RequestSettings);
                }
            }
            finally
            {
                // Runs even when a Recreate call throws, so the one-shot timer is always released
                // and the field is cleared for a later reconnect.
                m_recreateSubscriptionsTimer.Dispose();
                m_recreateSubscriptionsTimer = null;

                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnRecreateSubscriptions");
                }
            }
        }

        /// <summary>
        /// Transfer all currently running subscriptions from a disconnected session to this session.
        /// </summary>
        /// <exception cref="ServiceResultException">Thrown if the operation fails.</exception>
        public List<StatusCode> TransferSubscriptions()
        {
            // With nothing to transfer, an empty list is returned instead of calling
            // BeginTransferSubscriptions, which would throw ArgumentException on an empty list.
            if (SubscriptionCount == 0)
            {
                return new List<StatusCode>();
            }

            // Passes this session's own Subscriptions. These pass the ownership check in
            // BeginTransferSubscriptions without the Disconnected test, since their Session is
            // this.
            IAsyncResult result = BeginTransferSubscriptions(Subscriptions, null, null, null);
            return EndTransferSubscriptions(result);
        }

        /// <summary>
        /// Transfer a set of subscriptions from another session to this session.
        /// </summary>
        /// <param name="subscriptions">The subscriptions.</param>
        /// <exception cref="ServiceResultException">Thrown if the operation fails.</exception>
        public List<StatusCode> TransferSubscriptions(List<Subscription> subscriptions)
        {
            // Blocks the calling thread until the transfer finishes; a null or empty list throws
            // ArgumentException from BeginTransferSubscriptions.
            IAsyncResult result = BeginTransferSubscriptions(subscriptions, null, null, null);
            return EndTransferSubscriptions(result);
        }

        /// <summary>
        /// Transfer a set of subscriptions from another session to this session.
        /// </summary>
        /// <param name="subscriptions">The subscriptions.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="ServiceResultException">Thrown if the operation fails.</exception>
        public List<StatusCode> TransferSubscriptions(List<Subscription> subscriptions, RequestSettings settings)
        {
            // Same as the overload above, except a null settings value falls back to
            // DefaultRequestSettings inside BeginTransferSubscriptions.
            IAsyncResult result = BeginTransferSubscriptions(subscriptions, settings, null, null);
            return EndTransferSubscriptions(result);
        }

        /// <summary>
        /// Begins an asynchronous request to transfer a set of subscriptions from another session to this session.
        /// </summary>
        /// <param name="subscriptions">The subscriptions.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>A handle that can be used to wait for the request to complete.</returns>
        public IAsyncResult BeginTransferSubscriptions(
            IList<Subscription> subscriptions,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginTransferSubscriptions(SessionId={0})", m_sessionId);
            }

            try
            {
                // The list is rejected before the session state or subscription ownership is
                // checked.
                if (subscriptions == null || subscriptions.Count == 0)
                {
                    throw new ArgumentException("One or more subscriptions must be specified.", "subscriptions");
                }

                CheckSessionState(State.Connected);

                // A subscription already owned by this session is accepted as is. One owned by
                // another session is accepted only when that session reports Disconnected, so a
                // session that is still connected keeps its subscriptions.
                foreach (Subscription subscription in subscriptions)
                {
                    if (!ReferenceEquals(subscription.Session, this))
                    {
                        if (subscription.Session.ConnectionStatus != ServerConnectionStatus.Disconnected)
                        {
                            throw new ArgumentException("Transferring from a connected session");
                        }
                    }
                }

                // The header's TimeoutHint also becomes the timeout of the async result.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // Unlike the reconnect route, the caller's callback and user data are passed in,
                // so the caller is notified when OnTransferComplete completes or faults the
                // result.
                TransferSubscriptionAsyncResult ar = new TransferSubscriptionAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint);

                ar.Session = m_session;
                ar.RequestSettings = (settings != null) ? settings : DefaultRequestSettings;
                // The stored list is indexed in step with the server's results in
                // OnTransferComplete.
                ar.Subscriptions = subscriptions;

                UInt32Collection subscriptionsToTransfer = new UInt32Collection();

                foreach (Subscription subscription in subscriptions)
                {
                    subscriptionsToTransfer.Add(subscription.SubscriptionId);
                }

                // The literal true asks for initial values for every transferred subscription.
                ar.Session.BeginTransferSubscriptions(
                    requestHeader,
                    subscriptionsToTransfer,
                    true,
                    OnTransferComplete,
                    ar);

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginTransferSubscriptions");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous request to transfer a set of subscriptions from another session to this session.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>A list of results indicating whether the subscriptions were transferred.</returns>
        /// <exception cref="ServiceResultException">Thrown if the operation fails.</exception>
        public List<StatusCode> EndTransferSubscriptions(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndTransferSubscriptions(SessionId={0})", m_sessionId);
            }

            try
            {
                // Waits until OnTransferComplete has called OperationCompleted or Fault on the
                // result.
                AsyncResultBase.WaitForComplete((AsyncResultBase)result);

                TransferSubscriptionAsyncResult ar = (TransferSubscriptionAsyncResult)result;
                List<StatusCode> results = new List<StatusCode>();

                // Only the status codes are returned, in the order of the subscriptions passed to
                // BeginTransferSubscriptions; details such as available sequence numbers are
                // dropped.
                foreach (TransferResult transferResult in ar.Results)
                {
                    results.Add(transferResult.StatusCode);
                }

                return results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndTransferSubscriptions(SessionId={0})", m_sessionId);
                }
            }
        }


        /// <summary>
        /// Handles a TransferSubscriptions complete event.
        /// </summary>
        private void OnTransferComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnTransferComplete(SessionId={0})", m_sessionId);
            }

            // The state object is the TransferSubscriptionAsyncResult created by
            // BeginTransferSubscriptions; its Subscriptions list lines up with the server's
            // results by index.
            TransferSubscriptionAsyncResult ar = (TransferSubscriptionAsyncResult)result.AsyncState;

            try
            {
                TransferResultCollection results;
                DiagnosticInfoCollection diagnosticInfos;

                // A transport or service failure throws here and faults the result through the
                // catch block.
                ar.Session.EndTransferSubscriptions(result, out results, out diagnosticInfos);

                // validate response.
                if (results == null || results.Count != ar.Subscriptions.Count)
                {
                    // A wrong count means results cannot be paired by index with ar.Subscriptions,
                    // so the whole operation faults instead of moving any subscription.
                    throw new StatusException(StatusCodes.BadUnexpectedError, "The server returned a result without the expected number of elements.");
                }

                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.Results);

                // check if the session has been abandoned.
                if (!ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The results are stored before the loop so EndTransferSubscriptions can report
                // every subscription's status, including the failed ones.
                ar.Results = results;
                
                for (int i = 0; i < ar.Subscriptions.Count; i++)
                {
                    // Only subscriptions the server accepted are moved: ChangeSession points them
                    // at this session, they are registered in m_subscriptions under their
                    // unchanged id, and Transfer hands them the available sequence numbers.
                    if (results[i].StatusCode.IsGood())
                    {
                        Subscription subscription = ar.Subscriptions[i];

                        subscription.ChangeSession(this);
                        // The indexer assignment overwrites any entry already stored under the
                        // same id instead of throwing.
                        m_subscriptions[subscription.SubscriptionId] = subscription;

                        subscription.Transfer(subscription.SubscriptionId, results[i].AvailableSequenceNumbers, ar.RequestSettings);
                        ar.Results = results;
                        // Publishing is started for each successful subscription. A failed
                        // subscription keeps its old session and is only traced.
                        StartPublishing();

                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceClientModuleInfo>.Info("Subscription #{0} transfer succeeded.", subscription.SubscriptionId);
                        }
                    }
                    else
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInfo)
                        {
                            TraceBase<TraceClientModuleInfo>.Info("Subscription #{0} transfer failed.", ar.Subscriptions[i].SubscriptionId);
                        }
                    }
                }

                // Individual failures do not fault the operation; they are reported through their
                // status codes.
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnTransferComplete");
                }
            }
        }
        /// <summary>
        /// Transfers a single subscription from another session to this session.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <exception cref="ServiceResultException">Thrown if the operation fails.</exception>
        public StatusCode TransferSingleSubscription(Subscription subscription)
        {
            // Results follow the order of the input list, so index 0 is this subscription's
            // status.
            List<Subscription> subscriptions = new List<Subscription>();
            subscriptions.Add(subscription);

            IAsyncResult result = BeginTransferSubscriptions(subscriptions, null, null, null);
            List<StatusCode> results = EndTransferSubscriptions(result);

            return results[0];
        }

        /// <summary>
        /// Transfers a single subscription from another session to this session.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="settings">The settings.</param>
        /// <exception cref="ServiceResultException">Thrown if the operation fails.</exception>
        public StatusCode TransferSingleSubscription(Subscription subscription, RequestSettings settings)
        {
            // Same as the overload above; a null settings value falls back to
            // DefaultRequestSettings in BeginTransferSubscriptions.
            List<Subscription> subscriptions = new List<Subscription
            >();
            subscriptions.Add(subscription);

            IAsyncResult result = BeginTransferSubscriptions(subscriptions, settings, null, null);
            List<StatusCode> results = EndTransferSubscriptions(result);

            return results[0];
        }

        /// <summary>
        /// Begins an asynchronous request to transfer a single subscription from another session to this session.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>A handle that can be used to wait for the request to complete.</returns>
        public IAsyncResult BeginTransferSingleSubscription(
            Subscription subscription,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            // Wraps the subscription in a one-element list so it takes the same checks and
            // callback as a multi-subscription transfer.
            List<Subscription> subscriptions = new List<Subscription>();
            subscriptions.Add(subscription);

            return BeginTransferSubscriptions(subscriptions, settings, callback, userData);
        }

        /// <summary>
        /// Completes an asynchronous request to transfer a single subscription from another session to this session.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <returns>The transfer result.</returns>
        /// <exception cref="ServiceResultException">Thrown if the operation fails.</exception>
        public StatusCode EndTransferSingleSubscription(IAsyncResult result)
        {
            // Index 0 is the single subscription's status, since results follow the order of the
            // one-element input list.
            List<StatusCode> results = EndTransferSubscriptions(result);
            return results[0]; 
        }

        #endregion

        #region Session Methods

        /// <summary>
        /// Queries the address space of the server.
        /// </summary>
        public List<QueryDataSet> Query(
            QueryContext queryContext,
            RequestSettings settings,
            out byte[] continuationPoint,
            out QueryValidationResult validationResult)
        {
            // Blocks until the first query response arrives. A continuation point in the output
            // means the server holds more data sets, which QueryNext can fetch.
            IAsyncResult result = BeginQuery(queryContext, settings, null, null);
            return EndQuery(result, out continuationPoint, out validationResult);
        }

        /// <summary>
        /// Begins an asynchronous query request.
        /// </summary>
        public IAsyncResult BeginQuery(
            QueryContext queryContext,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
           // Unlike the transfer methods, the query methods trace without first checking the
           // Include flags.
           TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginQuery(SessionId={0})", m_sessionId);

            try
            {
                CheckSessionState(State.Connected);

                RequestHeader requestHeader = GetRequestHeader(settings);

                // A null context is replaced with a default QueryContext, so the request is still
                // sent using its default view, node types, filter and limits.
                if (queryContext == null)
                {
                    queryContext = new QueryContext();
                }

                QueryAsyncResult ar = new QueryAsyncResult(
                    callback,
                    userData,
                    (int)requestHeader.TimeoutHint);

                // The session, view, node types and filter are kept on the result; ar.Session is
                // later compared with m_session to detect a replaced session.
                ar.Session = m_session;
                ar.RequestSettings = (settings != null) ? settings : DefaultRequestSettings;
                ar.View = queryContext.View;
                ar.NodesToQuery = new NodeTypeDescriptionCollection(queryContext.NodeTypes);
                ar.ContentFilter = queryContext.ContentFilter;

                // Only the first page is requested here. MaxNumberOfDataSets and
                // MaxNumberOfReferences from the context limit the size of the response.
                ar.Session.BeginQueryFirst(
                    requestHeader,
                    ar.View,
                    ar.NodesToQuery,
                    ar.ContentFilter,
                    queryContext.MaxNumberOfDataSets,
                    queryContext.MaxNumberOfReferences,
                    OnQueryComplete,
                    ar);

                return ar;
            }
            finally
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginQuery");
            }
        }

        /// <summary>
        /// Completes an asynchronous query request.
        /// </summary>
        public List<QueryDataSet> EndQuery(
            IAsyncResult result,
            out byte[] continuationPoint,
            out QueryValidationResult validationResult)
        {
            TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndQuery(SessionId={0})", m_sessionId);

            try
            {
                // Waits until OnQueryComplete has called OperationCompleted or Fault on the
                // result.
                AsyncResultBase.WaitForComplete((AsyncResultBase)result);

                QueryAsyncResult ar = (QueryAsyncResult)result;
                // Both out values come from fields that OnQueryComplete sets just before
                // completing the result.
                continuationPoint = ar.ContinuationPoint;
                validationResult = ar.ValidationResult;

                // return dataset.
                return ar.DataSets;
            }
            finally
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndQuery");
            }
        }

        /// <summary>
        /// Handles a Query complete event.
        /// </summary>
        private void OnQueryComplete(IAsyncResult result)
        {
            TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnQueryComplete(SessionId={0})", m_sessionId);

            // The state object is the QueryAsyncResult created by BeginQuery.
            QueryAsyncResult ar = (QueryAsyncResult)result.AsyncState;

            try
            {
                QueryDataSetCollection dataSets;
                byte[] continuationPoint;
                ParsingResultCollection parsingResults;
                DiagnosticInfoCollection diagnosticInfos;
                ContentFilterResult filterResult;

                // The string table of the response header is needed below to turn diagnostic
                // indexes into text.
                ResponseHeader responseHeader = ar.Session.EndQueryFirst(
                    result,
                    out dataSets,
                    out continuationPoint,
                    out parsingResults,
                    out diagnosticInfos,
                    out filterResult);

                // check if the session has been abandoned.
                if (!ReferenceEquals(ar.Session, m_session))
                {
                    // A response for a replaced session is discarded, and the caller receives
                    // BadOperationAbandoned.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // process validation results.
                if (parsingResults != null)
                {
                    for (int ii = 0; ii < parsingResults.Count; ii++)
                    {
                        // Two levels: each parsing result's status is rebuilt from the top-level
                        // diagnostics at index ii, and its per-data statuses are rebuilt from that
                        // result's own DataDiagnosticInfos at index jj. Good codes stay as they
                        // are.
                        if (parsingResults[ii].StatusCode != StatusCodes.Good)
                        {
                            parsingResults[ii].StatusCode = new StatusCode(parsingResults[ii].StatusCode, ii, diagnosticInfos, responseHeader.StringTable);
                        }

                        StatusCodeCollection valueStatusCodes = parsingResults[ii].DataStatusCodes;

                        if (valueStatusCodes != null)
                        {
                            for (int jj = 0; jj < valueStatusCodes.Count; jj++)
                            {
                                if (valueStatusCodes[jj] != StatusCodes.Good)
                                {
                                    valueStatusCodes[jj] = new StatusCode(valueStatusCodes[jj], jj, parsingResults[ii].DataDiagnosticInfos, responseHeader.StringTable);
                                }
                            }
                        }

                        // After the diagnostics have been folded into the status codes, the raw
                        // per-result collection is set to null.
                        parsingResults[ii].DataDiagnosticInfos = null;
                    }
                }

                // process filter results.
                if (filterResult != null)
                {
                    ContentFilterElementResultCollection results = filterResult.ElementResults;

                    if (results != null)
                    {
                        for (int ii = 0; ii < results.Count; ii++)
                        {
                            // Same two-level scheme for the filter: element statuses use
                            // ElementDiagnosticInfos at index ii, and operand statuses use that
                            // element's OperandDiagnosticInfos at index jj.
                            if (results[ii].StatusCode != StatusCodes.Good)
                            {
                                results[ii].StatusCode = new StatusCode(results[ii].StatusCode, ii, filterResult.ElementDiagnosticInfos, responseHeader.StringTable);
                            }

                            StatusCodeCollection valueStatusCodes = results[ii].OperandStatusCodes;

                            if (valueStatusCodes != null)
                            {
                                for (int jj = 0; jj < valueStatusCodes.Count; jj++)
                                {
                                    if (valueStatusCodes[jj] != StatusCodes.Good)
                                    {
                                        valueStatusCodes[jj] = new StatusCode(valueStatusCodes[jj], jj, results[ii].OperandDiagnosticInfos, responseHeader.StringTable);
                                    }
                                }
                            }

                            // The operand diagnostics have already been folded into the operand
                            // status codes, so they are set to null.
                            results[ii].OperandDiagnosticInfos = null;
                        }
                    }

                    // Cleared even when ElementResults is null, so the filter result never carries
                    // raw element diagnostics.
                    filterResult.ElementDiagnosticInfos = null;
                }

                // QueryValidationResult bundles the parsing results and the filter result; either
                // one is null when the server sent none.
                ar.ValidationResult = new QueryValidationResult();
                ar.ValidationResult.Results = parsingResults;
                ar.ValidationResult.FilterResult = filterResult;
                // Stored on the result so EndQuery can return it through its out parameters.
                ar.ContinuationPoint = continuationPoint;

                // The data sets are set before OperationCompleted, so a waiting EndQuery sees
                // every field filled in.
                ar.DataSets = dataSets;
                ar.OperationCompleted();
            }
            catch (Exception e)
            {
                // Any exception, including a failed End call, faults the result instead of
                // escaping the callback.
                ar.Fault(e);
            }
            finally
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnQueryComplete");
            }
        }

        /// <summary>
        /// Continues a query that returned a continuation point.
        /// </summary>
        public List<QueryDataSet> QueryNext(byte[] continuationPoint, bool releaseContinuationPoint, RequestSettings settings, out byte[] revisedContinuationPoint)
        {
            // Takes the continuation point from an earlier Query or QueryNext. When
            // releaseContinuationPoint is true, the server is asked to free that point instead of
            // returning more data. revisedContinuationPoint is the point to pass to the following
            // call.
            IAsyncResult result = BeginQueryNext(continuationPoint, releaseContinuationPoint, settings, null, null);
            return EndQueryNext(result, out revisedContinuationPoint);
        }
        #endregion
    }
}
