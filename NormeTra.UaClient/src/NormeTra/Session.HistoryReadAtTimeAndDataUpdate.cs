#region Using Directives

using System;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;

using NormeTra.UaBase;

#endregion

namespace NormeTra
{
	namespace UaClient
	{
	    /// <summary>
        /// Represents a session within the server.
        /// </summary>
        public partial class Session : IDisposable, IMapperContext
        {
		   #region Public Methods

		   #region HistoryProcessed Service

		   #region IAsyncResult HistoryReadProcessed
            
                /// <summary>
                /// Starts a request to read processed historical data.
                /// </summary>
                public IAsyncResult BeginHistoryReadProcessed(
                    IList<HistoryReadValueId> nodesToRead,
                    NormeTra.UaBase.ReadProcessedDetails details,
                    TimestampsToReturn timestampsToReturn,
                    RequestSettings settings,
                    AsyncCallback callback,
                    object userData)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginHistoryReadProcessed(Count={0}, SessionId={1})", new object[2]
		                    {
		                        nodesToRead != null ? nodesToRead.Count : 0,
		                        m_sessionId
		                    });
                    }

                    try
                    {
                        // check that the session is in a valid state.
                        CheckSessionState(State.Connected);

                        // An empty list is rejected the same way as a null one, with
                        // ArgumentNullException, because a request with no nodes has nothing to
                        // send.
                        if (nodesToRead == null || nodesToRead.Count == 0)
                        {
                            throw new ArgumentNullException("nodesToRead");
                        }

                        if (details == null)
                        {
                            throw new ArgumentNullException("details");
                        }

                        // When no settings are passed, DefaultRequestSettings supplies the
                        // operation timeout and the batch limit.
                        settings = (settings == null) ? DefaultRequestSettings : settings;

                        // register the request.
                        HistoryReadDataAsyncResult result = new HistoryReadDataAsyncResult(callback, userData, settings.OperationTimeout);

                        // The session is captured when the request starts, not read again when it
                        // completes. The completion handler compares it with m_session to detect a
                        // reconnect that happened while the request was in flight.
                        result.Session = m_session;
                        result.RequestSettings = settings;
                        result.Details = details;
                        // A request for Neither is sent as Source, so the server always returns at
                        // least source timestamps for processed values.
                        result.TimestampsToReturn = (timestampsToReturn == TimestampsToReturn.Neither) ? TimestampsToReturn.Source : timestampsToReturn;
                        // False means this is a real read: the server keeps continuation points
                        // for any further data instead of freeing them.
                        result.ReleaseContinuationPoints = false;
                        result.NodesToRead = nodesToRead;
                        // The collection is filled batch by batch by BeginHistoryReadData, so it
                        // starts empty.
                        result.CurrentNodesToRead = new HistoryReadValueIdCollection();
                        // Results accumulate across batches in the same order as NodesToRead.
                        result.Results = new List<HistoryDataReadResult>();

                        // send the request.
                        BeginHistoryReadData(result);

                        // return the request handle.
                        return result;
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryReadProcessed");
                        }
                    }
                }
		    
                /// <summary>
                /// Completes an async request to read processed historical data.
                /// </summary>
                public List<HistoryDataReadResult> EndHistoryReadProcessed(
                    IAsyncResult result)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryReadProcessed(SessionId={0})", new object[1]
		                    {
		                        m_sessionId
		                    });
                    }

                    try
                    {
                        // wait for the request to complete.
                        AsyncResultBase.WaitForComplete(result);

                        // extract the results.
                        return (result as HistoryReadDataAsyncResult).Results;
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryReadProcessed");
                        }
                    }
                }
                #endregion

		    #endregion

		   #region HistoryReadAtTime Service

		   #region HistoryReadAtTime
                /// <summary>
                /// Reads the history data attime of the specified nodes.
                /// </summary>
                /// <returns>
                /// The list of data value in the requested time range. The following status code are specified for the operation.
                /// <list>			
                /// <item><see cref="StatusCodes.Good"/> - if everything is okay.</item>
                /// <item><see cref="StatusCodes.BadOutOfRange"/> - The timestamp is outside the range which is supported by the server.</item>
                /// <item><see cref="StatusCodes.BadNoData"/> - There is no value for the requested timestamp.</item>
                /// <item><see cref="StatusCodes.BadBoundNotFound"/> - There is no value for the one of the requested timestamps.</item>
                /// <item><see cref="StatusCodes.BadBoundNotSupported"/> - Interpolation mode not supported by historical data provider.</item>
                /// <item><see cref="StatusCodes.BadTimestampNotSupported"/> - Timestamps not supported by historical data provider.</item>
                /// </list>
                /// </returns>
                public List<HistoryDataReadResult> HistoryReadAtTime(
                    IList<HistoryReadValueId> nodesToRead,
                    ReadAtTimeDetails details)
                {
                    // Neither is passed on and turned into Source by the Begin overload, so this
                    // overload returns source timestamps.
                    IAsyncResult result = BeginHistoryReadAtTime(
                        nodesToRead,
                        details,
                        TimestampsToReturn.Neither,
                        null,
                        null,
                        null);

                    return EndHistoryReadAtTime(result);
                }

                /// <summary>
                /// Reads the history data attime of the specified nodes.
                /// </summary>
                /// <returns>
                /// The list of data value in the requested time range. The following status code are specified for the operation.
                /// <list>			
                /// <item><see cref="StatusCodes.Good"/> - if everything is okay.</item>
                /// <item><see cref="StatusCodes.BadOutOfRange"/> - The timestamp is outside the range which is supported by the server.</item>
                /// <item><see cref="StatusCodes.BadNoData"/> - There is no value for the requested timestamp.</item>
                /// <item><see cref="StatusCodes.BadBoundNotFound"/> - There is no value for the one of the requested timestamps.</item>
                /// <item><see cref="StatusCodes.BadBoundNotSupported"/> - Interpolation mode not supported by historical data provider.</item>
                /// <item><see cref="StatusCodes.BadTimestampNotSupported"/> - Timestamps not supported by historical data provider.</item>
                /// </list>
                /// </returns>
                public List<HistoryDataReadResult> HistoryReadAtTime(
                    IList<HistoryReadValueId> nodesToRead,
                    ReadAtTimeDetails details,
                    TimestampsToReturn timestampsToReturn,
                    RequestSettings settings)
                {
                    IAsyncResult result = BeginHistoryReadAtTime(
                        nodesToRead,
                        details,
                        timestampsToReturn,
                        settings,
                        null,
                        null);

                    return EndHistoryReadAtTime(result);
                }

                /// <summary>
                /// Starts an async read at time request
                /// </summary>
                public IAsyncResult BeginHistoryReadAtTime(
                    IList<HistoryReadValueId> nodesToRead,
                    ReadAtTimeDetails details,
                    AsyncCallback callback,
                    object userData)
                {
                    return BeginHistoryReadAtTime(nodesToRead, details, TimestampsToReturn.Neither, null, callback, userData);
                }
                
                /// <summary>
                /// Starts an async read at time request
                /// </summary>
                public IAsyncResult BeginHistoryReadAtTime(
                    IList<HistoryReadValueId> nodesToRead,
                    ReadAtTimeDetails details,
                    TimestampsToReturn timestampsToReturn,
                    RequestSettings settings,
                    AsyncCallback callback,
                    object userData)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginHistoryReadAtTime(Count={0}, SessionId={1})", new object[2]
		                    {
		                        nodesToRead != null ? nodesToRead.Count : 0,
		                        m_sessionId
		                    });
                    }

                    try
                    {
                        // check that the session is in a valid state.
                        CheckSessionState(State.Connected);

                        if (nodesToRead == null || nodesToRead.Count == 0)
                        {
                            throw new ArgumentNullException("nodesToRead");
                        }

                        if (details == null)
                        {
                            throw new ArgumentNullException("details");
                        }

                        settings = (settings == null) ? DefaultRequestSettings : settings;

                        // register the request.
                        HistoryReadDataAsyncResult result = new HistoryReadDataAsyncResult(callback, userData, settings.OperationTimeout);

                        result.Session = m_session;
                        result.RequestSettings = settings;
                        result.Details = details;
                        // As with processed reads, Neither becomes Source before the request is
                        // sent.
                        result.TimestampsToReturn = (timestampsToReturn == TimestampsToReturn.Neither) ? TimestampsToReturn.Source : timestampsToReturn;
                        result.ReleaseContinuationPoints = false;
                        result.NodesToRead = nodesToRead;
                        result.CurrentNodesToRead = new HistoryReadValueIdCollection();
                        result.Results = new List<HistoryDataReadResult>();

                        // send the request.
                        BeginHistoryReadData(result);

                        // return the request handle.
                        return result;
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryReadAtTime");
                        }
                    }
                }

                /// <summary>
                /// Completes an async read at time request
                /// </summary>
                /// <returns>Returns the read at time history results</returns>
                public List<HistoryDataReadResult> EndHistoryReadAtTime(IAsyncResult result)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryReadAtTime(SessionId={0})", new object[1]
		                    {
		                        m_sessionId
		                    });
                    }

                    try
                    {
                        // wait for the request to complete.
                        AsyncResultBase.WaitForComplete(result);

                        // extract the results.
                        return (result as HistoryReadDataAsyncResult).Results;
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryReadAtTime");
                        }
                    }
                }
            #endregion

            #region Release Continuation points

                /// <summary>
                /// Releases continuation points
                /// </summary>
                public List<HistoryDataReadResult> ReleaseHistoryContinuationPoints(
                    IList<HistoryReadValueId> nodesToRead)
                {
                    // Null details fall back to a raw read with IsReadModified false. Null
                    // settings fall back to DefaultRequestSettings.
                    IAsyncResult result = BeginReleaseHistoryContinuationPoints(
                        nodesToRead,
                        null,
                        null,
                        null,
                        null);

                    return EndReleaseHistoryContinuationPoints(result);
                }

                /// <summary>
                /// Releases continuation points
                /// </summary>
                public List<HistoryDataReadResult> ReleaseHistoryContinuationPoints(
                    IList<HistoryReadValueId> nodesToRead,
                    NormeTra.UaBase.HistoryReadDetails details,
                    RequestSettings settings)
                {
                    IAsyncResult result = BeginReleaseHistoryContinuationPoints(
                        nodesToRead,
                        details,
                        settings,
                        null,
                        null);

                    return EndReleaseHistoryContinuationPoints(result);
                }

                /// <summary>
                /// Releases continuation points
                /// </summary>
                public IAsyncResult BeginReleaseHistoryContinuationPoints(
                    IList<HistoryReadValueId> nodesToRead,
                    AsyncCallback callback,
                    object userData)
                {
                    return BeginReleaseHistoryContinuationPoints(
                        nodesToRead,
                        null,
                        null,
                        callback,
                        userData);
                }

                /// <summary>
                /// Releases continuation points
                /// </summary>
                public IAsyncResult BeginReleaseHistoryContinuationPoints(
                    IList<HistoryReadValueId> nodesToRead,
                    NormeTra.UaBase.HistoryReadDetails details,
                    RequestSettings settings,
                    AsyncCallback callback,
                    object userData)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall(
                            "=> Session.BeginReleaseHistoryContinuationPoints(Count={0}, SessionId={1})",
                            nodesToRead != null ? nodesToRead.Count : 0,
                            m_sessionId);
                    }

                    try
                    {
                        // check that the session is in a valid state.
                        CheckSessionState(State.Connected);

                        if (nodesToRead == null || nodesToRead.Count == 0)
                        {
                            throw new ArgumentNullException("nodesToRead");
                        }

                        settings = (settings == null) ? DefaultRequestSettings : settings;

                        // register the request.
                        HistoryReadDataAsyncResult result = new HistoryReadDataAsyncResult(callback, userData, settings.OperationTimeout)
                        {
                            Session = m_session,
                            RequestSettings = settings,
                            Details = (details == null) ? new ReadRawModifiedDetails() { IsReadModified = false } : details,
                            TimestampsToReturn = TimestampsToReturn.Source,
                            ReleaseContinuationPoints = true,
                            NodesToRead = nodesToRead,
                            CurrentNodesToRead = new HistoryReadValueIdCollection(),
                            Results = new List<HistoryDataReadResult>()
                        };

                        // send the request.
                        BeginHistoryReadData(result);

                        // return the request handle.
                        return result;
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginReleaseHistoryContinuationPoints");
                        }
                    }
                }

                /// <summary>
                /// Completes an async release continuation points request
                /// </summary>
                /// <returns>Returns the release continuation points results</returns>
                public List<HistoryDataReadResult> EndReleaseHistoryContinuationPoints(IAsyncResult result)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall(
                            "=> Session.EndReleaseHistoryContinuationPoints(SessionId={0})",
                            m_sessionId);
                    }

                    try
                    {
                        // wait for the request to complete.
                        AsyncResultBase.WaitForComplete(result);

                        // extract the results.
                        return (result as HistoryReadDataAsyncResult).Results;
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryReadRaw");
                        }
                    }
                }
                #endregion

		   #endregion Read History

		   #region Write History

        #region HistoryUpdateData Service

           #region HistoryUpdateData

            /// <summary>
            /// Updates historical data which will be modified in the service 
            /// </summary>
            public List<HistoryDataUpdateResult> HistoryUpdateData(
                IList<NormeTra.UaBase.UpdateDataDetails> nodesToUpdate)
            {
                IAsyncResult result = BeginHistoryUpdateData(
                    nodesToUpdate,
                    null,
                    null,
                    null);

                return EndHistoryUpdateData(result);
            }

		    
		    /// <summary>
		    /// Updates historical data which will be modified in the service 
		    /// </summary>
		    /// <param name="nodesToUpdate">specifies the structure array of updated Data which will be send to the UA server</param>
		    /// <param name="settings">specifies the the operation request can timeout</param>
		    /// <returns>list with return codes for each item</returns>
		    public List<HistoryDataUpdateResult> HistoryUpdateData(
                IList<NormeTra.UaBase.UpdateDataDetails> nodesToUpdate,
			    RequestSettings settings)
		    {
                IAsyncResult result = BeginHistoryUpdateData(
				    nodesToUpdate,
				    settings,
				    null,
				    null);

			    return EndHistoryUpdateData(result);
		    }
		    
		    /// <summary>
		    /// Starts an async History Update data request
		    /// </summary>
		    public IAsyncResult BeginHistoryUpdateData(
                IList<NormeTra.UaBase.UpdateDataDetails> nodesToUpdate,
			    RequestSettings settings,
			    AsyncCallback callback,
			    object userData)
		    {
			    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			    {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginHistoryUpdateData(Count={0}, SessionId={1})", new object[2]
		            {
				        nodesToUpdate != null ? nodesToUpdate.Count : 0,
				        m_sessionId
                    });
			    }

			    try
			    {
				    // check that the session is in a valid state.
				    CheckSessionState(State.Connected);

				    if (nodesToUpdate == null || nodesToUpdate.Count == 0)
				    {
					    throw new ArgumentNullException("nodesToUpdate");
				    }
				    
				    settings = (settings == null)?DefaultRequestSettings:settings;
				    
				    // register the request.
                    HistoryUpdateDataAsyncResult result = new HistoryUpdateDataAsyncResult(callback, userData, settings.OperationTimeout);

				    result.Session = m_session;
				    result.RequestSettings = settings;
				    // The typed details are wrapped as ExtensionObjects so that update, structure
				    // update and delete requests can all share one batching handler.
				    result.NodesToUpdate = new List<ExtensionObject>();
				    result.CurrentNodesToUpdate = new ExtensionObjectCollection();
				    result.Results = new List<HistoryDataUpdateResult>();
				    
				    foreach (NormeTra.UaBase.UpdateDataDetails operation in nodesToUpdate)
				    {
					    // Each item becomes exactly one ExtensionObject, in input order. The
					    // completion handler depends on this one-to-one match when it counts
					    // results against NodesToUpdate.
					    result.NodesToUpdate.Add(new ExtensionObject(operation));
				    }
				    
				    // send the request.
                    BeginHistoryUpdateData(result);

				    // return the request handle.
				    return result;
			    }
			    finally
			    {
				    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
				    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryUpdateData");
				    }
			    }
		    }

		    /// <summary>
		    /// Completes an async History Update data request
		    /// </summary>
		    public List<HistoryDataUpdateResult> EndHistoryUpdateData(
			    IAsyncResult result)
		    {
			    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			    {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryUpdateData(SessionId={0})", new object[1]
		            {
				        m_sessionId
                    });
			    }

			    try
			    {
				    // wait for the request to complete.
				    AsyncResultBase.WaitForComplete(result);

				    // extract the results.
                    return (result as HistoryUpdateDataAsyncResult).Results;
			    }
			    finally
			    {
				    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
				    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryUpdateData");
				    }
			    }
		    }

            #endregion
            
            #region HistoryUpdateData Service Handler
		    
		    /// <summary>
            /// Used to start an asynchronous historic update data operation.
		    /// </summary>
		    private void BeginHistoryUpdateData(HistoryUpdateDataAsyncResult result)
		    {
			    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			    {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginHistoryUpdateData(SessionId={0})", new object[1]
		            {
				        m_sessionId
                    });
                }

			    try
			    {
				    // Clearing first ensures each request carries only the current batch.
				    // Otherwise items already sent would be sent again.
				    result.CurrentNodesToUpdate.Clear();				    
				    // build a list of the nodes yet to be sent.
				    for (int ii = result.CurrentIndex; ii < result.NodesToUpdate.Count; ii++)
				    {
					    // Zero means there is no per-request limit, so all remaining items go in
					    // one request.
					    if (result.RequestSettings.MaxOperationsPerRequest != 0)
					    {
						    // The limit is checked before an item is added, so a batch never holds
						    // more than MaxOperationsPerRequest items. For example, 250 items with
						    // a limit of 100 are sent as three requests covering indexes 0-99,
						    // 100-199 and 200-249.
						    if (result.RequestSettings.MaxOperationsPerRequest <= result.CurrentNodesToUpdate.Count)
						    {
							    break;
						    }
					    }
					    
					    result.CurrentNodesToUpdate.Add(result.NodesToUpdate[ii]);
					    // CurrentIndex moves forward only for items actually placed in the batch.
					    // The next call therefore resumes at the first item not yet sent.
					    result.CurrentIndex++;
				    }
				    
				    // build the request header.
				    RequestHeader requestHeader = GetRequestHeader(result.RequestSettings);

				    // start the operations.
				    if (TraceBase<TraceClientModuleInfo>.IncludeData)
				    {
                        // After the loop, CurrentIndex points one past the batch. With Count 100
                        // and CurrentIndex 200, the logged range is 100 to 199.
                        TraceBase<TraceClientModuleInfo>.Data("-- Update data history of {0} nodes [{1} - {2}]", new object[3]
		                {
				            result.CurrentNodesToUpdate.Count, result.CurrentIndex - result.CurrentNodesToUpdate.Count, result.CurrentIndex - 1
                        });
			        }

                    // The async result travels as the state object. This lets the completion
                    // handler continue the same request across batches.
                    result.Session.BeginHistoryUpdate(requestHeader, result.CurrentNodesToUpdate, OnHistoryUpdateDataComplete, result);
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
		    /// Called when an async request completes
		    /// </summary>
		    /// <param name="result"></param>
		    private void OnHistoryUpdateDataComplete(IAsyncResult result)
		    {
			    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
			    {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnHistoryUpdateDataComplete(SessionId={0})", new object[1]
		            {
				        m_sessionId
                    });
			    }

			    // The state is always the HistoryUpdateDataAsyncResult passed to
			    // BeginHistoryUpdate by BeginHistoryUpdateData.
			    HistoryUpdateDataAsyncResult asyncResult = result.AsyncState as HistoryUpdateDataAsyncResult;

			    try
			    {
				    HistoryUpdateResultCollection resultsReceived;
				    DiagnosticInfoCollection diagnosticInfosReceived;

				    // complete the update operation.
				    ResponseHeader responseHeader = asyncResult.Session.EndHistoryUpdate(
					    result,
					    out resultsReceived,
					    out diagnosticInfosReceived);

				    // check if the session has changed since the operation was sent.
				    if (asyncResult.Session != m_session)
				    {
                        // cancel the operation.
					    asyncResult.Fault(StatusCodes.BadOperationAbandoned);
					    return;
				    }

				    // These checks run before the loop indexes resultsReceived and the
				    // diagnostics, so a count mismatch with the batch raises an error instead of
				    // misaligning results.
				    ClientBase.ValidateResponse(resultsReceived, asyncResult.CurrentNodesToUpdate);
				    ClientBase.ValidateDiagnosticInfos(diagnosticInfosReceived, asyncResult.CurrentNodesToUpdate);
				    
				    for (int ii = 0; ii < resultsReceived.Count; ii++)
				    {
					    // look up the error message.
					    if (StatusCode.IsBad(resultsReceived[ii].StatusCode))
					    {
						    // A bad code is replaced with one carrying the diagnostic text. ii is
						    // the position within this batch, which matches the position in
						    // diagnosticInfosReceived.
						    resultsReceived[ii].StatusCode = new StatusCode(
							    resultsReceived[ii].StatusCode,
							    ii,
							    diagnosticInfosReceived,
							    responseHeader.StringTable);
					    }

                        HistoryDataUpdateResult updateResult = new HistoryDataUpdateResult();
					
					    updateResult.StatusCode = resultsReceived[ii].StatusCode;
					    // The list is always created, so callers get an empty list rather than
					    // null when the server sends no per-operation codes.
					    updateResult.OperationResults = new List<StatusCode>();

					    if (resultsReceived[ii].OperationResults != null)
					    {
						    IList<StatusCode> operationResults = resultsReceived[ii].OperationResults;
						    // Per-operation diagnostics belong to this result, so jj indexes into
						    // them rather than into the response-level collection.
						    IList<DiagnosticInfo> diagnosticInfos = resultsReceived[ii].DiagnosticInfos;

						    for (int jj = 0; jj < operationResults.Count; jj++)
						    {
							    // look up the error message.
							    if (StatusCode.IsBad(operationResults[jj]))
							    {
								    // The bad code is written back into the received list as well
								    // as copied into updateResult.
								    operationResults[jj] = new StatusCode(
									    operationResults[jj],
									    jj,
									    diagnosticInfos,
									    responseHeader.StringTable);
							    }
							    updateResult.OperationResults.Add(operationResults[jj]);
						    }
					    }

					    // One result is added per item in the batch, so Results.Count equals the
					    // number of items handled so far.
					    asyncResult.Results.Add(updateResult);
				    }
				    
				    // check for pending operations.
				    if (asyncResult.Results.Count >= asyncResult.NodesToUpdate.Count)
				    {
					    asyncResult.OperationCompleted();
					    return;
				    }

				    // The next batch is started from this callback, so batches go out one after
				    // another, never in parallel.
				    BeginHistoryUpdateData(asyncResult);
			    }
			    catch (Exception e)
			    {
				    // save error for later.
				    asyncResult.Fault(e);
			    }
			    finally
			    {
				    if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
				    {
                        TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnHistoryUpdateDataComplete");
                    }
                }
		    }

            #endregion

		   #endregion

           #region HistoryUpdateStructureData Service
           
           #region HistoryUpdateStructureData
		    /// <summary>
			    /// Updates historical data structures which will be modified in the service 
		    /// </summary>
		    /// <returns>list with return codes for each item</returns>
		    public List<HistoryDataUpdateResult> HistoryUpdateStructureData(
                IList<UpdateStructureDataDetails> nodesToUpdate)
		    {
                IAsyncResult result = BeginHistoryUpdateStructureData(
				    nodesToUpdate,
				    null,
				    null,
				    null);

			    return EndHistoryUpdateStructureData(result);
		    }

		    /// <summary>
			    /// Updates historical data structures which will be modified in the service 
		    /// </summary>
		    /// <param name="nodesToUpdate">specifies the structure array of updated Data which will be send to the UA server</param>
		    /// <param name="settings">specifies the the operation request can timeout</param>
		    /// <returns>list with return codes for each item</returns>
		    public List<HistoryDataUpdateResult> HistoryUpdateStructureData(
                IList<UpdateStructureDataDetails> nodesToUpdate,
			    RequestSettings settings)
		    {
                IAsyncResult result = BeginHistoryUpdateStructureData(
				    nodesToUpdate,
				    settings,
				    null,
				    null);

			    return EndHistoryUpdateStructureData(result);
		    }

		    /// <summary>
			    /// Starts an async History Update data request
		    /// </summary>
		    public IAsyncResult BeginHistoryUpdateStructureData(
                IList<UpdateStructureDataDetails> nodesToUpdate,
			    RequestSettings settings,
			    AsyncCallback callback,
			    object userData)
		    {
			    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			    {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginHistoryUpdateStructureData(Count={0}, SessionId={1})", new object[2]
		            {
				        nodesToUpdate != null ? nodesToUpdate.Count : 0,
				        m_sessionId
                    });
			    }

			    try
			    {
				    // check that the session is in a valid state.
				    CheckSessionState(State.Connected);

				    if (nodesToUpdate == null || nodesToUpdate.Count == 0)
				    {
					    throw new ArgumentNullException("nodesToUpdate");
				    }
				    
				    settings = (settings == null)?DefaultRequestSettings:settings;
				    
				    // register the request.
                    HistoryUpdateDataAsyncResult result = new HistoryUpdateDataAsyncResult(callback, userData, settings.OperationTimeout);

				    result.Session = m_session;
				    result.RequestSettings = settings;
				    // Structure updates go through the same path as data updates. Only the wrapped
				    // details type differs.
				    result.NodesToUpdate = new List<ExtensionObject>();
				    result.CurrentNodesToUpdate = new ExtensionObjectCollection();
				    result.Results = new List<HistoryDataUpdateResult>();
				    
				    foreach (UpdateStructureDataDetails operation in nodesToUpdate)
				    {
					    result.NodesToUpdate.Add(new ExtensionObject(operation));
				    }
				    
				    // send the request.
                    BeginHistoryUpdateData(result);

				    // return the request handle.
				    return result;
			    }
			    finally
			    {
				    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
				    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryUpdateStructureData");
				    }
			    }
		    }

		    /// <summary>
			    /// Completes an async History Update data request
		    /// </summary>
		    public List<HistoryDataUpdateResult> EndHistoryUpdateStructureData(
			    IAsyncResult result)
		    {
			    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			    {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryUpdateStructureData(SessionId={0})", new object[1]
		            {
				        m_sessionId
                    });
			    }

			    try
			    {
				    // wait for the request to complete.
				    AsyncResultBase.WaitForComplete(result);

				    // extract the results.
                    return (result as HistoryUpdateDataAsyncResult).Results;
			    }
			    finally
			    {
				    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
				    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryUpdateStructureData");
				    }
			    }
		    }
            #endregion
           #endregion

           #region HistoryDeleteRaw Service
           #region HistoryDeleteRaw
                /// <summary>
			    /// Deletes raw history in intervals
		        /// </summary>      
                public List<HistoryDataUpdateResult> HistoryDeleteRaw(
                    IList<DeleteRawModifiedDetails> nodesToDelete)
                {
                    IAsyncResult result = BeginHistoryDeleteRaw(
                        nodesToDelete,
                        null,
                        null,
                        null);

                    return EndHistoryDeleteRaw(result);
                }

			    /// <summary>
			    /// Deletes raw history in intervals
		        /// </summary>
                public List<HistoryDataUpdateResult> HistoryDeleteRaw(
                    IList<DeleteRawModifiedDetails> nodesToDelete,
			        RequestSettings settings)
                {
                    IAsyncResult result = BeginHistoryDeleteRaw(
                        nodesToDelete,
				        settings,
				        null,
				        null);

			        return EndHistoryDeleteRaw(result);
                }
		        
		        /// <summary>
			        /// Starts an async Delete raw data request
		        /// </summary>
                public IAsyncResult BeginHistoryDeleteRaw(
                    IList<DeleteRawModifiedDetails> nodesToDelete,
			        RequestSettings settings,
			        AsyncCallback callback,
			        object userData)
                {
                    if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                    {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginHistoryDeleteRaw(Count={0}, SessionId={1})", new object[2]
		                    {
				                nodesToDelete != null ? nodesToDelete.Count : 0,
				                m_sessionId
                            });
                    }

                    try
                    {
                        // check that the session is in a valid state.
                        CheckSessionState(State.Connected);

                        if (nodesToDelete == null || nodesToDelete.Count == 0)
                        {
                            throw new ArgumentNullException("nodesToDelete");
                        }

                        settings = (settings == null) ? DefaultRequestSettings : settings;

                        // register the request.
                        HistoryUpdateDataAsyncResult result = new HistoryUpdateDataAsyncResult(callback, userData, settings.OperationTimeout);

                        result.Session = m_session;
                        result.RequestSettings = settings;
                        // Delete requests reuse the update result type and the update handler,
                        // because all of these operations go through the history update service.
                        result.NodesToUpdate = new List<ExtensionObject>();
                        result.CurrentNodesToUpdate = new ExtensionObjectCollection();
                        result.Results = new List<HistoryDataUpdateResult>();
                        
                        foreach (DeleteRawModifiedDetails operation in nodesToDelete)
                        {
                            // Each delete detail is wrapped like an update detail, keeping the
                            // one-to-one match between inputs and results.
                            result.NodesToUpdate.Add(new ExtensionObject(operation));
                        }

                        // send the request.
                        BeginHistoryUpdateData(result);

                        // return the request handle.
                        return result;
                    }
                    finally
                    {
                        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryDeleteRaw");
                        }
                    }
                }
		        
		        /// <summary>
			        /// Completes an async History Delete data request
		        /// </summary>
		        public List<HistoryDataUpdateResult> EndHistoryDeleteRaw(
			        IAsyncResult result)
		        {
			        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
			        {
                        TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryDeleteRaw(SessionId={0})", new object[1]
		                {
				            m_sessionId
                        });
			        }

			        try
			        {
				        // wait for the request to complete.
				        AsyncResultBase.WaitForComplete(result);

				        // extract the results.
                        return (result as HistoryUpdateDataAsyncResult).Results;
			        }
			        finally
			        {
				        if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
				        {
                            TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryDeleteRaw");
				        }
			        }
		        }
		        #endregion
           #endregion

           #region HistoryDeleteAtTime Service
                #region HistoryDeleteAtTime
                /// <summary>
			    /// Deletes historical data at times specified
		        /// </summary>
                public List<HistoryDataUpdateResult> HistoryDeleteAtTime(
                    IList<DeleteAtTimeDetails> nodesToDelete)
                {
                    IAsyncResult result = BeginHistoryDeleteAtTime(
                        nodesToDelete,
                        null,
                        null,
                        null);

                    return EndHistoryDeleteAtTime(result);
                }

			    /// <summary>
			    /// Deletes historical data at times specified
		        /// </summary>
                public List<HistoryDataUpdateResult> HistoryDeleteAtTime(
                    IList<DeleteAtTimeDetails> nodesToDelete,
			        RequestSettings settings)
                {
                    IAsyncResult result = BeginHistoryDeleteAtTime(
                        nodesToDelete,
				        settings,
				        null,
				        null);

			        return EndHistoryDeleteAtTime(result);
                }
		        #endregion
           #endregion
        #endregion
        #endregion
	}
  }
}
