/*
 * Implements the RegisterNodes, UnregisterNodes, Cancel, Read and Write services of the server
 * manager. Register and unregister resolve or drop per-session aliases through the root node
 * manager and the session, then attach a response and pass it to OnAsyncRequestComplete. Read and
 * write share one pattern: each requested node is resolved to a handle, the handles are grouped
 * into one data transaction per I/O manager, each operation is started, and the transactions are
 * then finished. Results arrive either at once as errors or later through OnReadComplete or
 * OnWriteComplete. Both paths update the per-request data object under a lock, and the path whose
 * OperationComplete call reports completion calls EndRead or EndWrite to build the response.
 */
namespace NormeTra.UaServer
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Linq;

	using NormeTra.UaBase;
	using NormeTra.UaServer;
	using NormeTra.UaServer.Model;

	using TraceBase = NormeTra.UaBase.TraceBase<NormeTra.UaServer.TraceServerModuleInfo>;

	#endregion

	/// <summary>
	/// A UA server with a simple address space.
	/// </summary>
	public partial class ServerManager : SessionServerBase, IServerMethods, NormeTra.UaServer.Model.ITraceObjectMethods, IServerConfigurationMethods
	{
		#region IRegistrationService Methods

		/// <summary>
		/// Registers the nodes.
		/// </summary>
		/// <param name="context">The context.</param>
		private void RegisterNodes(RequestContext context)
		{
			if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("=> ServerManager.RegisterNodes"); }

			IEndpointIncomingRequest operation = context.Incoming;
			// The cast throws InvalidCastException if the incoming request is of another type.
			RegisterNodesRequest request = (RegisterNodesRequest)operation.Request;

			// An empty or null list is rejected with BadNothingToDo, and a list longer than the
			// session limit with BadTooManyOperations; both throws happen before the try block, so
			// the exit trace line is not written for them.
			if (request.NodesToRegister == null || request.NodesToRegister.Count == 0)
			{
				throw new StatusException(StatusCodes.BadNothingToDo);
			}

			if (request.NodesToRegister.Count > m_sessionLimits.MaxNodesPerRegisterNodes) {
				throw new StatusException(StatusCodes.BadTooManyOperations);
			}

			if (TraceBase.IncludeInterfaceCall)
			{
				TraceBase.InterfaceCall("NodesToRegister.Count={0}", request.NodesToRegister.Count);
				// Only distinct ids are traced, so a duplicate in the request appears once in the
				// log.
				TraceBase.InterfaceCall("NodeIds={0}", new Variant(request.NodesToRegister.Distinct()));
			}

			// check the nodes.
			NodeIdCollection registeredNodeIds = null;

			try
			{
				// The output holds one entry per input, in input order, so a client can pair each
				// returned id with the id it sent.
				registeredNodeIds = new NodeIdCollection();

				for (int ii = 0; ii < request.NodesToRegister.Count; ii++)
				{
					// check for null node.
					if (NodeId.IsNull(request.NodesToRegister[ii]))
					{
						// A null node id is echoed back unchanged rather than failing the whole
						// request.
						registeredNodeIds.Add(request.NodesToRegister[ii]);
						continue;
					}

					BrowseHandle handle = null;

					// An id the root node manager cannot resolve is also echoed back unchanged,
					// and nothing is registered in the session for it.
					if (RootNodeManager.GetBrowseHandle(context, null, request.NodesToRegister[ii], out handle).IsBad())
					{
						registeredNodeIds.Add(request.NodesToRegister[ii]);
						continue;
					}

					// Only resolved nodes reach this point, so each registered entry gets the
					// browse handle obtained above, and the client receives the entry's
					// RegisteredNodeId in place of the id it requested.
					RegisteredNode node = context.Session.RegisterNode(request.NodesToRegister[ii]);
					node.BrowseHandle = handle;

					registeredNodeIds.Add(node.RegisteredNodeId);
				}

				// put together response object.
				RegisterNodesResponse response = new RegisterNodesResponse();
				response.RegisteredNodeIds = registeredNodeIds;

				// The response must be attached to the incoming request before
				// OnAsyncRequestComplete is called, since only the request is passed on.
				operation.Response = response;

				// send response.
				OnAsyncRequestComplete(context, operation, false);
			}
			finally
			{
				if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("<= ServerManager.RegisterNodes"); }
			}
		}

		/// <summary>
		/// Unregisters the nodes.
		/// </summary>
		/// <param name="context">The context.</param>
		private void UnregisterNodes(RequestContext context)
		{
			if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("=> ServerManager.UnregisterNodes"); }

			IEndpointIncomingRequest operation = context.Incoming;

			UnregisterNodesRequest request = (UnregisterNodesRequest)operation.Request;
			// Unlike RegisterNodes, validation here sits inside the try block, so the exit trace
			// is written even when the request is rejected.
			try
			{
				if (request.NodesToUnregister == null || request.NodesToUnregister.Count == 0)
				{
					throw new StatusException(StatusCodes.BadNothingToDo);
				}

				if (TraceBase.IncludeInterfaceCall)
				{
					TraceBase.InterfaceCall("NodesToUnregister.Count={0}", request.NodesToUnregister.Count);
					TraceBase.InterfaceCall("NodeIds={0}", new Variant(request.NodesToUnregister.Distinct()));
				}

				// unregister the nodes.
				for (int ii = 0; ii < request.NodesToUnregister.Count; ii++)
				{
					// Each id, including unknown or duplicate ones, is passed to the session as
					// is; how unregistered ids are handled is decided by Session.UnregisterNode.
					context.Session.UnregisterNode(request.NodesToUnregister[ii]);
				}

				// put together response object.
				UnregisterNodesResponse response = new UnregisterNodesResponse();

				operation.Response = response;

				// send response.
				OnAsyncRequestComplete(context, operation, false);
			}
			finally
			{
				if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("<= ServerManager.UnregisterNodes"); }
			}
		}
		#endregion


		/// <summary>
		/// Cancels an asynchronous service.
		/// An error is return to the client.
		/// </summary>
		/// <param name="channelContext">The channel context for the request.</param>
		/// <param name="requestHeader">The header for the request.</param>
		/// <param name="requestHandle">The identifier assigned by the client for the request to cancel.</param>
		/// <param name="cancelCount">Th cancel count.</param>
		/// <returns>The response header.</returns>
		public override ResponseHeader Cancel(
			SecureChannelContext channelContext,
			RequestHeader requestHeader,
			uint requestHandle,
			out uint cancelCount)
		{
			// The out value must be set before any return, and this method never changes it
			// afterwards, so zero is reported.
			cancelCount = 0;

			if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("=> ServerManager.Cancel"); }
			if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("RequestHandle={0}", requestHandle); }

			// Cancel runs synchronously: it builds its own request context and returns the
			// response header directly instead of going through the async completion path.
			RequestContext context = CreateRequestContext(requestHeader, null, ServiceType.Cancel, channelContext);

			// Session.CancelRequests supplies the pending requests that match the client handle,
			// and each gets an error response with BadRequestCancelledByClient; EndRead returns
			// without sending anything when its context's OperationStatus has that value.
			try
			{
				// cancel the requests.
				foreach (RequestContext operation in context.Session.CancelRequests(requestHandle))
				{
					// all this does is respond to the operation - the actual cancel is done above.
					OnAsyncRequestError(operation, operation.Incoming, false, new StatusException(StatusCodes.BadRequestCancelledByClient));
				}

				// send response.
				return OnRequestComplete(context);
			}
			catch (Exception e)
			{
				// Any exception while cancelling or completing is turned into an error response
				// header instead of propagating.
				return OnRequestError(context, e);
			}
			finally
			{
				if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("<= ServerManager.Cancel"); }
			}
		}

		/// <summary>
		/// Reads the data from the nodes.
		/// </summary>
		/// <param name="context">The context.</param>
		private void BeginRead(RequestContext context)
		{
			if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("=> ServerManager.BeginRead"); }

			try
			{
				IEndpointIncomingRequest operation = context.Incoming;

				ReadRequest request = (ReadRequest)operation.Request;

				// Checks run in order: empty list, negative MaxAge, TimestampsToReturn out of
				// range, then the session limit; the first failure is thrown, and since there is
				// no catch it leaves BeginRead after the exit trace.
				if (request.NodesToRead == null || request.NodesToRead.Count == 0)
				{
					throw new StatusException(StatusCodes.BadNothingToDo);
				}

				if (request.MaxAge < 0)
				{
					throw new StatusException(StatusCodes.BadMaxAgeInvalid);
				}

				// TimestampsToReturn must lie between Source and Neither inclusive; any other
				// numeric value sent by a client is rejected.
				if (request.TimestampsToReturn < TimestampsToReturn.Source ||
					request.TimestampsToReturn > TimestampsToReturn.Neither)
				{
					throw new StatusException(StatusCodes.BadTimestampsToReturnInvalid);
				}

				if (request.NodesToRead.Count > m_sessionLimits.MaxNodesPerRead)
				{
					throw new StatusException(StatusCodes.BadTooManyOperations);
				}

				if (TraceBase.IncludeInterfaceCall)
				{
					TraceBase.InterfaceCall("NodesToRead.Count={0}", request.NodesToRead.Count);
					TraceBase.InterfaceCall("NodeIds={0}", new Variant(new List<NodeId>(request.NodesToRead.Select(i => i.NodeId).Distinct())));
				}

				// initialize buffer.
				DataValueCollection results = new DataValueCollection(request.NodesToRead.Count);
				// results holds one slot per requested node, index-aligned with NodesToRead;
				// handles lists only the nodes that resolved; transactions maps each I/O manager
				// to the one transaction that groups all its operations in this request.
				List<NodeAttributeOperationHandle> handles = new List<NodeAttributeOperationHandle>(request.NodesToRead.Count);
				Dictionary<IIOManager, TransactionHandle> transactions = new Dictionary<IIOManager, TransactionHandle>();

				// requestData is the shared state handed to every transaction as user data and
				// returned to OnReadComplete; OperationCount starts at the full node count and
				// each finished operation is reported through OperationComplete.
				ReadAsyncRequestData requestData = new ReadAsyncRequestData()
				{
					Context = context,
					Incoming = operation,
					Request = request,
					Results = results,
					OperationCount = request.NodesToRead.Count
				};

				// Each OperationComplete result is OR-ed into this flag, so once any call reports
				// completion it stays true; whether BeginRead or a callback ends the request
				// depends on which call reports it.
				bool operationComplete = false;

				// allocate handles.
				for (int ii = 0; ii < request.NodesToRead.Count; ii++)
				{
					NodeAttributeHandle nodeHandle = null;

					StatusCode error = RootNodeManager.GetNodeHandle(
						context,
						request.NodesToRead[ii].NodeId,
						request.NodesToRead[ii].AttributeId,
						out nodeHandle);

					// An unresolvable node gets its error DataValue at its own index at once and
					// counts as a finished operation. Example: with three nodes where only the
					// first fails, results become [bad value, null, null] and handles hold indices
					// 1 and 2.
					if (StatusCode.IsBad(error))
					{
						results.Add(new DataValue(error));
						operationComplete = requestData.OperationComplete() || operationComplete;
						continue;
					}

					TransactionHandle transactionHandle = null;

					// create the transaction to hold the operations passed to the manager.
					if (!transactions.TryGetValue(nodeHandle.IOManager, out transactionHandle))
					{
						// The transaction is sized with the total node count of the request, not
						// with the number of nodes this manager receives, and carries MaxAge,
						// TimestampsToReturn, the OnReadComplete callback and requestData.
						error = nodeHandle.IOManager.BeginDataTransaction(
							context,
							(uint)request.NodesToRead.Count,
							request.MaxAge,
							request.TimestampsToReturn,
							TransactionType.Read,
							new ReadCompleteEventHandler(OnReadComplete),
							requestData,
							out transactionHandle);

						// If a manager refuses to open a transaction, only this node fails;
						// nothing is added to transactions, so the next node of the same manager
						// tries to open one again.
						if (StatusCode.IsBad(error))
						{
							results.Add(new DataValue(error));
							operationComplete = requestData.OperationComplete() || operationComplete;
							continue;
						}

						transactions.Add(nodeHandle.IOManager, transactionHandle);
					}

					// save the operation handle for later.
					handles.Add(new NodeAttributeOperationHandle(nodeHandle)
					{
						Index = ii,
						Transaction = transactionHandle
					});

					// add an empty value - will be filled in later.
					results.Add(null);
				}

				// initiate reads.
				if (handles.Count > 0)
				{
					// Reads start only after every handle has been allocated, so all transactions
					// already exist when operations are added.
					for (int ii = 0; ii < handles.Count; ii++)
					{
						NodeAttributeOperationHandle handle = handles[ii];

						// handle.Index maps the operation back to its slot in NodesToRead and
						// results.
						StatusCode error = handle.IOManager.BeginRead(handles[ii], request.NodesToRead[handle.Index]);

						if (StatusCode.IsBad(error))
						{
							// The lock pairs with the one in OnReadComplete, which may be filling
							// other slots and calling OperationComplete for reads that already
							// started.
							lock (requestData)
							{
								results[handle.Index] = new DataValue(error);
								operationComplete = requestData.OperationComplete() || operationComplete;
							}
						}
					}
				}

				// end transactions.
				foreach (KeyValuePair<IIOManager, TransactionHandle> entry in transactions)
				{
					// Every opened transaction is finished exactly once, after all operations of
					// the request have been started.
					entry.Key.FinishDataTransaction(entry.Value);
				}

				// all done if there are no async operations outstanding.
				if (operationComplete)
				{
					// If completion was reported during this method, BeginRead sends the response
					// itself; otherwise the callback that reports it does.
					EndRead(requestData, false);
				}
			}
			finally
			{
				if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("<= ServerManager.BeginRead"); }
			}
		}

		/// <summary>
		/// Handles the read complete event.
		/// </summary>
		/// <param name="operationHandle">The operation handle.</param>
		/// <param name="userData">The user data.</param>
		/// <param name="dataValue">The data value.</param>
		/// <param name="doNotBlockThread">if set to <c>true</c> [do not block thread].</param>
		private void OnReadComplete(NodeAttributeOperationHandle operationHandle, object userData, DataValue dataValue, bool doNotBlockThread)
		{
			try
			{
				// userData is the ReadAsyncRequestData given to BeginDataTransaction; for any
				// other object the as cast yields null, lock then throws, and the catch below logs
				// it.
				ReadAsyncRequestData requestData = userData as ReadAsyncRequestData;

				bool complete = false;

				lock (requestData)
				{
					requestData.Results[operationHandle.Index] = dataValue;
					// The filter is applied to the same DataValue object just stored, so the
					// stored result is filtered too; with Both nothing is removed.
					if (requestData.Request.TimestampsToReturn != TimestampsToReturn.Both)
					{
						dataValue.ApplyTimestampFilter(requestData.Request.TimestampsToReturn);
					}
					// Completion is decided inside the lock, but EndRead runs after the lock is
					// released.
					complete = requestData.OperationComplete() || complete;
				}

				if (complete)
				{
					// doNotBlockThread comes from the I/O manager and is passed on unchanged to
					// the response path.
					EndRead(requestData, doNotBlockThread);
				}
			}
			catch (Exception e)
			{
				// Exceptions are logged and not rethrown to the calling I/O manager.
				TraceBase.Error(e, "Unexpected error processing OnReadComplete.");
			}
		}

		/// <summary>
		/// Ends the read operation.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="doNotBlockThread">if set to <c>true</c> [do not block thread].</param>
		private void EndRead(ReadAsyncRequestData data, bool doNotBlockThread)
		{
			if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("=> ServerManager.EndRead"); }

			try
			{
				// log output parameters.
				if (TraceBase.IncludeInterfaceCall)
				{
					TraceBase.InterfaceCall("ReadResults={0}", new Variant(new List<StatusCode>(data.Results.Select(i => i.StatusCode))));
				}

				// check if the request has been cancelled.
				if (data.Context.OperationStatus == StatusCodes.BadRequestCancelledByClient)
				{
					return;
				}

				bool hasErrors = false;

				// fill in any nulls that are present.
				for (int ii = 0; ii < data.Results.Count; ii++)
				{
					// A slot still null was filled neither by a synchronous error nor by a
					// callback, so it reports BadTimeout.
					if (data.Results[ii] == null)
					{
						data.Results[ii] = new DataValue(StatusCodes.BadTimeout);
					}

					// Timestamps the client did not ask for are cleared to DateTime.MinValue with
					// zero picoseconds. Example: with Source the server timestamp is cleared and
					// the source timestamp kept; with Neither both are cleared; with Both neither
					// is.
					if (data.Request.TimestampsToReturn != TimestampsToReturn.Server && data.Request.TimestampsToReturn != TimestampsToReturn.Both)
					{
						data.Results[ii].ServerTimestamp = DateTime.MinValue;
						data.Results[ii].ServerPicoseconds = 0;
					}

					if (data.Request.TimestampsToReturn != TimestampsToReturn.Source && data.Request.TimestampsToReturn != TimestampsToReturn.Both)
					{
						data.Results[ii].SourceTimestamp = DateTime.MinValue;
						data.Results[ii].SourcePicoseconds = 0;
					}

					// Diagnostics are built only if at least one status code carries diagnostic
					// details; CreateDiagnostics then receives every result's status code, keeping
					// the list aligned with results.
					if (data.Results[ii].StatusCode.Diagnostics != null)
					{
						hasErrors = true;
					}
				}

				// create the diagnostics object.
				if (hasErrors)
				{
					// fill in any diagnostic info.
					data.DiagnosticInfos = CreateDiagnostics(data.Context, data.Results.Select(c => c.StatusCode));
				}

				ReadResponse response = new ReadResponse();

				response.Results = data.Results;
				response.DiagnosticInfos = data.DiagnosticInfos;

				data.Incoming.Response = response;

				// send response.
				OnAsyncRequestComplete(data.Context, data.Incoming, doNotBlockThread);
			}
			catch (Exception ex)
			{
				// Failures while building or sending the response become an error response for the
				// same request.
				OnAsyncRequestError(data.Context, data.Incoming, doNotBlockThread, ex);
			}
			finally
			{
				if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("<= ServerManager.EndRead"); }
			}
		}

		/// <summary>
		/// Writes the values to the nodes.
		/// </summary>
		/// <param name="context">The context.</param>
		private void BeginWrite(RequestContext context)
		{
			if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("=> ServerManager.BeginWrite"); }

			try
			{
				IEndpointIncomingRequest operation = context.Incoming;
				WriteRequest request = (WriteRequest)operation.Request;

				// Same validation as BeginRead except the MaxAge and timestamp checks, which a
				// write does not use.
				if (request.NodesToWrite == null || request.NodesToWrite.Count == 0)
				{
					throw new StatusException(StatusCodes.BadNothingToDo);
				}

				if (request.NodesToWrite.Count > m_sessionLimits.MaxNodesPerWrite)
				{
					throw new StatusException(StatusCodes.BadTooManyOperations);
				}

				if (TraceBase.IncludeInterfaceCall)
				{
					TraceBase.InterfaceCall("NodesToWrite.Count={0}", request.NodesToWrite.Count);
					TraceBase.InterfaceCall("NodeIds={0}", new Variant(new List<NodeId>(request.NodesToWrite.Select(i => i.NodeId).Distinct())));
				}

				// initialize buffer.
				StatusCodeCollection results = new StatusCodeCollection(request.NodesToWrite.Count);
				// Buffers mirror BeginRead, but results holds StatusCodes instead of DataValues.
				List<NodeAttributeOperationHandle> handles = new List<NodeAttributeOperationHandle>(request.NodesToWrite.Count);
				Dictionary<IIOManager, TransactionHandle> transactions = new Dictionary<IIOManager, TransactionHandle>();

				WriteAsyncRequestData requestData = new WriteAsyncRequestData()
				{
					Context = context,
					Incoming = operation,
					Request = request,
					Results = results,
					OperationCount = request.NodesToWrite.Count
				};

				bool operationComplete = false;

				// allocate handles.
				for (int ii = 0; ii < request.NodesToWrite.Count; ii++)
				{
					NodeAttributeHandle handle = null;

					StatusCode error = RootNodeManager.GetNodeHandle(
						context,
						request.NodesToWrite[ii].NodeId,
						request.NodesToWrite[ii].AttributeId,
						out handle);

					if (StatusCode.IsBad(error))
					{
						results.Add(error);
						operationComplete = requestData.OperationComplete() || operationComplete;
						continue;
					}

					TransactionHandle transactionHandle = null;

					// create the transaction to hold the operations passed to the manager.
					if (!transactions.TryGetValue(handle.IOManager, out transactionHandle))
					{
						// Write transactions pass MaxAge 0 and TimestampsToReturn.Neither, and
						// register OnWriteComplete with requestData as user data.
						error = handle.IOManager.BeginDataTransaction(
							context,
							(uint)request.NodesToWrite.Count,
							0,
							TimestampsToReturn.Neither,
							TransactionType.Write,
							new WriteCompleteEventHandler(OnWriteComplete),
							requestData,
							out transactionHandle);

						if (StatusCode.IsBad(error))
						{
							results.Add(error);
							operationComplete = requestData.OperationComplete() || operationComplete;
							continue;
						}

						transactions.Add(handle.IOManager, transactionHandle);
					}

					// save the operation handle for later.
					handles.Add(new NodeAttributeOperationHandle(handle)
					{
						Index = ii,
						Transaction = transactionHandle
					});

					// add an empty value - will be filled in later.
					results.Add(StatusCodes.BadTimeout);
				}

				// initiate writes.
				if (handles.Count > 0)
				{
					// Slots of resolved nodes were pre-filled with BadTimeout rather than null, so
					// a write whose result is never delivered keeps that status; this loop then
					// starts each write.
					for (int ii = 0; ii < handles.Count; ii++)
					{
						NodeAttributeOperationHandle handle = handles[ii];

						StatusCode error = handle.IOManager.BeginWrite(handles[ii], request.NodesToWrite[handle.Index]);

						if (StatusCode.IsBad(error))
						{
							// The lock pairs with the one in OnWriteComplete, for the same reason
							// as in BeginRead.
							lock (requestData)
							{
								results[handle.Index] = error;
								operationComplete = requestData.OperationComplete() || operationComplete;
							}
						}
					}
				}

				// end transactions.
				foreach (KeyValuePair<IIOManager, TransactionHandle> entry in transactions)
				{
					entry.Key.FinishDataTransaction(entry.Value);
				}

				// all done if there are no async operations outstanding.
				if (operationComplete)
				{
					// If completion was reported during this method, the response is sent here
					// with doNotBlockThread false.
					EndWrite(requestData, false);
				}
			}
			finally
			{
				if (TraceBase.IncludeInterfaceCall) { TraceBase.InterfaceCall("<= ServerManager.BeginWrite"); }
			}
		}

		/// <summary>
		/// Handles the write complete event.
		/// </summary>
		/// <param name="operationHandle">The operation handle.</param>
		/// <param name="userData">The user data.</param>
		/// <param name="result">The result.</param>
		/// <param name="doNotBlockThread">if set to <c>true</c> [do not block thread].</param>
		private void OnWriteComplete(NodeAttributeOperationHandle operationHandle, object userData, StatusCode result, bool doNotBlockThread)
		{
			// Tracing here uses the program-flow category, unlike the interface-call entries of
			// the service methods.
			if (TraceBase.IncludeProgramFlow) { TraceBase.ProgramFlow("=> ServerManager.OnWriteComplete"); }

			try
			{
				// Same shared-state handling as OnReadComplete, with no timestamp filtering
				// because a write result is a bare StatusCode; a userData of another type leads to
				// an exception caught below.
				WriteAsyncRequestData requestData = userData as WriteAsyncRequestData;

				bool complete = false;

				lock (requestData)
				{
					requestData.Results[operationHandle.Index] = result;
					complete = requestData.OperationComplete() || complete;
				}

				if (complete)
				{
					// EndWrite runs outside the lock, with the I/O manager's doNotBlockThread
					// flag.
					EndWrite(requestData, doNotBlockThread);
				}
			}
			catch (Exception e)
			{
				// Exceptions are logged and not rethrown to the calling I/O manager.
				TraceBase.Error(e, "Unexpected error processing OnWriteComplete.");
			}
			finally
			{
				if (TraceBase.IncludeProgramFlow) { TraceBase.ProgramFlow("<= ServerManager.OnWriteComplete"); }
			}
		}
	}
}
