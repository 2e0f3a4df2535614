namespace NormeTra.UaClient
{
    #region Using Directives
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;
	using System.Security.Cryptography;
    using NormeTra.UaBase;
    #endregion

	/// <summary>
    /// Defines the interface for the programming toolkit. Encapsulates all communication 
    /// with a UA server and defines methods for using all UA defined services.
    /// </summary>
    public partial class Session : IDisposable, IMapperContext
    {        	
		#region Call Methods

		/// <summary>
		/// Synchronously calls a method without input arguments.
		/// </summary>
		/// <param name="objectToCall">The object that owns the method.</param>
		/// <param name="methodToCall">The method to call.</param>
		/// <returns>The output arguments.</returns>
		public List<Variant> Call(NodeId objectToCall, NodeId methodToCall)
		{
			List<StatusCode> inputArgumentErrors;
			List<Variant> outputArguments;

			StatusCode result = Call(objectToCall, methodToCall, null, null, out inputArgumentErrors, out outputArguments);

			// A bad status is turned into an exception because this overload has no other way to
			// report failure to the caller.
			if (StatusCode.IsBad(result))
			{
				throw new StatusException(result);
			}

			return outputArguments;
		}

		/// <summary>
		/// Synchronously calls a method.
		/// </summary>
		/// <param name="objectToCall">The object that owns the method.</param>
		/// <param name="methodToCall">The method to call.</param>
		/// <param name="inputArguments">The input arguments.</param>
		/// <param name="inputArgumentErrors">The errors for the input arguments.</param>
		/// <param name="outputArguments">The output arguments.</param>
		/// <returns>The result of the call.</returns>
		public StatusCode Call(
			NodeId objectToCall,
			NodeId methodToCall,
			List<Variant> inputArguments,
			out List<StatusCode> inputArgumentErrors,
			out List<Variant> outputArguments)
		{
			return Call(objectToCall, methodToCall, inputArguments, null, out inputArgumentErrors, out outputArguments);
		}

		/// <summary>
		/// Synchronously calls a method.
		/// </summary>
		/// <param name="objectToCall">The object that owns the method.</param>
		/// <param name="methodToCall">The method to call.</param>
		/// <param name="inputArguments">The input arguments.</param>
		/// <param name="settings">The request settings.</param>
		/// <param name="inputArgumentErrors">The errors for the input arguments.</param>
		/// <param name="outputArguments">The output arguments.</param>
		/// <returns>The result of the call.</returns>
		public StatusCode Call(
			NodeId objectToCall,
			NodeId methodToCall,
			List<Variant> inputArguments,
			RequestSettings settings,
			out List<StatusCode> inputArgumentErrors,
			out List<Variant> outputArguments)
		{
			List<CallMethodRequest> methodsToCall = new List<CallMethodRequest>();

			CallMethodRequest request = new CallMethodRequest();
			request.ObjectId       = objectToCall;
			request.MethodId       = methodToCall;
			// A null argument list is sent as an empty collection so the request always carries
			// one.
			request.InputArguments = (inputArguments != null) ? new VariantCollection(inputArguments) : new VariantCollection();
			methodsToCall.Add(request);

			IAsyncResult ar = BeginCallList(methodsToCall, settings, null, null);
			List<CallMethodResult> results = EndCallList(ar);

			// Exactly one request was sent, so the single result at index 0 is the outcome of this
			// call.
			inputArgumentErrors = results[0].InputArgumentResults;
			outputArguments = results[0].OutputArguments;
			return results[0].StatusCode;
		}

		/// <summary>
		/// Asynchronously calls a method.
		/// </summary>
		/// <param name="objectToCall">The object that owns the method.</param>
		/// <param name="methodToCall">The method to call.</param>
		/// <param name="inputArguments">The input arguments.</param>
		/// <param name="settings">The request settings.</param>
		/// <param name="callback">The callback method.</param>
		/// <param name="userData">State to restore in the callback method</param>
		/// <returns>The asynchronous operation object.</returns>
		public IAsyncResult BeginCall(
			NodeId objectToCall,
			NodeId methodToCall,
			List<Variant> inputArguments,
			RequestSettings settings,
			AsyncCallback callback,
			object userData)
		{
			List<CallMethodRequest> methodsToCall = new List<CallMethodRequest>();

			CallMethodRequest request = new CallMethodRequest();
			request.ObjectId       = objectToCall;
			request.MethodId       = methodToCall;
			request.InputArguments = (inputArguments != null) ? new VariantCollection(inputArguments) : new VariantCollection();
			methodsToCall.Add(request);

			return BeginCallList(methodsToCall, settings, callback, userData);
		}

		/// <summary>
		/// Completes the asynchronous call operation.
		/// </summary>
		/// <param name="result">The asynchronous operation object.</param>
		/// <returns>The output arguments.</returns>
		public List<Variant> EndCall(IAsyncResult result)
		{
			// This overload gives no status; check the other EndCall overload if per-call errors
			// matter.
			return EndCallList(result)[0].OutputArguments;
		}

		/// <summary>
		/// Completes the asynchronous call operation.
		/// </summary>
		/// <param name="result">The asynchronous operation object.</param>
		/// <param name="inputArgumentErrors">The errors for the input arguments.</param>
		/// <param name="outputArguments">The output arguments.</param>
		/// <returns>The result of the call.</returns>
		public StatusCode EndCall(
			IAsyncResult result,
			out List<StatusCode> inputArgumentErrors,
			out List<Variant> outputArguments)
		{
			List<CallMethodResult> results = EndCallList(result);

			inputArgumentErrors = results[0].InputArgumentResults;
			outputArguments = results[0].OutputArguments;
			return results[0].StatusCode;
		}

		/// <summary>
		/// Synchronously calls a list of methods.
		/// </summary>
		/// <param name="methodsToCall">The methods to call.</param>
		/// <param name="settings">The request settings.</param>
		/// <returns>The results of the calls.</returns>
		public List<CallMethodResult> CallList(
			IList<CallMethodRequest> methodsToCall,
			RequestSettings settings)
		{
			IAsyncResult ar = BeginCallList(methodsToCall, settings, null, null);
			return EndCallList(ar);
		}

		/// <summary>
		/// Asynchronously calls a list of methods.
		/// </summary>
		/// <param name="methodsToCall">The methods to call.</param>
		/// <param name="settings">The request settings.</param>
		/// <param name="callback">The callback method.</param>
		/// <param name="userData">State to restore in the callback method</param>
		/// <returns>The asynchronous operation object.</returns>
		public IAsyncResult BeginCallList(
			IList<CallMethodRequest> methodsToCall,
			RequestSettings settings,
			AsyncCallback callback,
			object userData)
		{
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginCall(Count={0}, SessionId={1})",
                    methodsToCall != null ? methodsToCall.Count : 0,
                    m_sessionId);
            }

            try
            {
                // check that we are connected.
                CheckSessionState(State.Connected);

                // check that a method list was provided.
                if (methodsToCall == null)
                {
                    throw new ArgumentNullException("methodsToCall");
                }

                RequestHeader requestHeader = GetRequestHeader(settings);

                // initialize the async operation.
                CallListAsyncResult ar = new CallListAsyncResult(callback, userData, (int)requestHeader.TimeoutHint);

                ar.Session              = m_session;
                // Null settings fall back to the session defaults so that the batching code can
                // always read MaxOperationsPerRequest.
                ar.RequestSettings      = (settings != null) ? settings : DefaultRequestSettings;
                ar.MethodsToCall        = methodsToCall;
                ar.CurrentMethodsToCall = new CallMethodRequestCollection();
                ar.Results              = new List<CallMethodResult>();

                // begin the async batch operation.
                BeginCallList(ar);

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginCall");
                }
            }
		}

        /// <summary>
        /// Completes the asynchronous call operation.
        /// </summary>
        /// <param name="result">The asynchronous operation object.</param>
        /// <returns>The results of the calls.</returns>
		public List<CallMethodResult> EndCallList(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndCallList(SessionId={0})", m_sessionId);
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // return the results.
                return ((CallListAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndCall");
                }
            }
        }

        /// <summary>
        /// Sends the next batch of the asynchronous call operation.
        /// </summary>
        /// <param name="ar">The asynchronous operation object.</param>
        private void BeginCallList(CallListAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginCallList(SessionId={0})", m_sessionId);
            }

            try
            {
                // The same collection is reused for every batch, so it must be cleared before the
                // next slice is added; the completion handler validates responses against it.
                ar.CurrentMethodsToCall.Clear();

                // add methods to the current batch.
                for (int ii = ar.CurrentIndex; ii < ar.MethodsToCall.Count; ii++)
                {
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0)
                    {
                        if (ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentMethodsToCall.Count)
                        {
                            break;
                        }
                    }

                    ar.CurrentMethodsToCall.Add(ar.MethodsToCall[ii]);
                    // CurrentIndex is advanced per item added, so it always points at the first
                    // request not yet sent and the next batch resumes there.
                    ar.CurrentIndex++;
                }

                RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data(
                        "-- Call {0} methods [{1} - {2}]",
                        ar.CurrentMethodsToCall.Count,
                        ar.CurrentIndex-ar.CurrentMethodsToCall.Count,
                        ar.CurrentIndex-1);
                }

                // call the methods.
                ar.Session.BeginCall(
                    requestHeader,
                    ar.CurrentMethodsToCall,
                    OnCallListComplete,
                    ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginCallList");
                }
            }
        }

        /// <summary>
        /// Called when the 'Call' operation completes.
        /// </summary>
        /// <param name="result">The asynchronous operation object.</param>
        private void OnCallListComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnCallListComplete(SessionId={0})", m_sessionId);
            }

            CallListAsyncResult callData = (CallListAsyncResult)result.AsyncState;

            try
            {
                // get the results.
                CallMethodResultCollection results = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                ResponseHeader responseHeader = callData.Session.EndCall(
                    result,
                    out results,
                    out diagnosticInfos);

                // If the underlying channel was replaced while this batch was in flight (for
                // example by a reconnect), the results belong to a stale session, so the whole
                // operation is abandoned rather than mixed with results from another channel.
                if (callData.Session != m_session)
                {
                    callData.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // validate the response.
                ClientBase.ValidateResponse(results, callData.CurrentMethodsToCall);

                // validate the diagnostics.
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, callData.CurrentMethodsToCall);

                // check the results for individual errors.
                for (int ii = 0; ii < results.Count; ii++)
                {
                    CallMethodResult callResult = results[ii];

                    if (callResult.StatusCode != StatusCodes.Good)
                    {
                        // The status is rebuilt with its position in the batch so that the
                        // matching diagnostic info and string table entries are attached; ii is
                        // the index within the current batch, not within the full list.
                        callResult.StatusCode = new StatusCode(callResult.StatusCode, ii, diagnosticInfos, responseHeader.StringTable);

                        if (callResult.InputArgumentResults != null)
                        {
                            for (int jj = 0; jj < callResult.InputArgumentResults.Count; jj++)
                            {
                                if (callResult.InputArgumentResults[jj] != StatusCodes.Good)
                                {
                                    // Input argument errors use the per-call diagnostic infos,
                                    // indexed by argument position jj, not the batch-level
                                    // diagnostics.
                                    callResult.InputArgumentResults[jj] = new StatusCode(
                                        callResult.InputArgumentResults[jj],
                                        jj,
                                        callResult.InputArgumentDiagnosticInfos,
                                        responseHeader.StringTable);
                                }
                            }
                        }
                    }

                    // Results are appended in batch order, so the final list matches the caller's
                    // list index for index.
                    callData.Results.Add(callResult);
                }

                // check if operation has finished.
                if (callData.Results.Count >= callData.MethodsToCall.Count)
                {
                    callData.OperationCompleted();
                    return;
                }

                // continue the operation.
                BeginCallList(callData);
                return;
            }
            catch (Exception e)
            {
                // Any failure, including a validation mismatch, faults the whole operation;
                // results from earlier batches are not returned through EndCallList.
                callData.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnCallListComplete");
                }
            }
        }

		#endregion

		#region Historical Data Access Methods
	
		#region HistoryReadRaw Methods

		/// <summary>
		/// Synchronously read the raw history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
		/// <returns>List of history values.</returns>
		public List<HistoryDataReadResult> HistoryReadRaw(
			IList<HistoryReadValueId> nodesToRead,
            ReadRawModifiedDetails details
			)
		{
			IAsyncResult ar = BeginHistoryReadRaw(nodesToRead, details, TimestampsToReturn.Neither, null, null, null);
			return EndHistoryReadRaw(ar);
		}
				
		/// <summary>
		/// Synchronously read the raw history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
        /// <param name="timestampsToReturn">The timestamps of the entries to return.</param>
		/// <param name="settings">The request settings.</param>
		/// <returns>List of history values.</returns>
		public List<HistoryDataReadResult> HistoryReadRaw(
			IList<HistoryReadValueId> nodesToRead,
			ReadRawModifiedDetails details,
			TimestampsToReturn timestampsToReturn,
			RequestSettings settings)
		{
			IAsyncResult ar = BeginHistoryReadRaw(nodesToRead, details, timestampsToReturn, settings, null, null);
			return EndHistoryReadRaw(ar);
		}

		/// <summary>
		/// Asynchronously read the history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
        /// <param name="callback">The callback method.</param>
		/// <param name="userData">State to restore in the callback method</param>
		/// <returns>The asynchronous operation object.</returns>
		public IAsyncResult BeginHistoryReadRaw(
			IList<HistoryReadValueId> nodesToRead,
            ReadRawModifiedDetails details,
			AsyncCallback callback,
			object userData
			)
		{
			return BeginHistoryReadRaw(nodesToRead, details, TimestampsToReturn.Neither, null, callback, userData);
		}

		/// <summary>
		/// Asynchronously read the history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
        /// <param name="timestampsToReturn">The timestamps of the entries to return.</param>
		/// <param name="settings">The request settings.</param>
		/// <param name="callback">The callback method.</param>
		/// <param name="userData">State to restore in the callback method</param>
		/// <returns>The asynchronous operation object.</returns>
		public IAsyncResult BeginHistoryReadRaw(
			IList<HistoryReadValueId> nodesToRead,
            ReadRawModifiedDetails details,
			TimestampsToReturn timestampsToReturn,
			RequestSettings settings,
			AsyncCallback callback,
			object userData
			)
		{
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginHistoryReadRaw(Count={0}, SessionId={1})",
                    nodesToRead != null ? nodesToRead.Count : 0,
                    m_sessionId);
            }

            try
            {
                // check that we are connected.
                CheckSessionState(State.Connected);

                // check that a read list was provided.
                if (nodesToRead == null || nodesToRead.Count == 0)
                {
                    throw new ArgumentNullException("nodesToRead");
                }

                // check that details was provided.
                if (details == null) 
                {
                    throw new ArgumentNullException("details");
                }

                // use default settings if not provided.
                settings = (settings != null) ? settings : DefaultRequestSettings;

                // initialize the async operation.
                HistoryReadDataAsyncResult ar = new HistoryReadDataAsyncResult(callback, userData, settings.OperationTimeout);

                ar.Session                 = m_session;
                ar.RequestSettings         = settings;
                ar.Details                 = details;
                // Neither is replaced by Source, so history values always carry at least a source
                // timestamp.
                ar.TimestampsToReturn      = (timestampsToReturn == TimestampsToReturn.Neither) ? TimestampsToReturn.Source : timestampsToReturn;
                // Continuation points are kept so that the caller can resume the read with the
                // returned ContinuationPoint values.
                ar.ReleaseContinuationPoints = false;
                ar.NodesToRead             = nodesToRead;
                ar.CurrentNodesToRead      = new HistoryReadValueIdCollection();
                ar.Results                 = new List<HistoryDataReadResult>();

                // begin the async batch operation.
                BeginHistoryReadData(ar);

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryReadRaw");
                }
            }
		}
			    
        /// <summary>
        /// Completes the asynchronous raw history read operation.
        /// </summary>
        /// <param name="result">The asynchronous operation object.</param>
        /// <returns></returns>
		public List<HistoryDataReadResult> EndHistoryReadRaw(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryReadRaw(SessionId={0})", m_sessionId);
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // return the results.
                return ((HistoryReadDataAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryReadRaw");
                }
            }
        }

        /// <summary>
        /// Begins the asynchronous raw history read operation.
        /// </summary>
        /// <param name="ar">The asynchronous operation object.</param>
        private void BeginHistoryReadData(HistoryReadDataAsyncResult ar)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginHistoryReadData(SessionId={0})", m_sessionId);
            }

            try
            {
                // The collection is reused across batches and the completion handler validates
                // against it, so it is emptied before each new slice.
                ar.CurrentNodesToRead.Clear();

                // add parameters to the current batch.                  
                for (int ii = ar.CurrentIndex; ii < ar.NodesToRead.Count; ii++)               
                {
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0)
                    {
                        if (ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentNodesToRead.Count)
                        {
                            break;
                        }
                    }

                    ar.CurrentNodesToRead.Add(ar.NodesToRead[ii]);
                    // CurrentIndex moves with each added node, so it always marks the first node
                    // not yet sent and the next batch starts there.
                    ar.CurrentIndex++;
                }

				RequestHeader requestHeader = GetRequestHeader(ar.RequestSettings);
                if (TraceBase<TraceClientModuleInfo>.IncludeData)
                {
                    TraceBase<TraceClientModuleInfo>.Data(
                        "-- Read data history of {0} nodes [{1} - {2}]",
                        ar.CurrentNodesToRead.Count, 
                        ar.CurrentIndex-ar.CurrentNodesToRead.Count, 
                        ar.CurrentIndex-1);
                }

                // request the history.
                ar.Session.BeginHistoryRead(
                    requestHeader,
										new ExtensionObject(ar.Details),
                    ar.TimestampsToReturn,
                    ar.ReleaseContinuationPoints,
                    ar.CurrentNodesToRead,
                    OnHistoryReadDataComplete,
                    ar);
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginHistoryReadData");
                }
            }
        }

        /// <summary>
        /// Called when the 'HistoryRead' operation completes.
        /// </summary>
        /// <param name="result">The asynchronous operation object.</param>
        private void OnHistoryReadDataComplete(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnHistoryReadDataComplete(SessionId={0})", m_sessionId);
            }
            
            HistoryReadDataAsyncResult callData = (HistoryReadDataAsyncResult)result.AsyncState;

            try
            {
                // get the results.
                HistoryReadResultCollection values = null;
                DiagnosticInfoCollection diagnosticInfos = null;

                ResponseHeader responseHeader = callData.Session.EndHistoryRead(
                    result,
                    out values,
                    out diagnosticInfos);


                // A response arriving after the underlying channel was replaced belongs to a stale
                // session; the operation is faulted as abandoned instead of continuing on the new
                // channel.
                if (callData.Session != m_session)
                {
                    callData.Fault(StatusCodes.BadOperationAbandoned);
                    return;
                }

                // validate the response.
                ClientBase.ValidateResponse(values, callData.CurrentNodesToRead);

                // validate the diagnostics.
                ClientBase.ValidateDiagnosticInfos(diagnosticInfos, callData.CurrentNodesToRead);

                // check the results for individual errors.
                for (int ii = 0; ii < values.Count; ii++)
                {
                    if (StatusCode.IsBad(values[ii].StatusCode))
                    {
                        // Only bad statuses are enriched with diagnostics; ii indexes the current
                        // batch, matching the diagnostic info array returned for that request.
                        values[ii].StatusCode = new StatusCode(values[ii].StatusCode, ii, diagnosticInfos, responseHeader.StringTable);
                    }

                    HistoryDataReadResult hdr = new HistoryDataReadResult();
                    hdr.StatusCode        = values[ii].StatusCode;
                    hdr.ContinuationPoint = values[ii].ContinuationPoint;
                    // Results are appended in request order, so the output list lines up index for
                    // index with the caller's node list across all batches.
                    callData.Results.Add(hdr);

                    // A result body may be plain HistoryData (raw reads) or HistoryModifiedData
                    // (modified reads); each cast sets only the fields that match, and the other
                    // stays unset.
                    if (values[ii].HistoryData != null)
                    {
                        HistoryData hisData = values[ii].HistoryData.Body as HistoryData;
                        if (hisData != null)
                        {
                            hdr.DataValues = hisData.DataValues;
                        }

                        HistoryModifiedData hisMod = values[ii].HistoryData.Body as HistoryModifiedData;
                        if (hisMod != null)
                        {
                            hdr.ModificationInfo = hisMod.ModificationInfos;
                        }
                    }
                }

                // check if operation has finished.
                if (callData.Results.Count >= callData.NodesToRead.Count)
                {
                    callData.OperationCompleted();
                    return;
                }

                // continue the operation.
                BeginHistoryReadData(callData);
                return;
            }
            catch (Exception e)
            {
                // Any failure faults the whole operation; results gathered from earlier batches
                // are not handed back.
                callData.Fault(e);
                return;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnHistoryReadDataComplete");
                }
            }
        }
		
		#endregion
			
		#region HistoryReadModified Methods

		/// <summary>
		/// Synchronously read the modified history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
		/// <returns>List of history values.</returns>
		public List<HistoryDataReadResult> HistoryReadModified(
			IList<HistoryReadValueId> nodesToRead,
            ReadRawModifiedDetails details
			)
		{
			IAsyncResult ar = BeginHistoryReadModified(nodesToRead, details, TimestampsToReturn.Neither, null, null, null);
			return EndHistoryReadModified(ar);
		}

		/// <summary>
		/// Synchronously read the modified history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
        /// <param name="timestampsToReturn">The timestamps of the entries to return.</param>
		/// <param name="settings">The request settings.</param>
		/// <returns>List of history values.</returns>
		public List<HistoryDataReadResult> HistoryReadModified(
			IList<HistoryReadValueId> nodesToRead,
			ReadRawModifiedDetails details,
			TimestampsToReturn timestampsToReturn,
			RequestSettings settings)
		{
			IAsyncResult ar = BeginHistoryReadModified(nodesToRead, details, timestampsToReturn, settings, null, null);
			return EndHistoryReadModified(ar);
		}

		/// <summary>
		/// Asynchronously read the modified history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
        /// <param name="callback">The callback method.</param>
		/// <param name="userData">State to restore in the callback method</param>
		/// <returns>The asynchronous operation object.</returns>
		public IAsyncResult BeginHistoryReadModified(
			IList<HistoryReadValueId> nodesToRead,
            ReadRawModifiedDetails details,
			AsyncCallback callback,
			object userData
			)
		{
			return BeginHistoryReadModified(nodesToRead, details, TimestampsToReturn.Neither, null, callback, userData);
		}

		/// <summary>
		/// Asynchronously read the modified history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
        /// <param name="timestampsToReturn">The timestamps of the entries to return.</param>
		/// <param name="settings">The request settings.</param>
		/// <param name="callback">The callback method.</param>
		/// <param name="userData">State to restore in the callback method</param>
		/// <returns>The asynchronous operation object.</returns>
		public IAsyncResult BeginHistoryReadModified(
			IList<HistoryReadValueId> nodesToRead,
            ReadRawModifiedDetails details,
			TimestampsToReturn timestampsToReturn,
			RequestSettings settings,
			AsyncCallback callback,
			object userData
			)
		{
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall(
                    "=> Session.BeginHistoryReadModified(Count={0}, SessionId={1})",
                    nodesToRead != null ? nodesToRead.Count : 0,
                    m_sessionId);
            }

            try
            {
                // check that we are connected.
                CheckSessionState(State.Connected);

                // check that a read list was provided.
                if (nodesToRead == null || nodesToRead.Count == 0)
                {
                    throw new ArgumentNullException("nodesToRead");
                }

                // check that details was provided.
                if (details == null) 
                {
                    throw new ArgumentNullException("details");
                }

                // use default settings if not provided.
                settings = (settings != null) ? settings : DefaultRequestSettings;

                // initialize the async operation.
                HistoryReadDataAsyncResult ar = new HistoryReadDataAsyncResult(callback, userData, settings.OperationTimeout);

                ar.Session                 = m_session;
                ar.RequestSettings         = settings;
                details.IsReadModified     = true;
                ar.Details                 = details;
                // Neither is replaced by Source, so returned values always carry at least a source
                // timestamp.
                ar.TimestampsToReturn      = (timestampsToReturn == TimestampsToReturn.Neither) ? TimestampsToReturn.Source : timestampsToReturn;
                // Continuation points are kept open so the caller can request the rest of the data
                // with the returned ContinuationPoint values.
                ar.ReleaseContinuationPoints = false;
                ar.NodesToRead             = nodesToRead;
                ar.CurrentNodesToRead      = new HistoryReadValueIdCollection();
                ar.Results                 = new List<HistoryDataReadResult>();

                // begin the async batch operation.
                BeginHistoryReadData(ar);

                return ar;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginHistoryReadModified");
                }
            }
		}

        /// <summary>
        /// Completes the asynchronous modified history read operation.
        /// </summary>
        /// <param name="result">The asynchronous operation object.</param>
        /// <returns></returns>
		public List<HistoryDataReadResult> EndHistoryReadModified(IAsyncResult result)
        {
            if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
            {
                TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndHistoryReadModified(SessionId={0})", m_sessionId);
            }

            try
            {
                // wait for the operation to complete.
                AsyncResultBase.WaitForComplete(result);

                // return the results.
                return ((HistoryReadDataAsyncResult)result).Results;
            }
            finally
            {
                if (TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall)
                {
                    TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndHistoryReadModified");
                }
            }
        }
        
		#endregion
			
		#region HistoryReadProcessed Methods

		/// <summary>
		/// Synchronously read the processed history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
		/// <returns>List of history values.</returns>
		public List<HistoryDataReadResult> HistoryReadProcessed(
			IList<HistoryReadValueId> nodesToRead,
            ReadProcessedDetails details
			)
		{
			IAsyncResult ar = BeginHistoryReadProcessed(nodesToRead, details, TimestampsToReturn.Neither, null, null, null);
			return EndHistoryReadProcessed(ar);
		}

		/// <summary>
		/// Synchronously read the processed history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
        /// <param name="timestampsToReturn">The timestamps of the entries to return.</param>
		/// <param name="settings">The request settings.</param>
		/// <returns>List of history values.</returns>
		public List<HistoryDataReadResult> HistoryReadProcessed(
			IList<HistoryReadValueId> nodesToRead,
			ReadProcessedDetails details,
			TimestampsToReturn timestampsToReturn,
			RequestSettings settings)
		{
			IAsyncResult ar = BeginHistoryReadProcessed(nodesToRead, details, timestampsToReturn, settings, null, null);
			return EndHistoryReadProcessed(ar);
		}

		/// <summary>
		/// Asynchronously read the processed history for the list of nodes.
		/// </summary>
		/// <param name="nodesToRead">Nodes and the values to read.</param>
        /// <param name="details">The details to read.</param>
        /// <param name="callback">The callback method.</param>
		/// <param name="userData">State to restore in the callback method</param>
		/// <returns>The asynchronous operation object.</returns>
        public IAsyncResult BeginHistoryReadProcessed(
			IList<HistoryReadValueId> nodesToRead,
            ReadProcessedDetails details,
			AsyncCallback callback,
			object userData
			)
		{
			// Neither and null settings are passed on, so the full overload applies the Source
			// timestamp and default-settings rules.
			return BeginHistoryReadProcessed(nodesToRead, details, TimestampsToReturn.Neither, null, callback, userData);
		}
		#endregion
		#endregion
	}
}
