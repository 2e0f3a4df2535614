#region Using Directives
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

using NormeTra.UaBase;
#endregion

namespace NormeTra.UaClient
{
    /// <summary>
    /// Represents a session with an Server.
    /// </summary>
    public partial class Session : IDisposable, IMapperContext
    {
        #region HistoryUpdate (contains code related and needed for HistoryUpdate)

        #region Delete at Time

        /// <summary>
        /// Begins an asynchronous History Delete at Time operation.
        /// </summary>
        /// <param name="nodesToDelete">Parameters defining the history delete information.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="userData">The user data.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginHistoryDeleteAtTime(IList<DeleteAtTimeDetails> nodesToDelete, RequestSettings settings, AsyncCallback callback, object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginHistoryDeleteAtTime(Count={0}, SessionId={1})",
                    new object[] { nodesToDelete != null ? nodesToDelete.Count : 0, m_sessionId });
            }

            try
            {
                // Calls on a session that is not connected fail before any state is built.
                CheckSessionState(State.Connected);

                // check parameters.
                if (nodesToDelete == null || nodesToDelete.Count == 0)
                {
                    // An empty list is rejected with the same exception as null, so at least one
                    // item is always sent.
                    throw new ArgumentNullException("nodesToDelete");
                }

                // Null settings fall back to the session defaults before the timeout and batch
                // limit are read from them.
                settings = (settings != null) ? settings : DefaultRequestSettings;

                // start the operation.
                HistoryUpdateDataAsyncResult result = new HistoryUpdateDataAsyncResult(callback, userData, settings.OperationTimeout);
                // The session captured here is compared on completion to detect a session that was
                // replaced in the meantime.
                result.Session = m_session;
                result.RequestSettings = settings;
                result.NodesToUpdate = new List<ExtensionObject>();
                result.CurrentNodesToUpdate = new ExtensionObjectCollection();
                result.Results = new List<HistoryDataUpdateResult>();

                foreach (var nodes in nodesToDelete)
                {
                    // Each details object is wrapped so it can travel in the generic update
                    // request alongside other detail types.
                    result.NodesToUpdate.Add(new ExtensionObject(nodes));
                }
                // The first batch is sent before returning. Later batches start from the
                // completion callback.
                BeginHistoryUpdateData(result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryDeleteAtTime");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous History Delete at Time operation.
        /// </summary>
        /// <param name="result">The result from the call to BeginHistoryDeleteAtTime.</param>
        /// <returns>List of resulting types.</returns>
        public List<HistoryDataUpdateResult> EndHistoryDeleteAtTime(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryDeleteAtTime(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                // wait for an operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // return results.
                return ((HistoryUpdateDataAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryDeleteAtTime");
                }
            }
        }

        #endregion

        #region HistoryReadEvent

        /// <summary>
        /// Reads the event history for one or more nodes.
        /// </summary>
        /// <param name="nodesToRead">A list containing list of nodes to read</param>
        /// <param name="details">A detailed information about the read operation</param>
        /// <returns>A list of history data for all the nodes</returns>
        public List<HistoryEventReadResult> HistoryReadEvent(
            IList<HistoryReadValueId> nodesToRead,
            ReadEventDetails details)
        {
            // This is the blocking form. It starts the async call and waits in End, which rethrows
            // any fault.
            IAsyncResult result = BeginHistoryReadEvent(nodesToRead, details, null, null, null);
            return EndHistoryReadEvent(result);
        }

        /// <summary>
        /// Reads the event history for one or more nodes with settings.
        /// </summary>
        /// <param name="nodesToRead">A list containing list of nodes to read</param>
        /// <param name="details">A detailed information about the read operation</param>
        /// <param name="settings">The settings to use when making the call.</param>
        /// <returns>A list of history data for all the nodes</returns>
        public List<HistoryEventReadResult> HistoryReadEvent(
            IList<HistoryReadValueId> nodesToRead,
            ReadEventDetails details,
            RequestSettings settings)
        {
            IAsyncResult result = BeginHistoryReadEvent(nodesToRead, details, settings, null, null);
            return EndHistoryReadEvent(result);
        }

        /// <summary>
        /// Begins an asynchronous History Read Event operation.
        /// </summary>
        /// <param name="nodesToRead">List containing list of nodes to read</param>
        /// <param name="details">A detailed information about the read operation</param>
        /// <param name="callback">The callback to invoke when the operation completes.</param>
        /// <param name="userData">User defined data to pass to the callback.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginHistoryReadEvent(
            IList<HistoryReadValueId> nodesToRead,
            ReadEventDetails details,
            AsyncCallback callback,
            object userData)
        {
            return BeginHistoryReadEvent(nodesToRead, details, null, callback, userData);
        }

        /// <summary>
        /// Begins an asynchronous History Read Event operation with settings.
        /// </summary>
        /// <param name="nodesToRead">List containing list of nodes to read</param>
        /// <param name="details">A detailed information about the read operation</param>
        /// <param name="settings">The settings to use when making the call.</param>
        /// <param name="callback">The callback to invoke when the operation completes.</param>
        /// <param name="userData">User defined data to pass to the callback.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginHistoryReadEvent(
            IList<HistoryReadValueId> nodesToRead,
            ReadEventDetails details,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginHistoryReadEvent(Count={0}, SessionId={1})",
                    new object[] { nodesToRead != null ? nodesToRead.Count : 0, m_sessionId });
            }

            try
            {
                // The session state is checked first, so nothing is sent on a session that is not
                // connected.
                CheckSessionState(State.Connected);

                // check parameters.
                if (nodesToRead == null || nodesToRead.Count == 0)
                {
                    // An empty list is treated like null and rejected before any request is built.
                    throw new ArgumentNullException("nodesToRead");
                }
                if (details == null)
                {
                    throw new ArgumentNullException("details");
                }

                // The defaults must be applied before the constructor below reads
                // OperationTimeout.
                settings = (settings != null) ? settings : DefaultRequestSettings;

                // start the operation.
                HistoryReadEventAsyncResult result = new HistoryReadEventAsyncResult(callback, userData, settings.OperationTimeout);
                // The session is captured here so the completion handler can tell whether it has
                // since been replaced.
                result.Session = m_session;
                result.RequestSettings = settings;
                result.Details = details;
                // Continuation points are kept on the server so the caller can page through
                // further events using the ContinuationPoint saved in each result.
                result.ReleaseContinuationPoints = false;
                // The caller's list is stored by reference and read batch by batch, so it must not
                // change until the operation completes.
                result.NodesToRead = nodesToRead;
                result.CurrentNodesToRead = new HistoryReadValueIdCollection();
                result.Results = new List<HistoryEventReadResult>();

                // This sends the first batch. The remaining batches are chained from
                // OnHistoryReadEventComplete.
                BeginHistoryReadEvent(result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryReadEvent");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous ReadEventHistory operation.
        /// </summary>
        /// <param name="result">The result from the call to BeginHistoryReadEvent.</param>
        /// <returns>List of resulting types.</returns>
        public List<HistoryEventReadResult> EndHistoryReadEvent(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryReadEvent(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                // wait for an operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // return results.
                return ((HistoryReadEventAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryReadEvent");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous History Read Event operation.
        /// </summary>
        private void BeginHistoryReadEvent(HistoryReadEventAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginHistoryReadEvent(SessionId={0})", m_sessionId);
            }

            try
            {
                // construct read value ids from node id collection. 
                result.CurrentNodesToRead.Clear();

                // Batches resume from CurrentIndex, so each call sends the next slice of
                // NodesToRead. For example, with 250 nodes and MaxOperationsPerRequest 100, three
                // requests go out covering 0-99, 100-199 and 200-249.
                for (int ii = result.CurrentIndex; ii < result.NodesToRead.Count; ii++)
                {
                    // limit nodes per request.
                    if (result.RequestSettings.MaxOperationsPerRequest > 0 &&
                        result.RequestSettings.MaxOperationsPerRequest <= result.CurrentNodesToRead.Count)
                    {
                        break;
                    }

                    // fetch next value.
                    result.CurrentNodesToRead.Add(result.NodesToRead[ii]);
                    // CurrentIndex advances only for nodes actually added. This keeps the next
                    // batch starting exactly where this one stopped.
                    result.CurrentIndex++;
                }

                // read values.
                var requestHeader = GetRequestHeader(result.RequestSettings);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    // The range shows the input positions of this batch. For 100 items ending at
                    // CurrentIndex 200, it prints [100 - 199].
                    TraceBase<TraceClientModuleInfo>.Data("-- Read event history of {0} nodes [{1} - {2}]",
                        result.CurrentNodesToRead.Count,
                        result.CurrentIndex - result.CurrentNodesToRead.Count,
                        result.CurrentIndex - 1);
                }

                result.Session.BeginHistoryRead(
                    requestHeader,
                    new ExtensionObject(result.Details),
                    TimestampsToReturn.Both,
                    result.ReleaseContinuationPoints,
                    result.CurrentNodesToRead,
                    OnHistoryReadEventComplete,
                    result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginHistoryReadEvent");
                }
            }
        }

        /// <summary>
        /// Handles the completion of an async History Read event operation.
        /// </summary>
        private void OnHistoryReadEventComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnHistoryReadEventComplete(SessionId={0})", m_sessionId);
            }

            HistoryReadEventAsyncResult ar = (HistoryReadEventAsyncResult)result.AsyncState;

            try
            {
                // complete the sync operation.
                HistoryReadResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                ResponseHeader responseHeader = ar.Session.EndHistoryRead(
                    result,
                    out results,
                    out diagnosticInfos);

                // The session may have been replaced while this request was in flight. A reply
                // from an old session must not be merged into the results or start another batch,
                // so the operation ends as abandoned instead.
                if (!ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check that the server returned all expected results.
                ClientBase.ValidateResponse(results, ar.CurrentNodesToRead);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentNodesToRead);

                // chck for error.
                for (int jj = 0; jj < results.Count; jj++)
                {
                    if (StatusCode.IsBad(results[jj].StatusCode))
                    {
                        // A bad code is rebuilt with its diagnostic info, which is looked up by
                        // the result's position jj within this batch and the response's string
                        // table.
                        results[jj].StatusCode = new StatusCode(results[jj].StatusCode, jj, diagnosticInfos, responseHeader.StringTable);
                    }

                    // save result.
                    ar.Results.Add(new HistoryEventReadResult()
                    {
                        StatusCode = results[jj].StatusCode,
                        ContinuationPoint = results[jj].ContinuationPoint
                    });

                    // save data.
                    if (results[jj].HistoryData != null)
                    {
                        // Only a HistoryEvent body fills Events. Any other or missing body leaves
                        // Events unset while the status and continuation point are still recorded.
                        HistoryEvent body = results[jj].HistoryData.Body as HistoryEvent;

                        if (body != null)
                        {
                            // The entry just added is the last one in the list, so this attaches
                            // the events to the node they belong to.
                            ar.Results[ar.Results.Count - 1].Events = body.Events;
                        }
                    }
                }

                // check if all nodes have been read.
                if (ar.Results.Count >= ar.NodesToRead.Count)
                {
                    ar.OperationCompleted();
                    return;
                }

                // read the values associated with the next batch.
                BeginHistoryReadEvent(ar);
            }
            catch (Exception e)
            {
                // Any failure, including validation or a failed next batch, faults the whole
                // operation. Results gathered from earlier batches are still not returned as
                // success.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnHistoryReadEventComplete");
                }
            }
        }
        #endregion

        #region HistoryUpdateEvent

         /// <summary>
        /// Updates the event history for one or more nodes.
        /// </summary>
        /// <param name="nodesToUpdate">List containing information about the history to update</param>
        /// <returns>A list of history update results</returns>
        public List<HistoryEventUpdateResult> HistoryUpdateEvent(
            IList<UpdateEventDetails> nodesToUpdate)
        {
            // This is the blocking form, built from the async pair with default settings.
            IAsyncResult result = BeginHistoryUpdateEvent(nodesToUpdate, null, null, null);
            return EndHistoryUpdateEvent(result);
        }

        /// <summary>
        /// Updates the event history for one or more nodes with request settings.
        /// </summary>
        /// <param name="nodesToUpdate">List containing information about the history to update</param>
        /// <param name="settings">The settings to use when making the call.</param>
        /// <returns>A list of history update results</returns>
        public List<HistoryEventUpdateResult> HistoryUpdateEvent(
            IList<UpdateEventDetails> nodesToUpdate,
            RequestSettings settings)
        {
            IAsyncResult result = BeginHistoryUpdateEvent(nodesToUpdate, settings, null, null);
            return EndHistoryUpdateEvent(result);
        }

        /// <summary>
        /// Begins an asynchronous History Update Event operation.
        /// </summary>
        /// <param name="nodesToUpdate">The list containing information about the history to update</param>
        /// <param name="settings">The settings to use when making the call.</param>
        /// <param name="callback">The callback to invoke when the operation completes.</param>
        /// <param name="userData">User defined data to pass to the callback.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginHistoryUpdateEvent(
            IList<UpdateEventDetails> nodesToUpdate,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginHistoryUpdateEvent(Count={0}, SessionId={1})",
                    new object[] { nodesToUpdate != null ? nodesToUpdate.Count : 0, m_sessionId });
            }

            try
            {
                CheckSessionState(State.Connected);

                // check parameters.
                if (nodesToUpdate == null || nodesToUpdate.Count == 0)
                {
                    // Empty input is rejected, so the completion check never sees zero expected
                    // results.
                    throw new ArgumentNullException("nodesToUpdate");
                }

                // Settings must be non-null before OperationTimeout and MaxOperationsPerRequest
                // are read.
                settings = (settings != null) ? settings : DefaultRequestSettings;

                // start the operation.
                HistoryUpdateEventAsyncResult result = new HistoryUpdateEventAsyncResult(
                    callback, userData, settings.OperationTimeout);
                // The session is captured for the replacement check done on completion.
                result.Session = m_session;
                result.RequestSettings = settings;
                result.NodesToUpdate = new List<ExtensionObject>();
                result.CurrentNodesToUpdate = new ExtensionObjectCollection();
                result.Results = new List<HistoryEventUpdateResult>();

                foreach (var nodes in nodesToUpdate)
                {
                    // Each detail is wrapped as an ExtensionObject, the form the HistoryUpdate
                    // request carries.
                    result.NodesToUpdate.Add(new ExtensionObject(nodes));
                }
                // This sends the first batch. The completion callback sends the rest.
                BeginHistoryUpdateEvent(result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryUpdateEvent");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous UpdateEventHistory operation.
        /// </summary>
        /// <param name="result">The result from the call to BeginHistoryUpdateEvent.</param>
        /// <returns>List of resulting types.</returns>
        public List<HistoryEventUpdateResult> EndHistoryUpdateEvent(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryUpdateEvent(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                // wait for an operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // return results.
                return ((HistoryUpdateEventAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryUpdateEvent");
                }
            }
        }

        /// <summary>
        /// Begins an asynchronous History Update Event operation.
        /// </summary>
        private void BeginHistoryUpdateEvent(HistoryUpdateEventAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginHistoryUpdateData(SessionId={0})", m_sessionId);
            }

            try
            {
                // construct read value ids from node id collection. 
                result.CurrentNodesToUpdate.Clear();

                // Batches resume from CurrentIndex, so repeated calls walk through NodesToUpdate
                // in order. With 5 items and a limit of 2, the batches are [0-1], [2-3] and [4].
                for (int ii = result.CurrentIndex; ii < result.NodesToUpdate.Count; ii++)
                {
                    // limit nodes per request.
                    if (result.RequestSettings.MaxOperationsPerRequest > 0 &&
                        result.RequestSettings.MaxOperationsPerRequest <= result.CurrentNodesToUpdate.Count)
                    {
                        break;
                    }

                    // fetch next value.
                    result.CurrentNodesToUpdate.Add(result.NodesToUpdate[ii]);
                    // CurrentIndex must advance together with each Add. Otherwise the next batch
                    // would resend or skip items.
                    result.CurrentIndex++;
                }

                // update values.
                var requestHeader = GetRequestHeader(result.RequestSettings);

                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    // The range shows the input positions covered by this batch, computed back
                    // from CurrentIndex.
                    TraceBase<TraceClientModuleInfo>.Data("-- Update event history of {0} nodes [{1} - {2}]",
                        result.CurrentNodesToUpdate.Count,
                        result.CurrentIndex - result.CurrentNodesToUpdate.Count,
                        result.CurrentIndex - 1);
                }

                result.Session.BeginHistoryUpdate(
                    requestHeader,
                    result.CurrentNodesToUpdate,
                    OnHistoryUpdateEventComplete,
                    result);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginHistoryUpdateData");
                }
            }
        }

        /// <summary>
        /// Handles the completion of an async History Update operation.
        /// </summary>
        private void OnHistoryUpdateEventComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnHistoryUpdateEventComplete(SessionId={0})", m_sessionId);
            }

            HistoryUpdateEventAsyncResult ar = (HistoryUpdateEventAsyncResult)result.AsyncState;

            try
            {
                // complete the sync operation.
                HistoryUpdateResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                ResponseHeader responseHeader = ar.Session.EndHistoryUpdate(
                    result,
                    out results,
                    out diagnosticInfos);

                // The session may have been replaced while this batch was in flight. A reply from
                // an old session is discarded and the whole operation ends as abandoned, with no
                // further batches sent.
                if (!ReferenceEquals(ar.Session, m_session))
                {
                    ar.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // check that the server returned all expected results.
                ClientBase.ValidateResponse(results, ar.CurrentNodesToUpdate);
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, ar.CurrentNodesToUpdate);

                // chck for error.
                for (int jj = 0; jj < results.Count; jj++)
                {
                    if (StatusCode.IsBad(results[jj].StatusCode))
                    {
                        // The diagnostic lookup uses jj, the position within this batch, not the
                        // position within the whole input list.
                        results[jj].StatusCode = new StatusCode(results[jj].StatusCode, jj, diagnosticInfos, responseHeader.StringTable);
                    }

                    // save results
                    var item = new HistoryEventUpdateResult();
                    item.StatusCode = results[jj].StatusCode;
                    // This is always created, so OperationResults on a returned item is never
                    // null.
                    item.OperationResults = new List<StatusCode>();

                    IList<StatusCode> OperationResults = results[jj].OperationResults;
                    IList<DiagnosticInfo> ItemDiagnosticInfos = results[jj].DiagnosticInfos;
                    // A null OperationResults leaves the item with an empty list rather than null,
                    // so callers can always enumerate it.
                    if (OperationResults != null)
                    {
                        for (int ii = 0; ii < OperationResults.Count; ii++)
                        {
                            if (StatusCode.IsBad(OperationResults[ii]))
                            {
                                // Per-operation codes are resolved against this node's own
                                // DiagnosticInfos, indexed by the operation position ii, not the
                                // batch-level list.
                                OperationResults[ii] = new StatusCode(
                                    OperationResults[ii],
                                    ii,
                                    ItemDiagnosticInfos,
                                    responseHeader.StringTable);
                            }

                            item.OperationResults.Add(OperationResults[ii]);
                        }
                    }

                    ar.Results.Add(item);
                }

                // check if all nodes have been updateed.
                if (ar.Results.Count >= ar.NodesToUpdate.Count)
                {
                    ar.OperationCompleted();
                    return;
                }

                // update the values associated with the next batch.
                BeginHistoryUpdateEvent(ar);
            }
            catch (Exception e)
            {
                // Any exception, including one thrown while starting the next batch, faults the
                // operation so the End call does not wait forever.
                ar.Fault(e);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnHistoryUpdateEventComplete");
                }
            }
        }

        #endregion

        #region HistoryDeleteEvent

        /// <summary>
        /// Updates the event history for one or more nodes.
        /// </summary>
        /// <param name="nodesToUpdate">List containing information about the history to delete</param>
        /// <returns>A list of history update results</returns>
        public List<HistoryEventUpdateResult> HistoryDeleteEvent(
            IList<DeleteEventDetails> nodesToUpdate)
        {
            // This is the blocking form, built from the async pair with default settings.
            IAsyncResult result = BeginHistoryDeleteEvent(nodesToUpdate, null, null, null);
            return EndHistoryDeleteEvent(result);
        }

        /// <summary>
        /// Updates the event history for one or more nodes with request settings.
        /// </summary>
        /// <param name="nodesToUpdate">List containing information about the history to delete</param>
        /// <param name="settings">The settings to use when making the call.</param>
        /// <returns>A list of history update results</returns>
        public List<HistoryEventUpdateResult> HistoryDeleteEvent(
            IList<DeleteEventDetails> nodesToUpdate,
            RequestSettings settings)
        {
            IAsyncResult result = BeginHistoryDeleteEvent(nodesToUpdate, settings, null, null);
            return EndHistoryDeleteEvent(result);
        }

        /// <summary>
        /// Begins an asynchronous History Delete Event operation.
        /// </summary>
        /// <param name="nodesToUpdate">The list containing information about the history to delete</param>
        /// <param name="settings">The settings to use when making the call.</param>
        /// <param name="callback">The callback to invoke when the operation completes.</param>
        /// <param name="userData">User defined data to pass to the callback.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginHistoryDeleteEvent(
            IList<DeleteEventDetails> nodesToUpdate,
            RequestSettings settings,
            AsyncCallback callback,
            object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginHistoryDeleteEvent(Count={0}, SessionId={1})",
                    new object[] { nodesToUpdate != null ? nodesToUpdate.Count : 0, m_sessionId });
            }

            try
            {
                CheckSessionState(State.Connected);

                // check parameters.
                if (nodesToUpdate == null || nodesToUpdate.Count == 0)
                {
                    // Empty input is rejected, just as null input is.
                    throw new ArgumentNullException("nodesToUpdate");
                }

                // Settings must be non-null before OperationTimeout is read below.
                settings = (settings != null) ? settings : DefaultRequestSettings;

                // start the operation.
                HistoryUpdateEventAsyncResult result = new HistoryUpdateEventAsyncResult(
                    callback, userData, settings.OperationTimeout);
                // The session is captured for the replacement check done on completion.
                result.Session = m_session;
                result.RequestSettings = settings;
                result.NodesToUpdate = new List<ExtensionObject>();
                result.CurrentNodesToUpdate = new ExtensionObjectCollection();
                result.Results = new List<HistoryEventUpdateResult>();

                foreach (var nodes in nodesToUpdate)
                {
                    // Delete details use the same wrapped update path and result type as event
                    // updates, because both go through the HistoryUpdate service.
                    result.NodesToUpdate.Add(new ExtensionObject(nodes));
                }
                // This reuses the event update batching and completion handler, so deletes return
                // HistoryEventUpdateResult entries.
                BeginHistoryUpdateEvent(result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryDeleteEvent");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous UpdateEventHistory operation.
        /// </summary>
        /// <param name="result">The result from the call to BeginHistoryDeleteEvent.</param>
        /// <returns>List of resulting types.</returns>
        public List<HistoryEventUpdateResult> EndHistoryDeleteEvent(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryDeleteEvent(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                // wait for an operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // return results.
                return ((HistoryUpdateEventAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryDeleteEvent");
                }
            }
        }
        #endregion

        #endregion
        #region AddNodes

        /// <summary>
        /// Adds one or more nodes.
        /// </summary>
        /// <param name="nodesToAdd">List containing information about the nodes to add</param>
        /// <param name="settings">The settings to use when making the call.</param>
        /// <returns>A list of add node results</returns>
        public List<AddNodesResult> AddNodes(
        IList<AddNodesItem> nodesToAdd,
        RequestSettings settings)
        {
            // This is the blocking form. Null settings are allowed and fall back to the defaults.
            IAsyncResult result = BeginAddNodes(nodesToAdd, settings, null, null);
            return EndAddNodes(result);
        }

        /// <summary>
        /// Begins an asynchronous AddNodes operation.
        /// </summary>
        /// <param name="nodesToAdd">List containing information about the nodes to add</param>
        /// <param name="settings">The settings to use when making the call.</param>
        /// <param name="callback">The callback to invoke when the operation completes.</param>
        /// <param name="userData">User defined data to pass to the callback.</param>
        /// <returns>The async result.</returns>
        public IAsyncResult BeginAddNodes(
        IList<AddNodesItem> nodesToAdd,
        RequestSettings settings,
        AsyncCallback callback,
        object userData)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginAddNodes(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                CheckSessionState(State.Connected);

                // check parameters.
                if (nodesToAdd == null)
                {
                    throw new ArgumentNullException("nodesToAdd");
                }

                RequestHeader requestHeader = GetRequestHeader(settings);

                // start the operation.
                AddNodesAsyncResult result = new AddNodesAsyncResult(callback, userData, (int)requestHeader.TimeoutHint);
                // The session is captured so completion can run against the same session that sent
                // the request.
                result.Session = m_session;
                // The stored settings are never null, even when the header was built from null
                // settings.
                result.RequestSettings = (settings != null) ? settings : DefaultRequestSettings;
                result.NodesToAdd = nodesToAdd;
                result.CurrentNodesToAdd = new AddNodesItemCollection();
                // The list is presized to the number of nodes, with one result expected per node.
                result.Results = new List<AddNodesResult>(nodesToAdd.Count);

                BeginAddNodes(result);

                return result;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginAddNodes");
                }
            }
        }

        /// <summary>
        /// Finishes an asynchronous AddNodes operation.
        /// </summary>
        /// <param name="result">The result from the call to BeginAddNodes.</param>
        /// <returns>List of resulting types.</returns>
        /// <exception cref="ServiceResultException">If the status code for the service is bad.</exception>
        public List<AddNodesResult> EndAddNodes(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndAddNodes(SessionId={0})",
                    m_sessionId);
            }

            try
            {
                // wait for an operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // return results.
                return ((AddNodesAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndAddNodes");
                }
            }
        }
        #endregion
    }
}
