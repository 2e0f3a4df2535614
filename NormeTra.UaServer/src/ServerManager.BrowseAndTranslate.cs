/*
 * Runs the asynchronous Browse, BrowseNext and TranslateBrowsePathsToNodeIds requests by splitting
 * each request into one operation per item and collecting the per-item results on a shared data
 * block. The Begin methods validate the request, put either an immediate error result or a null
 * placeholder at each item's position, and hand the remaining items to node managers along with a
 * completion callback and the data block. The callbacks and the synchronous error paths write
 * results under a lock on the data block and call its OperationComplete method. Whichever caller
 * sees it report true runs the matching End method, which fills the response and passes it to the
 * async completion path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using TraceServerModule = NormeTra.UaBase.TraceBase<NormeTra.UaServer.TraceServerModuleInfo>;

namespace NormeTra.UaServer
{
    public partial class ServerManager
    {
        #region Private Methods
        /// <summary>    
        /// Set the results and diagnostics for an asynchronous Browse request.
        /// </summary>
        private void EndBrowse(BrowseAsyncRequestData data, bool doNotBlockThread)
        {
            // Entered once every browse operation of a request has reported; it turns the
            // collected per-item results into a BrowseResponse. The entry and exit trace calls
            // bracket the whole method.
            if (TraceServerModule.IncludeInterfaceCall)
            {
                TraceServerModule.InterfaceCall("=> ServerManager.EndBrowse");
            }

            // Exceptions raised while building or delivering the response are not rethrown but
            // passed to OnAsyncRequestError together with the context and incoming request.
            try
            {
                // show input parameters.
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    // Trace output only: three parallel lists with one entry per result, giving
                    // status codes, reference counts and continuation point bytes.
                    TraceServerModule.InterfaceCall("BrowseResults={0}", new Variant(new List<StatusCode>(from i in data.Results select i.StatusCode)));
                    TraceServerModule.InterfaceCall("References.Count={0}", new Variant(new List<int>(from i in data.Results select i.References.Count)));
                    TraceServerModule.InterfaceCall("ContinuationPoints={0}", new Variant(new List<byte[]>(from i in data.Results select i.ContinuationPoint)));
                }
                
                // Ignore successfully completed requests that have timed out.
                if (data.Context.OperationStatus == StatusCodes.BadTimeout) return;

                // assign response
                bool diagnosticsExist = false;
                // Reached only when the context is not marked BadTimeout; a timed-out request
                // returns above without a response being set here. Every result slot is checked.
                for (int i = 0; i < data.Results.Count; i++)
                {
                    if (data.Results[i] == null)
                    {
                        // A slot that is still null has had no result written by a callback or an
                        // error path. BadUnexpectedError keeps one result per requested item and
                        // lets the status projection below run without a null.
                        data.Results[i] = new BrowseResult() { StatusCode = StatusCodes.BadUnexpectedError };
                    }

                    // One status code carrying diagnostics is enough to build diagnostics for the
                    // whole result list.
                    if (data.Results[i].StatusCode.Diagnostics != null)
                    {
                        diagnosticsExist = true;
                    }
                }

                if (diagnosticsExist)
                {
                    // Built from every status code in result order, so each diagnostic entry lines
                    // up with the result at the same position. When no status has diagnostics,
                    // DiagnosticInfos keeps whatever value the data block already held.
                    data.DiagnosticInfos = CreateDiagnostics(data.Context,from c in data.Results select c.StatusCode  );
                }

                // build response.
                var lResponse = new BrowseResponse {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos,
                };

                // The response must be attached to the incoming request before
                // OnAsyncRequestComplete is called, because that call receives the incoming
                // request.
                data.Incoming.Response = lResponse;
                // doNotBlockThread is passed through unchanged from whoever finished the last
                // operation.
                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception e)
            {
                OnAsyncRequestError(
                    data.Context,
                    data.Incoming,
                    doNotBlockThread,
                    e);
        }
            finally
            {
                // Placed in finally so the exit trace is also written after the early timeout
                // return and after an error.
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    TraceServerModule.InterfaceCall("<= ServerManager.EndBrowse");
                }
            }
        }        
       
        /// <summary>    
        /// Begin an asynchronous BrowseNext request.
        /// </summary>
        private void BeginBrowseNext(RequestContext context)
        {
            // Restores each continuation point of a BrowseNext request from the session and
            // resumes the browse on the node manager that owns it. The response is built later by
            // EndBrowseNext, either here or from OnBrowseNextComplete.
            if (TraceServerModule.IncludeInterfaceCall)
            {
                TraceServerModule.InterfaceCall("=> ServerManager.BeginBrowseNext");
            }

            try
            {
                // extract parameters.
                var lIncoming = context.Incoming;
                // The cast assumes the request routed to this method is a BrowseNextRequest. There
                // is no catch block, so any exception leaves the method after the exit trace runs.
                var lRequest = (BrowseNextRequest)lIncoming.Request;

                // check for empty request.
                if (lRequest.ContinuationPoints == null || lRequest.ContinuationPoints.Count == 0)
                {
                    // Rejects the whole request rather than single items; the StatusException
                    // leaves this method unhandled.
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // show input parameters.
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    TraceServerModule.InterfaceCall("ContinuationPoints.Count={0}", lRequest.ContinuationPoints.Count);
                    TraceServerModule.InterfaceCall("ContinuationPoints={0}", new Variant(lRequest.ContinuationPoints));
                    TraceServerModule.InterfaceCall("ReleaseContinuationPoints={0}", lRequest.ReleaseContinuationPoints);
                }

                // create the result, continuation point and operation lists.
                var lResults = new BrowseResultCollection(lRequest.ContinuationPoints.Count);
                // lContinuationPoints and lOperationHandles grow together, one entry per restored
                // point, so position ii in one list matches position ii in the other.
                var lContinuationPoints = new List<ContinuationPoint>(lRequest.ContinuationPoints.Count);
                var lOperationHandles = new List<BrowseOperationHandle>(lRequest.ContinuationPoints.Count);

                // create data block to store data for the asynchronous request.
                var lData = new BrowseNextAsyncRequestData {
                    Context = context,
                    Incoming = lIncoming,
                    Request = lRequest,
                    Results = lResults,
                    ContinuationPoints = new List<ContinuationPoint>(),
                    OperationCount = lRequest.ContinuationPoints.Count
                };
                
                // Becomes true when any OperationComplete call made in this method reports true,
                // which means every item has a result before this method ends.
                bool operationComplete = false;

                // restore each continuation point.
                for (int ii = 0; ii < lRequest.ContinuationPoints.Count; ii++)
                {
                    // restore the continuation point.
                    ContinuationPoint cp = context.Session.RestoreContinuationPoint(lRequest.ContinuationPoints[ii]);

                    // return error for invalid result.
                    if (cp == null)
                    {
                        // A point the session cannot restore gets its error result at once. It is
                        // also counted through OperationComplete right away, because
                        // OperationCount covers every requested item, valid or not.
                        lock (lData)
                        {
                            lResults.Add(new BrowseResult() {StatusCode = StatusCodes.BadContinuationPointInvalid});
                            operationComplete |= lData.OperationComplete();
                        }

                        continue;
                    }

                    // save the continuation point.
                    lock (lData)
                    {
                        // Appended only for restored points. This keeps the list dense, so its
                        // count minus one, taken below, is this point's position.
                        lContinuationPoints.Add(cp);
                    }

                    // initialize operation which will be passed back when the operation completes.    
                    lOperationHandles.Add(new BrowseOperationHandle(cp.NodeToBrowse, cp.ViewToBrowse)
                    {
                        Index = ii,
                        ContinuationPointIndex = lContinuationPoints.Count - 1
                    });

                    // The null placeholder at position ii keeps the results in request order.
                    // Either the callback or the error path below replaces it.
                    lResults.Add(null);

                    lock (lData)
                    {
                        // The callback reads this list through ContinuationPointIndex. Entries are
                        // appended in the same order as lContinuationPoints, so both lists hold
                        // the same point at the same index.
                        lData.ContinuationPoints.Add(cp);
                    }
                }

                // begin the asynchronous operation on the NodeManager instances.
                if (lContinuationPoints.Count > 0)
                {
                    // Example: points A, B, C where B is invalid. The handles are A with Index 0
                    // and ContinuationPointIndex 0, and C with Index 2 and ContinuationPointIndex
                    // 1. Result slot 1 already holds BadContinuationPointInvalid.
                    for (int ii = 0; ii < lOperationHandles.Count; ii++)
                    {
                        BrowseOperationHandle lOperationHandle = lOperationHandles[ii];
                        ContinuationPoint lContinuationPoint = lContinuationPoints[ii];

                        // access NodeManager.
                        StatusCode lError = lContinuationPoint.NodeManager.BeginBrowse(
                            context,
                            lOperationHandle,
                            lContinuationPoint,
                            lRequest.ReleaseContinuationPoints,
                            new BrowseCompletedEventHandler(OnBrowseNextComplete),
                            lData);

                        // check for errors.
                        if (StatusCode.IsBad(lError))
                        {
                            lock (lData)
                            {
                                // The slot is addressed by the handle's Index, the item's position
                                // in the request, not by ii, which counts only the dispatched
                                // handles.
                                lResults[lOperationHandle.Index] = new BrowseResult() {StatusCode = lError};
                                operationComplete |= lData.OperationComplete();
                            }
                        }
                    }
                }
                
                // check if all operations complete.
                if (operationComplete)
                {
                    // Runs when every item was finished inside this method, for example when all
                    // points were invalid or every node manager refused at once. The response is
                    // then built on this thread with doNotBlockThread false.
                    EndBrowseNext(lData, false);
                }
            }
            finally
            {
                // The exit trace runs on the normal path and when an exception leaves the method.
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    TraceServerModule.InterfaceCall("<= ServerManager.BeginBrowseNext");
                }
            }
        }

        /// <summary>    
        /// Called when an asynchronous BrowseNext operation completes.
        /// </summary>
        private void OnBrowseNextComplete(
            BrowseOperationHandle handle,
            object userData,
            BrowseResult browseResult,
            ContinuationPoint continuationPoint,
            bool doNotBlockThread)
        {            
            // Callback passed to the node manager's BeginBrowse. It receives the operation handle
            // and, as userData, the data block created in BeginBrowseNext.
            if (TraceServerModule.IncludeProgramFlow)
            {
                TraceServerModule.ProgramFlow("=> ServerManager.OnBrowseNextComplete");
            }

            try
            {              
                // The lock below needs a non-null data block; any exception in this method is
                // caught and traced further down.
                var data = userData as BrowseNextAsyncRequestData;
                                    
                // this method is called by the node manager when a the operation has been completed.
                bool operationComplete = false;

                // only one call can updated the data block at the same time.
                lock (data)
                {
                    // Stored at the item's original request position taken from the handle.
                    data.Results[handle.Index] = browseResult;

                    // apply continuation point settings.
                    for (int ii = 0; ii < browseResult.References.Count; ii++)
                    {
                        // Each returned reference goes to ApplyResultMask on the settings of the
                        // continuation point restored for this operation, found through the
                        // handle's ContinuationPointIndex.
                        data.ContinuationPoints[handle.ContinuationPointIndex].Settings.ApplyResultMask(browseResult.References[ii]);
                    }

                    // save the continuation point if max number not exceeded
                    if (continuationPoint != null)
                    {                            
                        // ContinuationPointCount counts only the points saved while processing
                        // this request. Example: with a limit of 2 and three operations each
                        // returning a new point, the first two are saved and the third item gets
                        // BadNoContinuationPoints.
                        if (data.ContinuationPointCount < m_sessionLimits.MaxBrowseContinuationPoints)
                        {
                            data.ContinuationPointCount++;                            
                            data.Context.Session.SaveContinuationPoint(continuationPoint);
                        }
                        else
                        {
                            // The browse result is replaced, so that item returns no references,
                            // and the point that could not be saved is disposed.
                            data.Results[handle.Index] = new BrowseResult() { StatusCode = StatusCodes.BadNoContinuationPoints };
                            continuationPoint.Dispose();                            
                        }
                    }

                    // Called under the same lock as the result write, so the completion check
                    // never runs while another thread is halfway through updating the block.
                    operationComplete |= data.OperationComplete();
                }

                // complete the request.
                if (operationComplete)
                {
                    // Runs outside the lock. Only the caller whose OperationComplete reported true
                    // gets here.
                    EndBrowseNext(data, doNotBlockThread);
                }

            }
            catch (Exception e)
            {
                // Exceptions are logged and not rethrown to the node manager that invoked the
                // callback.
                TraceServerModule.Error(e, "Unexpected error processing OnBrowseNextComplete.");
            }
            finally
            {
                if (TraceServerModule.IncludeProgramFlow)
                {
                    TraceServerModule.ProgramFlow("<= ServerManager.OnBrowseNextComplete");
                }
            }
        }
        
        /// <summary>    
        /// Set the results and diagnostics for an asynchronous BrowseNext request.
        /// </summary>
        private void EndBrowseNext(BrowseNextAsyncRequestData data, bool doNotBlockThread)
        {
            // Same steps as EndBrowse, but builds a BrowseNextResponse from the BrowseNext data
            // block.
            if (TraceServerModule.IncludeInterfaceCall)
            {
                TraceServerModule.InterfaceCall("=> ServerManager.EndBrowseNext");
            }   

            try
            {
                // show input parameters.
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    // Trace output only; one entry per result for status, reference count and
                    // continuation point.
                    TraceServerModule.InterfaceCall("BrowseResults={0}", new Variant(new List<StatusCode>(from i in data.Results select i.StatusCode)));
                    TraceServerModule.InterfaceCall("References.Count={0}", new Variant(new List<int>(from i in data.Results select i.References.Count)));
                    TraceServerModule.InterfaceCall("ContinuationPoints={0}", new Variant(new List<byte[]>(from i in data.Results select i.ContinuationPoint)));
                }

                // Ignore successfully completed requests that have timed out.
                if (data.Context.OperationStatus == StatusCodes.BadTimeout) return;

                // assign response
                bool diagnosticsExist = false;
                // Runs only when the request has not timed out. Any slot left null becomes
                // BadUnexpectedError so every requested point has a result.
                for (int i = 0; i < data.Results.Count; i++)
                {
                    if (data.Results[i] == null)
                    {
                        data.Results[i] = new BrowseResult() { StatusCode = StatusCodes.BadUnexpectedError };
                    }

                    if (data.Results[i].StatusCode.Diagnostics != null)
                    {
                        diagnosticsExist = true;
                    }
                }

                if (diagnosticsExist)
                {
                    // Diagnostics are built only when at least one status carries them, and they
                    // follow result order.
                    data.DiagnosticInfos = CreateDiagnostics(data.Context,from c in data.Results select c.StatusCode  );
                }

                // build response.
                var response = new BrowseNextResponse {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos,
                };

                // The response is set on the incoming request before OnAsyncRequestComplete reads
                // it.
                data.Incoming.Response = response;
                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception e)
            {
                // Exceptions are routed to OnAsyncRequestError instead of escaping to the callback
                // or to BeginBrowseNext.
                OnAsyncRequestError(
                    data.Context,
                    data.Incoming,
                    doNotBlockThread,
                    e);
            }   
            finally
            {
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    TraceServerModule.InterfaceCall("<= ServerManager.EndBrowseNext");
                }
            }
        }

        /// <summary>    
        /// Begin an asynchronous TranslateBrowsePathsToNodeIds request.
        /// </summary>
        private void BeginTranslate(RequestContext context)
        {
            // Checks each browse path of a TranslateBrowsePathsToNodeIds request, finds the node
            // manager for its starting node and starts an asynchronous translation there. Paths
            // that fail a check get their error result directly.
            if (TraceServerModule.IncludeInterfaceCall)
            {
                TraceServerModule.InterfaceCall("=> ServerManager.BeginTranslate");
            }

            try
            {
                // extract parameters.
                var lIncoming = context.Incoming;
                // The cast assumes a TranslateBrowsePathsToNodeIdsRequest; there is no catch, so
                // failures leave the method after the exit trace.
                var lRequest = (TranslateBrowsePathsToNodeIdsRequest)lIncoming.Request;
                
                // check for empty request.
                if (lRequest.BrowsePaths == null || lRequest.BrowsePaths.Count == 0)
                {
                    // An absent or empty path list rejects the whole request.
                    throw new StatusException(StatusCodes.BadNothingToDo);
                }

                // check for too many operations.
                if (lRequest.BrowsePaths.Count > m_sessionLimits.MaxNodesPerTranslateBrowsePathsToNodeIds)
                {
                    // The limit comes from the session limits; a request one path over the maximum
                    // is rejected as a whole, before any path is looked at.
                    throw new StatusException(StatusCodes.BadTooManyOperations);
                }

                // show input parameters.
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    TraceServerModule.InterfaceCall("BrowsePaths.Count={0}", lRequest.BrowsePaths.Count);
                    // Distinct lists each starting node once, even if several paths share it.
                    TraceServerModule.InterfaceCall("StartingNodes={0}", new Variant(new List<NodeId>(from i in lRequest.BrowsePaths select i.StartingNode).Distinct()));
                }

                // create the result and operation lists.
                var lResults = new BrowsePathResultCollection(lRequest.BrowsePaths.Count);
                // Holds only paths that pass every check. Each handle keeps its path's request
                // position in Index.
                var lOperationHandles = new List<BrowseOperationHandle>(lRequest.BrowsePaths.Count);

                // create data block to store data for the asynchronous request.
                var lData = new TranslateAsyncRequestData {
                    Context = context,
                    Incoming = lIncoming,
                    Request = lRequest,
                    Results = lResults,
                    OperationCount = lRequest.BrowsePaths.Count
                };

                // Set when OperationComplete reports true, which means all paths have finished
                // before this method ends.
                bool operationComplete = false;
                
                // check each browse path.
                for (int ii = 0; ii < lRequest.BrowsePaths.Count; ii++)
                {
                    // Filled by GetBrowseHandle, which is called on RootNodeManager with a null
                    // view argument.
                    BrowseHandle lNodeToBrowse;
                    
                    // lookup an appropriate NodeManager.
                    StatusCode lError = RootNodeManager.GetBrowseHandle(
                        context,
                        null,
                        lRequest.BrowsePaths[ii].StartingNode,
                        out lNodeToBrowse);

                    // save error.
                    if (StatusCode.IsBad(lError))
                    {
                        // The error from the starting node lookup becomes this path's result, and
                        // the path is counted as finished at once.
                        lResults.Add(new BrowsePathResult() {StatusCode = lError});
                        operationComplete |= lData.OperationComplete();
                        continue;
                    }

                    // A missing or empty relative path fails only this path with BadNothingToDo,
                    // unlike an empty path list, which fails the whole request.
                    if (lRequest.BrowsePaths[ii].RelativePath == null ||
                        lRequest.BrowsePaths[ii].RelativePath.Elements.Count <= 0)
                    {
                        lResults.Add(new BrowsePathResult() {StatusCode = StatusCodes.BadNothingToDo});
                        operationComplete |= lData.OperationComplete();
                        continue;
                    }

                    bool invalidElement = false;

                    // The scan stops at the first element whose TargetName is null; one such
                    // element fails the whole path.
                    for (int jj = 0; jj < lRequest.BrowsePaths[ii].RelativePath.Elements.Count; jj++)
                    {
                        if (QualifiedName.IsNull(lRequest.BrowsePaths[ii].RelativePath.Elements[jj].TargetName))
                        {
                            invalidElement = true;
                            break;
                        }
                    }

                    if (invalidElement)
                    {
                        // Such a path never reaches a node manager; it gets BadBrowseNameInvalid
                        // and is counted as finished.
                        lResults.Add(new BrowsePathResult() {StatusCode = StatusCodes.BadBrowseNameInvalid});
                        operationComplete |= lData.OperationComplete();
                        continue;
                    }

                    // initialize operation which will be passed back when the operation completes.    
                    lOperationHandles.Add(new BrowseOperationHandle(
                        lNodeToBrowse,
                        null)
                    {
                        Index = ii
                    });

                    // The null placeholder keeps results in request order; the callback or the
                    // error path below fills it.
                    lResults.Add(null);
                }

                // begin the asynchronous operation on the NodeManager instances.
                if (lOperationHandles.Count > 0)
                {
                    for (int ii = 0; ii < lOperationHandles.Count; ii++)
                    {
                        // Each handle is sent to the node manager it carries, with the relative
                        // path looked up again through the handle's Index.
                        BrowseOperationHandle lOperationHandle = lOperationHandles[ii];            

                        // access NodeManager.
                        StatusCode lError = lOperationHandle.NodeManager.BeginTranslate(
                            context,
                            lOperationHandle,
                            lRequest.BrowsePaths[lOperationHandle.Index].RelativePath,
                            0,
                            new TranslateCompletedEventHandler(OnTranslateComplete),
                            lData);

                        // check for errors.
                        if (StatusCode.IsBad(lError))
                        {
                            // ensure only one call to lData.OperationComplete()
                            lock (lData)
                            {
                                // exact reference stored in operation handle used here
                                // because item may be replaced when Translate(..) also succeeds.
                                lResults[lOperationHandle.Index] = new BrowsePathResult() {StatusCode = lError};
                                // A path refused at once is counted here. A path accepted by the
                                // node manager is counted in OnTranslateComplete.
                                operationComplete |= lData.OperationComplete();
                            }
                        }
                    }
                }                                                                 
                
                // check if all operations complete.
                if (operationComplete)
                {
                    // Runs when every path finished inside this method, for example when every
                    // path failed its checks; the response is then built on this thread with
                    // doNotBlockThread false.
                    EndTranslate(lData, false);
                }
            }
            finally
            {
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    TraceServerModule.InterfaceCall("<= ServerManager.BeginTranslate");
                }
            }
        }

        /// <summary>    
        /// Called when an asynchronous Translate operation completes.
        /// </summary>
        private void OnTranslateComplete(
            BrowseOperationHandle operationHandle,
            object callbackData,
            BrowsePathResult browseResult,
            bool doNotBlockThread)
        {
            // Callback passed to the node manager's BeginTranslate; callbackData is the data block
            // created in BeginTranslate.
            try
            {
                // get the data block.
                var lData = callbackData as TranslateAsyncRequestData;

                // only one call can updated the data block at the same time.
                bool operationComplete = false;
                lock (lData)
                {
                    // A translation that reports good but has no targets is turned into
                    // BadNotFound, so a path that matched no node is reported as an error.
                    if (browseResult.StatusCode.IsGood() && browseResult.Targets.Count == 0)
                    {
                        browseResult.StatusCode = StatusCodes.BadNotFound;
                    }

                    // Written at the path's request position taken from the handle, under the lock
                    // shared with the error path in BeginTranslate.
                    lData.Results[operationHandle.Index] = browseResult;
                    operationComplete |= lData.OperationComplete();
                }

                // all operations complete.
                if (operationComplete)
                {
                    // Runs outside the lock, only for the caller whose OperationComplete reported
                    // true.
                    EndTranslate(lData, doNotBlockThread);
                }               
            }
            catch (Exception e)
            {
                // Exceptions are logged and not passed back to the node manager.
                TraceServerModule.Error(e, "Unexpected error processing OnTranslateComplete.");
            }
        }
        
        /// <summary>    
        /// Process the result of the asynchronous TranslateBrowsePathsToNodeIds request.
        /// </summary>
        private void EndTranslate(TranslateAsyncRequestData data, bool doNotBlockThread)
        {
            // Same completion steps as EndBrowse, but for BrowsePathResult items and a
            // TranslateBrowsePathsToNodeIdsResponse.
            if (TraceServerModule.IncludeInterfaceCall)
            {
                TraceServerModule.InterfaceCall("=> ServerManager.EndTranslate");
            }

            try
            {
                // show input parameters.
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    // Trace output only; lists the status code of every translate result.
                    TraceServerModule.InterfaceCall("TranslateResults={0}", new Variant(new List<StatusCode>(from i in data.Results select i.StatusCode)));
                }

                // Ignore successfully completed requests that have timed out.
                if (data.Context.OperationStatus == StatusCodes.BadTimeout) return;

                // assign response
                bool diagnosticsExist = false;
                // Runs only when the request has not timed out. It checks every result slot and
                // records whether any status carries diagnostics.
                for (int i = 0; i < data.Results.Count; i++)
                {
                    if (data.Results[i] == null)
                    {
                        // A path with no result written becomes BadUnexpectedError, so every path
                        // has a result.
                        data.Results[i] = new BrowsePathResult() { StatusCode = StatusCodes.BadUnexpectedError };
                    }

                    if (data.Results[i].StatusCode.Diagnostics != null)
                    {
                        diagnosticsExist = true;
                    }
                }

                if (diagnosticsExist)
                {
                    // Diagnostics are built from all status codes in result order, only when at
                    // least one carries diagnostics.
                    data.DiagnosticInfos = CreateDiagnostics(data.Context,from c in data.Results select c.StatusCode  );
                }

                // build response.
                var response = new TranslateBrowsePathsToNodeIdsResponse {
                    Results = data.Results,
                    DiagnosticInfos = data.DiagnosticInfos,
                };

                // Attached before OnAsyncRequestComplete, which receives the incoming request.
                data.Incoming.Response = response;
                OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
            }
            catch (Exception e)
            {
                // Any exception from building or delivering the response is handed to
                // OnAsyncRequestError rather than rethrown.
                OnAsyncRequestError(
                    data.Context,
                    data.Incoming,
                    doNotBlockThread,
                    e);
            }   
            finally
            {
                if (TraceServerModule.IncludeInterfaceCall)
                {
                    TraceServerModule.InterfaceCall("<= ServerManager.EndTranslate");
                }
            }
        }
        #endregion
    }
}
