/*
 * Sends node-management requests (adding and deleting nodes and references, and registering nodes)
 * through the session object held in m_session. For the add and delete services, the caller's list
 * is split into batches no larger than RequestSettings.MaxOperationsPerRequest. A public Begin
 * method checks the connection state and builds a per-operation async-result object that captures
 * m_session, the settings and the full input list, then sends the first batch. Each completion
 * callback ends that batch's call, checks that m_session was not replaced, appends the batch's
 * status codes to the shared Results list, and then either sends the next batch or completes the
 * operation. The End methods wait for completion and return the accumulated list, and the
 * synchronous methods simply call Begin and then End.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.IdentityModel.Selectors;
using NormeTra.UaBase;

namespace NormeTra.UaClient
{
    public partial class Session : IDisposable, IMapperContext
    {
        #region AddNodes Service

        #region BeginAddNodes Async Handling
        /// <summary>
        /// Sends the next batch of the AddNodes operation held in ar, starting where the previous
        /// batch stopped. It is called again from OnAddNodesComplete until every item has been
        /// sent. Only one request per operation is in flight at a time, because the next batch is
        /// sent only from the previous batch's completion callback.
        /// </summary>
        private void BeginAddNodes(AddNodesAsyncResult ar)
        {
            // The flag check means the trace string is built only when program-flow tracing is on.
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginAddNodes(SessionId={0})", m_sessionId);
            }
            // There is no catch here, so an exception reaches the caller. When the call comes from
            // OnAddNodesComplete, that caller's catch faults ar. The finally only writes the exit
            // trace.
            try
            {
                // prepare next call parameters
                ar.CurrentNodesToAdd.Clear();
                // With MaxOperationsPerRequest at 100 and 250 items, three calls send items 0-99,
                // 100-199 and 200-249, and CurrentIndex ends at 250. If CurrentIndex already
                // equals the count, nothing is added and the request carries an empty list.
                for (int i = ar.CurrentIndex; i < ar.NodesToAdd.Count; i++)
                {
                    // A limit of zero or below means no limit, so all remaining items go into one
                    // request. Otherwise the loop stops as soon as the batch holds that many
                    // items.
                    if (ar.RequestSettings.MaxOperationsPerRequest > 0 && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentNodesToAdd.Count)
                    {
                        break;
                    }

                    // The batch keeps input order, which lets the results be appended in the same
                    // order later.
                    ar.CurrentNodesToAdd.Add(ar.NodesToAdd[i]);
                    // CurrentIndex advances only for items actually placed in the batch, so after
                    // a break it points at the first item of the next batch.
                    ar.CurrentIndex++;
                }
                // Each batch gets its own header built from the stored settings; the header from
                // the public call is not reused.
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    // The logged range is derived from CurrentIndex after the loop: a batch of 100
                    // ending with CurrentIndex at 200 is logged as [100 - 199].
                    TraceBase<TraceClientModuleInfo>.Data("-- Add {0} nodes [{1} - {2}]", ar.CurrentNodesToAdd.Count, ar.CurrentIndex - ar.CurrentNodesToAdd.Count, ar.CurrentIndex-1);
                }
                // ar is passed as the async state so that OnAddNodesComplete can recover it. The
                // request goes through the session captured in ar, not through whatever m_session
                // holds now.
                ar.Session.BeginAddNodes(requestHeader, ar.CurrentNodesToAdd, OnAddNodesComplete, ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginAddNodes");
                }
            }
        }

        /// <summary>
        /// Completion callback for one AddNodes batch. It ends the call, stores the batch's
        /// results, and then either sends the next batch or completes ar. Any exception, including
        /// one from sending the next batch, faults ar instead of leaving the callback.
        /// </summary>
        private void OnAddNodesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnAddNodesComplete(SessionId={0})", m_sessionId);
            }

            // The direct cast relies on AsyncState being the ar object handed over in
            // BeginAddNodes.
            AddNodesAsyncResult ar = (AddNodesAsyncResult)result.AsyncState;
            try
            {
                AddNodesResultCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                // The call is ended on ar.Session, the object that started it, before any other
                // check. This closes the pending request even if the session has been replaced
                // since.
                ResponseHeader responseHeader = ar.Session.EndAddNodes(
                    result,
                    out results,
                    out diagnosticInfos);

                // check if session was activated.
                if (ar.Session != m_session)
                {
                    // If m_session now refers to a different object than the one captured at the
                    // start, the results belong to the old session. The whole operation is faulted
                    // with BadOperationAbandoned, and no further batch is sent.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Both checks receive the current batch, not the full input list, because this
                // response answers only this batch. They run before any result is indexed.
                ClientBase.ValidateResponse(results, ar.CurrentNodesToAdd);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentNodesToAdd);

                // save results.
                for (int i = 0; i < results.Count; i++)
                {
                    // Good results are kept as returned; only non-Good codes are rebuilt to carry
                    // their diagnostics.
                    if (results[i].StatusCode != StatusCodes.Good)
                    {
                        // Index i is the position within this batch, which matches this response's
                        // diagnostic array and string table. In the second batch of 100, input
                        // item 150 is i = 50 here.
                        results[i].StatusCode = new StatusCode(results[i].StatusCode, i, diagnosticInfos, responseHeader.StringTable);
                    }
                    // Appending in batch order keeps Results aligned with the input, so Results[k]
                    // belongs to NodesToAdd[k].
                    ar.Results.Add(results[i]);
                }
                // check if all operations completed.
                if (ar.Results.Count >= ar.NodesToAdd.Count)
                {
                    // Results now hold one entry per input item, so the operation is marked
                    // complete.
                    ar.OperationCompleted();
                }
                else
                {
                    // The next batch is sent from inside this callback. An exception while
                    // preparing or sending it is caught below and faults ar.
                    BeginAddNodes(ar);
                }
            }
            catch (Exception e)
            {
                // A failure in any batch, including one thrown by EndAddNodes, ends the whole
                // operation instead of only that batch.
                ar.Fault(e);
            }
            finally
            {
                // Because this sits in the finally, the exit trace is also written on the early
                // return after the abandoned-session fault.
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnAddNodesComplete");
                }
            }
        }
        #endregion

        #endregion

        #region AddReferences Service

        #region Sync
        /// <summary>
        /// Add references from the selected source node.
        /// </summary>
        /// <param name="referencesToAdd">Nodes to be added in a single service call</param>
        /// <param name="settings">Service call settings</param>
        /// <returns>The result array</returns>
        /// <exception cref="ServiceException">If an error occurred while invoking the service.</exception>
        public List<StatusCode> AddReferences(
            IList<AddReferencesItem> referencesToAdd,
            RequestSettings settings)
        {
            // Blocking form: there is no callback or user data, and an exception thrown while
            // starting the operation reaches the caller directly.
            IAsyncResult result = BeginAddReferences(referencesToAdd, settings, null, null);
            // Waits for all batches and returns one status code per input reference, in input
            // order.
            return EndAddReferences(result);
        }
        #endregion

        #region Async

        #region BeginAddReferences /EndAddReferences
        /// <summary>
        /// Begins asynchronous adding a reference within an addressspace.
        /// </summary>
        /// <param name="referencesToAdd">Nodes to be added in a single service call</param>
        /// <param name="settings">Service call settings</param>
        /// <param name="callback">The async callback to receive notification of the completion.</param>
        /// <param name="userData">Custom data that is passed to the callbacks.</param>
        /// <returns>The result handle that is needed by the EndAddReferences method.</returns>
        /// <exception cref="ServiceException">If an error occurred calling the service.</exception>
        public IAsyncResult BeginAddReferences(
            IList<AddReferencesItem> referencesToAdd,
            RequestSettings settings,
            AsyncCallback callback, object userData)
        {
            // The trace call is guarded so that no formatting work is done when interface-call
            // tracing is off.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginAddReferences(SessionId={0})", m_sessionId);
            }
            try
            {
                // The session state is checked before the argument, so a disconnected session is
                // dealt with first even when referencesToAdd is null.
                CheckSessionState(State.Connected);
                if (referencesToAdd == null) throw new ArgumentNullException(nameof(referencesToAdd));
                // This header is used only to derive the timeout for the async-result object;
                // every batch later builds its own header.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // TimeoutHint is cast to int to set the operation timeout. m_session is captured
                // here so that completions can detect a replaced session. RequestSettings falls
                // back to DefaultRequestSettings, which gives later batches a settings object even
                // when the caller passed null. Results is presized to the input count, the number
                // of entries it holds on completion.
                AddReferencesAsyncResult ar = new AddReferencesAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings ?? DefaultRequestSettings,
                    ReferencesToAdd = referencesToAdd,
                    CurrentReferencesToAdd = new AddReferencesItemCollection(),
                    Results = new List<StatusCode>(referencesToAdd.Count)
                };
                // start the operation.
                BeginAddReferences(ar);

                // Returned right after the first batch has been sent. The caller passes it to
                // EndAddReferences to collect the results.
                return ar;
            }
            finally
            {
                // The exit trace is in the finally, so it is also written when the state check or
                // the argument check throws.
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginAddReferences");
                }
            }
        }

        /// <summary>
        /// Completes adding a reference within an addressspace.
        /// </summary>
        /// <param name="result">The asynchronous operation handle.</param>
        /// <returns>The result array</returns>
        /// <exception cref="ServiceException">If an error occurred while invoking the service.</exception>
        public List<StatusCode> EndAddReferences(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndAddReferences(SessionId={0})", m_sessionId);
            }

            try
            {
                // wait until complete.
                AsyncResultBase.WaitForComplete(result);
                // After the wait above, the handle is cast to AddReferencesAsyncResult. A handle
                // from any other Begin method makes the cast throw InvalidCastException.
                return ((AddReferencesAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndAddReferences");
                }
            }
        }
        #endregion

        #region BeginAddReferences Async Handling
        /// <summary>
        /// Uses the same batching as the AddNodes handler, applied to references. Each call sends
        /// up to MaxOperationsPerRequest references, starting at CurrentIndex.
        /// </summary>
        private void BeginAddReferences(AddReferencesAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginAddReferences(SessionId={0})", m_sessionId);
            }
            try
            {
                // prepare next call parameters
                ar.CurrentReferencesToAdd.Clear();
                // With five references and a limit of 2, the batches are [0-1], [2-3] and [4],
                // which takes three requests.
                for (int i = ar.CurrentIndex; i < ar.ReferencesToAdd.Count; i++)
                {
                    // A limit of zero or below sends every remaining reference in a single
                    // request.
                    if (ar.RequestSettings.MaxOperationsPerRequest > 0 && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentReferencesToAdd.Count)
                    {
                        break;
                    }

                    ar.CurrentReferencesToAdd.Add(ar.ReferencesToAdd[i]);
                    // CurrentIndex counts references already sent. After the loop it is the
                    // exclusive end of this batch.
                    ar.CurrentIndex++;
                }
                // A fresh header per batch gives each request its own header built from the stored
                // settings.
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    // With five references and a limit of 2, the last batch logs Count 1 and the
                    // range [4 - 4].
                    TraceBase<TraceClientModuleInfo>.Data("-- Add {0} references [{1} - {2}]", ar.CurrentReferencesToAdd.Count, ar.CurrentIndex - ar.CurrentReferencesToAdd.Count, ar.CurrentIndex-1);
                }

                // The batch is sent through the session captured in ar. OnAddReferencesComplete
                // receives ar back as AsyncState.
                ar.Session.BeginAddReferences(requestHeader, ar.CurrentReferencesToAdd, OnAddReferencesComplete, ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginAddReferences");
                }
            }
        }

        /// <summary>
        /// Completion callback for one AddReferences batch. It follows the same steps as
        /// OnAddNodesComplete, but the results are plain status codes instead of result objects.
        /// </summary>
        private void OnAddReferencesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnAddReferencesComplete(SessionId={0})", m_sessionId);
            }

            // The direct cast relies on AsyncState being the ar object passed in
            // BeginAddReferences.
            AddReferencesAsyncResult ar = (AddReferencesAsyncResult)result.AsyncState;
            try
            {
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                // The call is ended on the object that started it, so the request is closed out
                // before the session check below.
                ResponseHeader responseHeader = ar.Session.EndAddReferences(
                    result,
                    out results,
                    out diagnosticInfos);

                // check if session was activated.
                if (ar.Session != m_session)
                {
                    // A replaced session abandons the whole operation, and the remaining batches
                    // are never sent.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Validation is done against the current batch, whose size is what this response
                // must match.
                ClientBase.ValidateResponse(results, ar.CurrentReferencesToAdd);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentReferencesToAdd);

                // save results.
                for (int i = 0; i < results.Count; i++)
                {
                    // Each code is compared with Good directly. Non-Good codes are replaced in the
                    // response collection with a code carrying the diagnostics at batch position
                    // i.
                    if (results[i] != StatusCodes.Good)
                    {
                        results[i] = new StatusCode(results[i], i, diagnosticInfos, responseHeader.StringTable);
                    }
                    // Appending in order keeps Results[k] matched with ReferencesToAdd[k] across
                    // batches.
                    ar.Results.Add(results[i]);
                }
                // check if all operations completed.
                if (ar.Results.Count >= ar.ReferencesToAdd.Count)
                {
                    // Completes once the accumulated count reaches the input count.
                    ar.OperationCompleted();
                }
                else
                {
                    // Otherwise the next batch starts from the CurrentIndex left by the previous
                    // call.
                    BeginAddReferences(ar);
                }
            }
            catch (Exception e)
            {
                // Any exception in this batch or while starting the next one ends the operation as
                // faulted.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnAddReferencesComplete");
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region DeleteNodes Service

        #region Sync
        /// <summary>
        /// Deletes nodes from the server address space.
        /// </summary>
        /// <param name="nodesToDelete">Nodes to be deleted in a single service call</param>
        /// <param name="settings">Service call settings</param>
        /// <returns>The result array</returns>
        /// <exception cref="ServiceException">If an error occurred calling the service.</exception>
        public List<StatusCode> DeleteNodes(
            IList<DeleteNodesItem> nodesToDelete,
            RequestSettings settings)
        {
            // Blocking form of the DeleteNodes service: Begin is called with no callback, and End
            // waits.
            IAsyncResult result = BeginDeleteNodes(nodesToDelete, settings, null, null);

            // The result holds one status code per node to delete, in input order.
            return EndDeleteNodes(result);
        }
        #endregion

        #region Async

        #region BeginDeleteNodes / EndDeleteNodes
        /// <summary>
        /// Begins an asynchronous invocation of the DeleteNodes service.
        /// </summary>
        /// <param name="nodesToDelete">Nodes to be deleted in a single service call</param>
        /// <param name="settings">Service call settings</param>
        /// <param name="callback">The async callback to receive notification of the completion.</param>
        /// <param name="userData">Custom data that is passed to the callbacks.</param>
        /// <returns>The result handle that is needed by the EndDeleteNodes method.</returns>
        /// <exception cref="ServiceException">If the request fails.</exception>
        public IAsyncResult BeginDeleteNodes(
            IList<DeleteNodesItem> nodesToDelete,
            RequestSettings settings,
            AsyncCallback callback, object userData)
        {
            // The count is guarded for null so that the trace itself cannot throw before the
            // argument check below.
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginDeleteNodes(Count={0}, SessionId={1})", nodesToDelete != null ? nodesToDelete.Count : 0, m_sessionId);
            }

            try
            {
                // The connection state is checked before the argument is validated.
                CheckSessionState(State.Connected);
                if (nodesToDelete == null) throw new ArgumentNullException(nameof(nodesToDelete));
                // This header is used only for the operation timeout; each batch builds its own
                // header.
                RequestHeader requestHeader = GetRequestHeader(settings);

                // The object captures m_session and falls back to DefaultRequestSettings when
                // settings is null. Results is presized to the number of nodes.
                DeleteNodesAsyncResult ar = new DeleteNodesAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings ?? DefaultRequestSettings,
                    NodesToDelete = nodesToDelete,
                    CurrentNodesToDelete = new DeleteNodesItemCollection(),
                    Results = new List<StatusCode>(nodesToDelete.Count)
                };
                // start the operation.
                BeginDeleteNodes(ar);
                // The handle is returned after the first batch has been sent. EndDeleteNodes waits
                // on it.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginDeleteNodes");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous invocation of the DeleteNodes service.
        /// </summary>
        /// <param name="result">The asynchronous operation handle.</param>
        /// <returns>The result array</returns>
        public List<StatusCode> EndDeleteNodes(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndDeleteNodes(SessionId={0})", m_sessionId);
            }

            try
            {
                // wait until complete.
                AsyncResultBase.WaitForComplete(result);
                // The cast requires a handle that came from BeginDeleteNodes; any other type
                // throws InvalidCastException.
                return ((DeleteNodesAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndDeleteNodes");
                }
            }
        }
        #endregion

        #region BeginDeleteNodes Async Handling
        /// <summary>
        /// Sends the next batch of nodes to delete, bounded by MaxOperationsPerRequest, and is
        /// repeated from OnDeleteNodesComplete until all nodes are sent.
        /// </summary>
        private void BeginDeleteNodes(DeleteNodesAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginDeleteNodes(SessionId={0})", m_sessionId);
            }
            try
            {
                // prepare next call parameters
                ar.CurrentNodesToDelete.Clear();
                // The loop resumes at CurrentIndex, so successive batches cover contiguous,
                // non-overlapping ranges of NodesToDelete.
                for (int i = ar.CurrentIndex; i < ar.NodesToDelete.Count; i++)
                {
                    // A limit of zero or below means the whole remaining list goes out in one
                    // request.
                    if (ar.RequestSettings.MaxOperationsPerRequest > 0 && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentNodesToDelete.Count)
                    {
                        break;
                    }

                    ar.CurrentNodesToDelete.Add(ar.NodesToDelete[i]);
                    // Advancing CurrentIndex only for added nodes leaves it pointing at the first
                    // node of the next batch after a break.
                    ar.CurrentIndex++;
                }
                // A new header is built for every batch request.
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    // The logged range is derived from CurrentIndex: a batch of 3 that ends at
                    // CurrentIndex 10 logs [7 - 9].
                    TraceBase<TraceClientModuleInfo>.Data("-- Delete {0} nodes [{1} - {2}]", ar.CurrentNodesToDelete.Count, ar.CurrentIndex - ar.CurrentNodesToDelete.Count, ar.CurrentIndex-1);
                }
                // ar travels as the async state to OnDeleteNodesComplete.
                ar.Session.BeginDeleteNodes(requestHeader, ar.CurrentNodesToDelete, OnDeleteNodesComplete, ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginDeleteNodes");
                }
            }
        }

        /// <summary>
        /// Completion callback for one DeleteNodes batch. It appends this batch's status codes and
        /// then sends the next batch or completes the operation.
        /// </summary>
        private void OnDeleteNodesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnDeleteNodesComplete(SessionId={0})", m_sessionId);
            }

            // The direct cast relies on AsyncState being the ar object set in BeginDeleteNodes.
            DeleteNodesAsyncResult ar = (DeleteNodesAsyncResult)result.AsyncState;
            try
            {
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                // The pending request is ended on the session that issued it before the
                // replacement check.
                ResponseHeader responseHeader = ar.Session.EndDeleteNodes(
                    result,
                    out results,
                    out diagnosticInfos);

                // check if session was activated.
                if (ar.Session != m_session)
                {
                    // Results from a replaced session are discarded, and the operation fails with
                    // BadOperationAbandoned.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // The response is checked against this batch only.
                ClientBase.ValidateResponse(results, ar.CurrentNodesToDelete);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentNodesToDelete);

                // save results.
                for (int i = 0; i < results.Count; i++)
                {
                    if (results[i] != StatusCodes.Good)
                    {
                        // Position i within the batch selects the matching diagnostic entry from
                        // this response.
                        results[i] = new StatusCode(results[i], i, diagnosticInfos, responseHeader.StringTable);
                    }
                    // Results stay in input order because batches are contiguous and run one after
                    // another.
                    ar.Results.Add(results[i]);
                }
                // check if all operations completed.
                if (ar.Results.Count >= ar.NodesToDelete.Count)
                {
                    // All nodes have a result, so the operation completes.
                    ar.OperationCompleted();
                }
                else
                {
                    // More nodes remain, so another request is sent from within this callback.
                    BeginDeleteNodes(ar);
                }
            }
            catch (Exception e)
            {
                // A failure at any step faults the whole operation.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnDeleteNodesComplete");
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region DeleteReferences Service

        #region Sync
        /// <summary>
        /// Deletes references from the server address space.
        /// </summary>
        /// <param name="referencesToDelete">References to be deleted in a single service call</param>
        /// <param name="settings">Service call settings</param>
        /// <returns>List of OPC UA status codes indicating whether delete operation for the references was successful.</returns>
        /// <exception cref="ServiceException">If an error occurred calling the service.</exception>
        public List<StatusCode> DeleteReferences(
            IList<DeleteReferencesItem> referencesToDelete,
            RequestSettings settings)
        {
            // Blocking form: it starts the operation without a callback.
            IAsyncResult result = BeginDeleteReferences(referencesToDelete, settings, null, null);

            // Waits for every batch and returns the status codes in input order.
            return EndDeleteReferences(result);
        }
        #endregion

        #region Async

        #region BeginDeleteReferences / EndDeleteReferences
        /// <summary>
        /// Begins an asynchronous invocation of the DeleteReferences service.
        /// </summary>
        /// <param name="referencesToDelete">References to be deleted in a single service call</param>
        /// <param name="settings">Service call settings</param>
        /// <param name="callback">The async callback to receive notification of the completion.</param>
        /// <param name="userData">Custom data that is passed to the callbacks.</param>
        /// <returns>The result handle that is needed by the EndDeleteReferences method.</returns>
        /// <exception cref="ServiceException">If the request fails.</exception>
        public IAsyncResult BeginDeleteReferences(
            IList<DeleteReferencesItem> referencesToDelete,
            RequestSettings settings,
            AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                // The null-safe count keeps tracing from throwing before the argument check.
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginDeleteReferences(Count={0}, SessionId={1})", referencesToDelete != null ? referencesToDelete.Count : 0, m_sessionId);
            }

            try
            {
                // The session must pass the state check before the argument is examined.
                CheckSessionState(State.Connected);
                if (referencesToDelete == null) throw new ArgumentNullException(nameof(referencesToDelete));
                RequestHeader requestHeader = GetRequestHeader(settings);

                // The header's TimeoutHint becomes the operation timeout. m_session and the
                // effective settings are captured for all batches.
                DeleteReferencesAsyncResult ar = new DeleteReferencesAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings ?? DefaultRequestSettings,
                    ReferencesToDelete = referencesToDelete,
                    CurrentReferencesToDelete = new DeleteReferencesItemCollection(),
                    Results = new List<StatusCode>(referencesToDelete.Count)
                };
                // start the operation.
                BeginDeleteReferences(ar);
                // The handle is returned once the first batch is in flight.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginDeleteReferences");
                }
            }
        }

        /// <summary>
        /// Completes an asynchronous invocation of the DeleteReferences service.
        /// </summary>
        /// <param name="result">The asynchronous operation handle.</param>
        /// <returns>List of OPC UA status codes indicating whether delete operation for the references was successful.</returns>
        public List<StatusCode> EndDeleteReferences(
            IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndDeleteReferences(SessionId={0})", m_sessionId);
            }

            try
            {
                // wait until complete.
                AsyncResultBase.WaitForComplete(result);
                // Valid only for handles from BeginDeleteReferences; the cast throws for any other
                // type.
                return ((DeleteReferencesAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndDeleteReferences");
                }
            }
        }
        #endregion

        #region BeginDeleteReferences Async Handling
        /// <summary>
        /// Builds and sends the next batch of references to delete, resuming at CurrentIndex and
        /// capped by MaxOperationsPerRequest when that limit is positive.
        /// </summary>
        private void BeginDeleteReferences(DeleteReferencesAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginDeleteReferences(SessionId={0})", m_sessionId);
            }
            try
            {
                // prepare next call parameters
                ar.CurrentReferencesToDelete.Clear();
                // With 7 references and a limit of 3, the batches are [0-2], [3-5] and [6].
                for (int i = ar.CurrentIndex; i < ar.ReferencesToDelete.Count; i++)
                {
                    // A limit of zero or below places all remaining references in one request.
                    if (ar.RequestSettings.MaxOperationsPerRequest > 0 && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentReferencesToDelete.Count)
                    {
                        break;
                    }

                    ar.CurrentReferencesToDelete.Add(ar.ReferencesToDelete[i]);
                    // CurrentIndex is the exclusive end of the batch once the loop ends.
                    ar.CurrentIndex++;
                }
                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    // For the last batch in the example, this logs Count 1 and the range [6 - 6].
                    TraceBase<TraceClientModuleInfo>.Data("-- Delete {0} references [{1} - {2}]", ar.CurrentReferencesToDelete.Count, ar.CurrentIndex - ar.CurrentReferencesToDelete.Count, ar.CurrentIndex-1);
                }
                // The request uses the session captured in ar, and OnDeleteReferencesComplete
                // continues the operation.
                ar.Session.BeginDeleteReferences(requestHeader, ar.CurrentReferencesToDelete, OnDeleteReferencesComplete, ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginDeleteReferences");
                }
            }
        }

        /// <summary>
        /// Completion callback for one DeleteReferences batch. It stores the batch's codes and
        /// either continues with the next batch or completes the operation.
        /// </summary>
        private void OnDeleteReferencesComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnDeleteReferencesComplete(SessionId={0})", m_sessionId);
            }

            DeleteReferencesAsyncResult ar = (DeleteReferencesAsyncResult)result.AsyncState;
            try
            {
                StatusCodeCollection results;
                DiagnosticInfoCollection diagnosticInfos;
                // The call is ended on the issuing session before the replacement check.
                ResponseHeader responseHeader = ar.Session.EndDeleteReferences(
                    result,
                    out results,
                    out diagnosticInfos);

                // check if session was activated.
                if (ar.Session != m_session)
                {
                    // If m_session has changed, the operation is abandoned and no further batches
                    // are sent.
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // Both checks use the current batch, whose length the response must match.
                ClientBase.ValidateResponse(results, ar.CurrentReferencesToDelete);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentReferencesToDelete);

                // save results.
                for (int i = 0; i < results.Count; i++)
                {
                    if (results[i] != StatusCodes.Good)
                    {
                        // Non-Good codes are rebuilt with their diagnostics by batch-relative
                        // index.
                        results[i] = new StatusCode(results[i], i, diagnosticInfos, responseHeader.StringTable);
                    }
                    // Appending in order keeps Results[k] matched with ReferencesToDelete[k].
                    ar.Results.Add(results[i]);
                }
                // check if all operations completed.
                if (ar.Results.Count >= ar.ReferencesToDelete.Count)
                {
                    // Completes once there is a result for every input reference.
                    ar.OperationCompleted();
                }
                else
                {
                    // Continues with the next contiguous batch.
                    BeginDeleteReferences(ar);
                }
            }
            catch (Exception e)
            {
                // Any exception faults the whole operation.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnDeleteReferencesComplete");
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region RegisterNodes Service

        #region Sync
        /// <summary>
        /// Registers one or more nodes for repeated use within a session.
        /// </summary>
        /// <param name="nodesToRegister">NodeIds to be registered in a single service call</param>
        /// <param name="settings">Service call settings</param>
        /// <returns>The result array</returns>
        /// <exception cref="ServiceException">If an error occurred calling the service.</exception>
        public List<NodeId> RegisterNodes(
            IList<NodeId> nodesToRegister,
            RequestSettings settings)
        {
            // Blocking form of RegisterNodes: Begin is called with no callback.
            IAsyncResult result = BeginRegisterNodes(nodesToRegister, settings, null, null);

            // Returns the list of NodeIds produced by the operation.
            return EndRegisterNodes(result);
        }
        #endregion

        #region Async

        #region BeginRegisterNodes / EndRegisterNodes
        /// <summary>
        /// Begins an asynchronous invocation of the RegisterNodes service.
        /// </summary>
        /// <param name="nodesToRegister">NodeIds to be registered in a single service call</param>
        /// <param name="settings">Service call settings</param>
        /// <param name="callback">The async callback to receive notification of the completion.</param>
        /// <param name="userData">Custom data that is passed to the callbacks.</param>
        /// <returns>The result handle that is needed by the EndRegisterNodes method.</returns>
        /// <exception cref="ServiceException">If the request fails.</exception>
        public IAsyncResult BeginRegisterNodes(
            IList<NodeId> nodesToRegister,
            RequestSettings settings,
            AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                // The null-safe count keeps tracing from throwing before the argument check.
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginRegisterNodes(Count={0}, SessionId={1})", nodesToRegister != null ? nodesToRegister.Count : 0, m_sessionId);
            }

            try
            {
                // The state is checked before the argument.
                CheckSessionState(State.Connected);
                if (nodesToRegister == null) throw new ArgumentNullException(nameof(nodesToRegister));
                RequestHeader requestHeader = GetRequestHeader(settings);

                // The list named CurrentNodesToAdd is the batch buffer for this register
                // operation. Results is presized to the number of nodes to register.
                RegisterNodesAsyncResult ar = new RegisterNodesAsyncResult(callback, userData, (int)requestHeader.TimeoutHint)
                {
                    Session = m_session,
                    RequestSettings = settings ?? DefaultRequestSettings,
                    NodesToRegister = nodesToRegister,
                    CurrentNodesToAdd = new NodeIdCollection(),
                    Results = new List<NodeId>(nodesToRegister.Count)
                };
                // start the operation.
                BeginRegisterNodes(ar);
                // The handle is returned after the private BeginRegisterNodes overload has been
                // handed ar.
                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginRegisterNodes");
                }
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
