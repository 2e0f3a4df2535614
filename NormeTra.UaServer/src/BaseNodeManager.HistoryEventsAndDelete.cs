/*
 * Handles history deletes, event-history reads, updates and deletes, and data transactions, using
 * a two-phase pattern. A Begin call first validates its operation handle and checks the user's
 * access on the node. It then calls a single-node virtual hook: a non-null result is delivered at
 * once through the transaction's callback, while a null result queues the handle and its details
 * on the transaction. The event Finish calls later pass all queued handles to a batch virtual
 * hook, whose base form reports BadNotImplemented for each one. Event reads also restore and save
 * continuation points in the client session, and FinishDataTransaction routes data transactions to
 * type-specific finishers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region BaseNodeManager Class
    /// <summary>
    /// A convinience which implements behavior common to most node managers.
    /// </summary>
    public partial class BaseNodeManager :
        IDisposable,
        IObjectMappingManager,
        IUserAccessManager,
        IAdvancedNodeManager,
        IEventManagerEx,
        IEventManager,
        INotifierManagerCallback,
        IConditionMethods,
        IAlarmConditionMethods,
        IAcknowledgeableConditionMethods,
        IShelvedStateMachineMethods,
        IHistoryReadDataManager,
        IHistoryUpdateDataManager,
        IHistoryReadEventManager,
        IHistoryUpdateEventManager,
        IIOManager,
        IMethodManager,
        IModelManager,
        INodeAccessInfoFactory,
        INodeManagementManager,
        IDefinitionHelper,
        INodeManagerEx,
        INodeManager
    {
        /// <summary>
        /// Deletes raw data stored in the server.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="details">The details.</param>
        protected virtual HistoryUpdateResult HistoryDeleteRaw(RequestContext context, HistoryDataHandle nodeHandle, DeleteRawModifiedDetails details)
        {
            // Single-node hook for a raw or modified delete. The Begin methods here follow one
            // convention: a returned result completes the operation at once, and null defers it to
            // the batch form. The base version returns null, so without an override the operation
            // is deferred.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryDeleteRaw(NodeId={0})", nodeHandle.NodeId);
            }

            // Any exception raised inside the try is turned into a result by the catch. A failing
            // node then becomes one failed operation instead of an exception escaping to the
            // caller.
            try
            {            
                return null;
            }
            catch (Exception e)
            {
                HistoryUpdateResult result = new HistoryUpdateResult();
                // new StatusCode(e) derives the status from the exception, so the error reaches
                // the client as this operation's status code.
                result.StatusCode = new StatusCode(e);
                return result;
            }
            finally
            {
                // Exit tracing sits in finally so it is logged on both the return path and the
                // exception path. Entry is traced at the Data level and exit at the ProgramFlow
                // level, so the two are switched independently.
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.HistoryDeleteRaw()");
                }
            }
        }

        /// <summary>
        /// Deletes raw data stored in the server.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="operationHandles">The operation handles.</param>
        /// <param name="details">The details.</param>
        protected virtual void HistoryDeleteRaw(RequestContext context, HistoryDataTransactionHandle transaction, IList<HistoryDataOperationHandle> operationHandles, IList<DeleteRawModifiedDetails> details)
        {
            // Base batch form: it completes each queued raw delete with BadNotImplemented through
            // the transaction's callback, passing false as the last argument. The handle is read
            // from transaction.HistoryDataHandles at the same index, so that list must hold at
            // least operationHandles.Count entries.
            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                ((HistoryUpdateDataCompleteEventHandler)transaction.Callback)(
                    transaction.HistoryDataHandles[ii],
                    transaction.CallbackData,
                    new HistoryUpdateResult() { StatusCode = StatusCodes.BadNotImplemented },
                    false);
            }
        }

        /// <summary>
        /// Deletes data stored in a history database.
        /// </summary>
        /// <param name="operationHandle">The operation handle.</param>
        /// <param name="details">The details.</param>
        public StatusCode BeginHistoryDeleteAtTime(HistoryDataOperationHandle operationHandle, DeleteAtTimeDetails details)
        {
            // The order is: validate the handle, check DeleteDataHistory access, then ask
            // HistoryDeleteAtTime for an immediate result. The StatusCode returned only says
            // whether the operation was accepted; the outcome of the delete arrives through the
            // callback.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                // The entry trace tests for a null handle itself, because the null check runs
                // later inside the try.
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryDeleteAtTime(NodeId={0})", (operationHandle != null) ? operationHandle.NodeId : NodeId.Null);
            }

            try
            {
                #region Error Checking
                // Argument errors throw instead of returning a status. This method has no catch,
                // so they propagate to the caller after the finally block has traced the exit.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("operationHandle");
                }

                if (details == null)
                {
                    throw new ArgumentNullException("details");
                }

                // The handle must have been created for this manager; a handle meant for another
                // update manager is rejected.
                if (operationHandle.UpdateManager != this)
                {
                    throw new ArgumentException("HistoryDataOperationHandle passed to wrong IHistoryUpdateDataManager", "operationHandle");
                }

                // The as-cast yields null when the transaction is of another type, so a wrong type
                // and a missing transaction fail the same check. A transaction already marked Done
                // cannot take new operations.
                HistoryDataTransactionHandle transaction = operationHandle.Transaction as HistoryDataTransactionHandle;

                if (transaction == null || transaction.Done)
                {
                    throw new ArgumentException("Transaction for HistoryDataOperationHandle is not valid.", "operationHandle");
                }
                #endregion

                #region Check Access
                // When the node handle has no UserAccessManager, no access check is made. A denial
                // returns BadUserAccessDenied directly, without invoking the callback or queuing
                // anything.
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.DeleteDataHistory))
                    {
                        return StatusCodes.BadUserAccessDenied;
                    }
                }
                #endregion

                // A null from the hook means defer: the handle and the details are queued on the
                // transaction for the batch phase. A non-null result is final and goes through the
                // callback right away.
                HistoryUpdateResult result = HistoryDeleteAtTime(transaction.Context, operationHandle.NodeHandle, details);

                if (result == null)
                {
                    // The handle and the details are added together, so entry i of each list
                    // belongs to the same operation. Adding one without the other would misalign
                    // the lists the batch call receives.
                    transaction.HistoryDataHandles.Add(operationHandle);
                    transaction.Add(details);
                }
                else
                {
                    ((HistoryUpdateDataCompleteEventHandler)transaction.Callback)(operationHandle, transaction.CallbackData, result, false);
                }

                // Good is returned in both branches: it means the operation was accepted, not that
                // it succeeded.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryDeleteAtTime()");
                }
            }
        }

        /// <summary>
        /// Deletes data at the requested times stored in the server.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="details">The details.</param>
        protected virtual HistoryUpdateResult HistoryDeleteAtTime(RequestContext context, HistoryDataHandle nodeHandle, DeleteAtTimeDetails details)
        {
            // Single-node delete-at-time hook, with the same contract as the other hooks: a result
            // finishes the operation inside BeginHistoryDeleteAtTime, and null queues it. The base
            // version returns null, so without an override every delete-at-time request that
            // passes the checks is queued.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryDeleteAtTime(NodeId={0})", nodeHandle.NodeId);
            }

            try
            {            
                return null;
            }
            catch (Exception e)
            {
                HistoryUpdateResult result = new HistoryUpdateResult();
                // The exception becomes this operation's status, which BeginHistoryDeleteAtTime
                // then passes to the callback as an immediate result.
                result.StatusCode = new StatusCode(e);
                return result;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.HistoryDeleteAtTime()");
                }
            }
        }

        /// <summary>
        /// Deletes the data as requested in the details parameter of a HistoryUpdate Write call.
        /// </summary>
        /// <param name="context">The context of all embedded operations.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="operationHandles">The operation handles passed at the start of the transaction.</param>
        /// <param name="details">The details.</param>
        protected virtual void HistoryDeleteAtTime(RequestContext context, HistoryDataTransactionHandle transaction, IList<HistoryDataOperationHandle> operationHandles, IList<DeleteAtTimeDetails> details)
        {
            // Base batch form: it reports BadNotImplemented for each queued delete-at-time
            // operation. It pairs index ii with transaction.HistoryDataHandles, the list
            // BeginHistoryDeleteAtTime appends to.
            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                ((HistoryUpdateDataCompleteEventHandler)transaction.Callback)(
                    transaction.HistoryDataHandles[ii],
                    transaction.CallbackData,
                    new HistoryUpdateResult() { StatusCode = StatusCodes.BadNotImplemented },
                    false);
            }
        }
        
        /// <summary>
        /// Loads the continuation point for the operaiton.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="continuationPoint">The identifier for the continuation point.</param>
        private HistoryContinuationPoint LoadContinuationPoint(RequestContext context, byte[] continuationPoint)
        {
            // Continuation points are kept in the session, so a request without a session cannot
            // resume. The null returned here makes BeginHistoryReadEvent answer
            // BadContinuationPointInvalid.
            if (context.Session == null)
            {
                return null;
            }

            // Whatever the session returns is passed on unchanged; the caller treats null as an
            // invalid continuation point.
            return context.Session.RestoreHistoryContinuationPoint(continuationPoint);
        }

        /// <summary>
        /// Saves the continuation point for the operaiton.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        private byte[] SaveContinuationPoint(RequestContext context, HistoryContinuationPoint continuationPoint)
        {
            // Without a session nothing can be stored, so null is returned and the client gets no
            // continuation point.
            if (context.Session == null)
            {
                return null;
            }

            // A new Guid is assigned on every save, replacing any id the point already carried.
            // The 16-byte form of that Guid becomes the opaque value the client receives and later
            // sends back to LoadContinuationPoint.
            continuationPoint.Id = Guid.NewGuid();
            // The point is stored before its bytes are returned, so the session already knows the
            // id by the time the client sees it.
            context.Session.SaveHistoryContinuationPoint(continuationPoint);
            return continuationPoint.Id.ToByteArray();
        }
        
        /// <summary>
        /// Removes values from a data value.
        /// </summary>
        /// <param name="value">The value to modify.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        private DataValue RemoveTimestampsIfRequired(DataValue value, TimestampsToReturn timestampsToReturn)
        {
            // Drops the timestamp the client did not ask for. When the unwanted timestamp is
            // already DateTime.MinValue, the same instance is returned and no copy is made.
            // Otherwise a new DataValue is built that keeps only the value, the status and the
            // requested timestamp.
            switch (timestampsToReturn)
            {
                case TimestampsToReturn.Source:
                {
                    // Example: Source is requested. If ServerTimestamp is MinValue, the input
                    // instance is returned as is. If ServerTimestamp is set, a copy without the
                    // server timestamp and its picoseconds is returned.
                    if (value.ServerTimestamp == DateTime.MinValue)
                    {
                        return value;
                    }

                    // The copy carries Value, StatusCode, SourceTimestamp and SourcePicoseconds.
                    // Any other DataValue property keeps its default in the copy.
                    return new DataValue()
                    {
                        Value = value.Value,
                        StatusCode = value.StatusCode,
                        SourceTimestamp = value.SourceTimestamp,
                        SourcePicoseconds = value.SourcePicoseconds
                    };
                }

                case TimestampsToReturn.Server:
                {
                    // Mirror of the Source case. A value with no source timestamp is returned as
                    // is; otherwise the copy keeps only the server timestamp and its picoseconds.
                    if (value.SourceTimestamp == DateTime.MinValue)
                    {
                        return value;
                    }

                    return new DataValue()
                    {
                        Value = value.Value,
                        StatusCode = value.StatusCode,
                        ServerTimestamp = value.ServerTimestamp,
                        ServerPicoseconds = value.ServerPicoseconds
                    };
                }

                // Any other TimestampsToReturn value returns the input unchanged, with both
                // timestamps kept.
                default:
                {
                    return value;
                }
            }
        }

        /// <summary>
        /// Reads multiple history notifiers.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total item count hint.</param>
        /// <param name="transactionType">Type of the transaction.</param>
        /// <param name="details">The details.</param>
        /// <param name="callback">The callback to invoke when an operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <param name="handle">The handle.</param>
        public StatusCode BeginHistoryReadEventTransaction(
            RequestContext context, 
            uint totalItemCountHint,
            TransactionType transactionType,
            ReadEventDetails details,
            Delegate callback,
            object callbackData,
            out HistoryEventTransactionHandle handle)
        {
            // Creates the event transaction handle that the later Begin and Finish calls share.
            // The ReadEventDetails are stored on it here because BeginHistoryReadEvent receives
            // only the handle and the notifier, and both read hooks take their details from
            // transaction.Details.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryReadEventTransaction()");
            }

            try
            {
                handle = new HistoryEventTransactionHandle(context, transactionType, callback, callbackData);
                // The count hint is stored as given; nothing here compares it with the number of
                // operations actually queued.
                handle.ExpectedItemCount = totalItemCountHint;
                handle.Details = details;
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryReadEventTransaction()");
                }
            }
        }

        /// <summary>
        /// Finishes a transaction to read event history.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        public void FinishHistoryReadEventTransaction(HistoryEventTransactionHandle transaction)
        {
            // Second phase of an event read. If any BeginHistoryReadEvent call deferred its
            // operation, all deferred operations go to the batch HistoryReadEvent in one call.
            // With none queued nothing happens, because immediate results were already sent
            // through the callback.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.FinishHistoryReadEventTransaction()");
            }

            try
            {
                // The lists passed come from BeginHistoryReadEvent. For each deferred operation it
                // adds one handle, one HistoryReadValueId and one continuation point, which may be
                // null, so the three lists stay index-aligned.
                if (transaction.HistoryEventHandles.Count > 0)
                {
                    HistoryReadEvent(
                        transaction.Context,
                        transaction,
                        transaction.Details,
                        transaction.HistoryEventHandles,
                        transaction.GetList<HistoryReadValueId>(),
                        transaction.GetList<HistoryContinuationPoint>());
                }
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.FinishHistoryReadEventTransaction()");
                }
            }
        }

        /// <summary>
        /// Starts the operation to read a event from a notififer.
        /// </summary>
        /// <param name="operationHandle">The operation handle.</param>
        /// <param name="notifierToRead">The notifier and events to read.</param>
        public StatusCode BeginHistoryReadEvent(
            HistoryEventOperationHandle operationHandle, 
            HistoryReadValueId notifierToRead)
        {
            // Validates the handle, checks ReadDataHistory access and restores any continuation
            // point before asking the single-node hook. The read is then either completed at once,
            // with a new continuation point saved if data remain, or queued for the batch read.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryReadEvent(NodeId={0})", (operationHandle != null)?operationHandle.NodeId:NodeId.Null);
            }

            try
            {            
                #region Error Checking
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("operationHandle");
                }

                if (notifierToRead == null)
                {
                    throw new ArgumentNullException("parameters");
                }

                // ReadManager is checked here, not UpdateManager, because this is a read
                // operation.
                if (operationHandle.ReadManager != this)
                {
                    throw new ArgumentException("HistoryEventOperationHandle passed to wrong IHistoryReadEventManager", "operationHandle");
                }

                // As in the update methods, a transaction of the wrong type or one already Done is
                // rejected with an ArgumentException.
                HistoryEventTransactionHandle transaction = operationHandle.Transaction as HistoryEventTransactionHandle;

                if (transaction == null || transaction.Done)
                {
                    throw new ArgumentException("Transaction for HistoryEventOperationHandle is not valid.", "operationHandle");
                }
                #endregion

                #region Check Access
                // Reading events requires ReadDataHistory. A node handle with no access manager is
                // not checked.
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.ReadDataHistory))
                    {
                        return StatusCodes.BadUserAccessDenied;
                    }
                }
                #endregion

                // The point stays null on a first request; a non-null ByteString means the client
                // is resuming an earlier read.
                HistoryContinuationPoint continuationPoint = null;

                if (!ByteString.IsNull(notifierToRead.ContinuationPoint))
                {
                    // If the id cannot be restored, or there is no session, the result is null.
                    // The request is then rejected with BadContinuationPointInvalid before the
                    // hook runs.
                    continuationPoint = LoadContinuationPoint(transaction.Context, notifierToRead.ContinuationPoint);
                    
                    if (continuationPoint == null)
                    {
                        return StatusCodes.BadContinuationPointInvalid;
                    }
                }

                // The hook receives the continuation point by ref, so it may start from it,
                // replace it or clear it. A non-null point after the call means more data remain.
                HistoryReadResult result = HistoryReadEvent(
                    transaction.Context,
                    transaction.Details,
                    operationHandle.NodeHandle,
                    ref continuationPoint);

                // Deferred: the handle, the request and the current continuation point are queued
                // together for the batch read in FinishHistoryReadEventTransaction.
                if (result == null)
                {
                    transaction.HistoryEventHandles.Add(operationHandle);
                    transaction.Add(notifierToRead);
                    transaction.Add(continuationPoint);                    
                }
                else
                {
                    // When an immediate result leaves a continuation point, the point is saved in
                    // the session and the returned id is put into the result so the client can
                    // resume. Without a session the result's ContinuationPoint is null.
                    if (continuationPoint != null)
                    {
                        result.ContinuationPoint = SaveContinuationPoint(transaction.Context, continuationPoint);
                    }

                    ((HistoryReadEventCompleteEventHandler)transaction.Callback)(operationHandle, transaction.CallbackData, result, false);
                }

                // Good only means accepted; a denied or invalid continuation point returns earlier
                // with its own code and no callback.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryReadEvent()");
                }
            }
        }

        /// <summary>
        /// Reads the events from a notifier node.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="details">The time range to use when selecting events.</param>
        /// <param name="continuationPoint">The continuation point.</param>
        protected virtual HistoryReadResult HistoryReadEvent(
            RequestContext context,
            ReadEventDetails details,
            HistoryEventHandle nodeHandle,
            ref HistoryContinuationPoint continuationPoint)
        {
            // Single-node event read. A result completes the read, with any remaining position
            // left in the ref continuation point, and null defers the read to the batch form. The
            // base version returns null and leaves the point unchanged.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryReadEvent(NodeId={0})", nodeHandle.NodeId);
            }

            try
            {            
                return null;
            }
            catch (Exception e)
            {
                HistoryReadResult result = new HistoryReadResult();
                // An exception inside the try becomes an immediate read result, which
                // BeginHistoryReadEvent passes to the callback.
                result.StatusCode = new StatusCode(e);
                return result;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.HistoryReadEvent()");
                }
            }
        }
        
        /// <summary>
        /// Reads history events for all requested nodes.
        /// </summary>
        /// <param name="context">The context of all embedded operations.</param>
        /// <param name="transaction">The transaction.</param>
        /// <param name="details">The details of all reads.</param>
        /// <param name="operationHandles">The operation handles passed at the start of the transaction.</param>
        /// <param name="notifiersToRead">The information about the nodes to read.</param>
        /// <param name="continuationPoints">The continuation points.</param>
        protected virtual void HistoryReadEvent(
            RequestContext context,
            HistoryEventTransactionHandle transaction,
            ReadEventDetails details,
            IList<HistoryEventOperationHandle> operationHandles, 
            IList<HistoryReadValueId> notifiersToRead,
            IList<HistoryContinuationPoint> continuationPoints)
        {
            // Base batch read: each deferred operation gets a result with BadNotImplemented and no
            // data. Continuation points queued for these operations are neither used nor saved.
            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                ((HistoryReadEventCompleteEventHandler)transaction.Callback)(
                    transaction.HistoryEventHandles[ii],
                    transaction.CallbackData,
                    new HistoryReadResult() { StatusCode = StatusCodes.BadNotImplemented },
                    false);
            }
        }

        /// <summary>
        /// Starts a transaction to update event history.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total item count hint.</param>
        /// <param name="transactionType">Type of the transaction.</param>
        /// <param name="callback">The callback to invoke when an operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <param name="handle">The handle.</param>
        public StatusCode BeginHistoryUpdateEventTransaction(
            RequestContext context, 
            uint totalItemCountHint,
            TransactionType transactionType,
            Delegate callback,
            object callbackData,
            out HistoryEventTransactionHandle handle)
        {
            // Unlike the read variant, no details are stored on this handle. Each update or delete
            // brings its own details through BeginHistoryUpdateEvent or BeginHistoryDeleteEvent.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryUpdateEventTransaction()");
            }

            try
            {
                handle = new HistoryEventTransactionHandle(context, transactionType, callback, callbackData);
                handle.ExpectedItemCount = totalItemCountHint;
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryUpdateEventTransaction()");
                }
            }
        }

        /// <summary>
        /// Finishes the transaction to update event history.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        public void FinishHistoryUpdateEventTransaction(HistoryEventTransactionHandle transaction)
        {
            // Second phase of an event update transaction: the operations queued by the Begin
            // calls are passed to a single batch hook.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.FinishHistoryUpdateEventTransaction()");
            }

            try
            {
                // Deletes queued by BeginHistoryDeleteEvent are dispatched to HistoryDeleteEvents
                // with their DeleteEventDetails; updates go to HistoryUpdateEvents.
                IList<DeleteEventDetails> deleteDetails = transaction.GetList<DeleteEventDetails>();

                // When the transaction holds any DeleteEventDetails, all queued handles go to
                // HistoryDeleteEvents and HistoryUpdateEvents is not called. Only a transaction
                // with no queued deletes reaches the update branch, and with no queued handles
                // neither branch runs.
                if (transaction.HistoryEventHandles.Count > 0 && deleteDetails != null && deleteDetails.Count > 0)
                {
                    HistoryDeleteEvents(
                        transaction.Context,
                        transaction,
                        transaction.HistoryEventHandles,
                        deleteDetails);
                }
                else if (transaction.HistoryEventHandles.Count > 0)
                {
                    // The details list lines up with HistoryEventHandles because
                    // BeginHistoryUpdateEvent adds one handle and one UpdateEventDetails for each
                    // deferred operation.
                    HistoryUpdateEvents(
                        transaction.Context,
                        transaction,
                        transaction.HistoryEventHandles,
                        transaction.GetList<UpdateEventDetails>());
                }
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.FinishHistoryUpdateEventTransaction()");
                }
            }
        }

        /// <summary>
        /// Starts the operation to update event history.
        /// </summary>
        /// <param name="operationHandle">The operation handle.</param>
        /// <param name="details">The details.</param>
        public StatusCode BeginHistoryUpdateEvent(HistoryEventOperationHandle operationHandle, UpdateEventDetails details)
        {
            // Validates the handle, picks the access right from the update mode, then either
            // completes the operation through the callback or queues it for
            // FinishHistoryUpdateEventTransaction.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryUpdateEvent(NodeId={0})", (operationHandle != null) ? operationHandle.NodeId : NodeId.Null);
            }

            try
            {
                #region Error Checking
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("operationHandle");
                }

                if (details == null)
                {
                    throw new ArgumentNullException("details");
                }

                // Updates are checked against UpdateManager, the manager that owns history writes
                // for this handle.
                if (operationHandle.UpdateManager != this)
                {
                    throw new ArgumentException("HistoryEventOperationHandle passed to wrong IHistoryUpdateEventManager", "operationHandle");
                }

                HistoryEventTransactionHandle transaction = operationHandle.Transaction as HistoryEventTransactionHandle;

                if (transaction == null || transaction.Done)
                {
                    throw new ArgumentException("Transaction for HistoryEventOperationHandle is not valid.", "operationHandle");
                }
                #endregion

                #region Check Access
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    // Insert requires InsertDataHistory; any other PerformInsertReplace value
                    // requires UpdateDataHistory. Both checks are skipped when the node has no
                    // access manager.
                    if (details.PerformInsertReplace != PerformUpdateType.Insert)
                    {
                        if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.UpdateDataHistory))
                        {
                            return StatusCodes.BadUserAccessDenied;
                        }
                    }
                    else
                    {
                        if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.InsertDataHistory))
                        {
                            return StatusCodes.BadUserAccessDenied;
                        }
                    }
                }
                #endregion

                // Same defer-or-complete contract as the other Begin methods: null queues the
                // handle and the details, and a result goes straight to the callback.
                HistoryUpdateResult result = HistoryUpdateEvent(transaction.Context, operationHandle.NodeHandle, details);

                if (result == null)
                {
                    // Update and delete handles share the HistoryEventHandles list; only the type
                    // of the queued details tells them apart when the transaction finishes.
                    transaction.HistoryEventHandles.Add(operationHandle);
                    transaction.Add(details);
                }
                else
                {
                    ((HistoryUpdateEventCompleteEventHandler)transaction.Callback)(operationHandle, transaction.CallbackData, result, false);
                }
                
                // Good means the update was accepted; its outcome reaches the caller through the
                // callback.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryUpdateEvent()");
                }
            }
        }

        /// <summary>
        /// Updates the event history of a notifier.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="details">The details.</param>
        protected virtual HistoryUpdateResult HistoryUpdateEvent(
            RequestContext context, 
            HistoryEventHandle nodeHandle, 
            UpdateEventDetails details)
        {
            // Single-node event update hook. The base version returns null, so every permitted
            // update is queued until FinishHistoryUpdateEventTransaction.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryUpdateEvent(NodeId={0})", nodeHandle.NodeId);
            }

            try
            {            
                return null;
            }
            catch (Exception e)
            {
                HistoryUpdateResult result = new HistoryUpdateResult();
                // The exception's status becomes an immediate result for this operation.
                result.StatusCode = new StatusCode(e);
                return result;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= HistoryUpdateEvent.HistoryUpdateEvent()");
                }
            }
        }

        /// <summary>
        /// Updates the event history.
        /// </summary>
        /// <param name="context">The context of all embedded operations.</param> 
        /// <param name="transaction">The transaction.</param>  
        /// <param name="operationHandles">The operation handles passed at the start of the transaction</param>
        /// <param name="details">The details to use when updating history.</param>
        protected virtual void HistoryUpdateEvents(
            RequestContext context, 
            HistoryEventTransactionHandle transaction,
            IList<HistoryEventOperationHandle> operationHandles, 
            IList<UpdateEventDetails> details)
        {
            // Base batch update: it completes each queued update with BadNotImplemented through
            // the HistoryUpdateEventCompleteEventHandler callback, taking handles from
            // transaction.HistoryEventHandles by index.
            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                ((HistoryUpdateEventCompleteEventHandler)transaction.Callback)(
                    transaction.HistoryEventHandles[ii],
                    transaction.CallbackData,
                    new HistoryUpdateResult() { StatusCode = StatusCodes.BadNotImplemented },
                    false);
            }
        }

        /// <summary>
        /// Starts the operation to delete node events.
        /// </summary>
        /// <param name="operationHandle">The operation handle.</param>
        /// <param name="details">The details.</param>
        public StatusCode BeginHistoryDeleteEvent(HistoryEventOperationHandle operationHandle, DeleteEventDetails details)
        {
            // Mirrors BeginHistoryUpdateEvent, but always requires DeleteDataHistory. It queues
            // DeleteEventDetails, and those details are what later route the whole transaction to
            // HistoryDeleteEvents.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryDeleteEvent(NodeId={0})", (operationHandle != null) ? operationHandle.NodeId : NodeId.Null);
            }

            try
            {
                #region Error Checking
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("operationHandle");
                }

                if (details == null)
                {
                    throw new ArgumentNullException("details");
                }

                if (operationHandle.UpdateManager != this)
                {
                    throw new ArgumentException("HistoryEventOperationHandle passed to wrong IHistoryUpdateEventManager", "operationHandle");
                }

                HistoryEventTransactionHandle transaction = operationHandle.Transaction as HistoryEventTransactionHandle;

                if (transaction == null || transaction.Done)
                {
                    throw new ArgumentException("Transaction for HistoryEventOperationHandle is not valid.", "operationHandle");
                }
                #endregion

                #region Check Access
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    // The same right guards data deletes in BeginHistoryDeleteAtTime; a node
                    // without an access manager is not checked.
                    if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.DeleteDataHistory))
                    {
                        return StatusCodes.BadUserAccessDenied;
                    }
                }
                #endregion

                // A null result defers the delete; a result completes it at once through the same
                // callback type that update operations use.
                HistoryUpdateResult result = HistoryDeleteEvent(transaction.Context, operationHandle.NodeHandle, details);

                if (result == null)
                {
                    transaction.HistoryEventHandles.Add(operationHandle);
                    transaction.Add(details);
                }
                else
                {
                    ((HistoryUpdateEventCompleteEventHandler)transaction.Callback)(operationHandle, transaction.CallbackData, result, false);
                }
                
                // Good is returned both when the delete is queued and when it is answered at once.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryDeleteEvent()");
                }
            }
        }

        /// <summary>
        /// Deletes node events.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="nodeHandle">The node handle.</param>
        /// <param name="details">The details.</param>
        protected virtual HistoryUpdateResult HistoryDeleteEvent(
            RequestContext context, 
            HistoryEventHandle nodeHandle, 
            DeleteEventDetails details)
        {
            // Single-node event delete hook; the base version returns null, which queues the
            // delete.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryDeleteEvent(NodeId={0})", nodeHandle.NodeId);
            }

            try
            {            
                return null;
            }
            catch (Exception e)
            {
                HistoryUpdateResult result = new HistoryUpdateResult();
                // The exception's status is delivered as this operation's immediate result.
                result.StatusCode = new StatusCode(e);
                return result;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= HistoryDeleteEvent.HistoryUpdateEvent()");
                }
            }
        }

        /// <summary>
        /// Deletes the event history.
        /// </summary>
        /// <param name="context">The context of all embedded operations.</param> 
        /// <param name="transaction">The transaction.</param> 
        /// <param name="operationHandles">The operation handles passed at the start of the transaction.</param>
        /// <param name="details">The details to use when deleting history.</param>
        protected virtual void HistoryDeleteEvents(
            RequestContext context, 
            HistoryEventTransactionHandle transaction,
            IList<HistoryEventOperationHandle> operationHandles, 
            IList<DeleteEventDetails> details)
        {
            // Base batch delete: it answers every queued handle with BadNotImplemented, including
            // any update handles queued in the same transaction.
            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                ((HistoryUpdateEventCompleteEventHandler)transaction.Callback)(
                    transaction.HistoryEventHandles[ii],
                    transaction.CallbackData,
                    new HistoryUpdateResult() { StatusCode = StatusCodes.BadNotImplemented },
                    false);
            }
        }
        
        /// <summary>
        /// Begins a transaction.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="totalItemCountHint">The total item count hint.</param>
        /// <param name="maxAge">The max age.</param>
        /// <param name="timestampsToReturn">The timestamps to return.</param>
        /// <param name="transactionType">Type of the transaction.</param>
        /// <param name="callback">The callback to invoke when an operation completes.</param>
        /// <param name="callbackData">The callback data.</param>
        /// <param name="handle">The handle.</param>
        public virtual StatusCode BeginDataTransaction(
            RequestContext context,
            uint totalItemCountHint,
            double maxAge,
            TimestampsToReturn timestampsToReturn,
            TransactionType transactionType,
            Delegate callback,
            object callbackData, 
            out TransactionHandle handle)
        {
            // Creates a DataTransactionHandle for read, write and monitoring requests. maxAge and
            // timestampsToReturn are kept on the handle for the matching Finish method, and the
            // handle is returned through the base TransactionHandle type.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginDataTransaction {0}", transactionType);
            }

            try
            {                
                handle = new DataTransactionHandle(context, transactionType, callback, callbackData);
                handle.MaxAge = maxAge;
                handle.TimestampsToReturn = timestampsToReturn;
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginDataTransaction {0}", transactionType);
                }
            }
        }

        /// <summary>
        /// Finishes a data transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        public virtual void FinishDataTransaction(TransactionHandle transaction)
        {
            // Dispatches on the transaction type chosen in BeginDataTransaction to the matching
            // finisher. A type not listed in the switch is finished without any action.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.FinishDataTransaction {0}", transaction.TransactionType);
            }

            try
            {
                // Each case hands the whole transaction to one finisher; no case falls through to
                // another.
                switch (transaction.TransactionType)
                {
                    case TransactionType.Read:
                    {
                        FinishReadTransaction(transaction);
                        break;
                    }

                    case TransactionType.Write:
                    {
                        FinishWriteTransaction(transaction);
                        break;
                    }

                    case TransactionType.CreateMonitoredItems:
                    {
                        FinishStartDataMonitoringTransaction(transaction);
                        break;
                    }

                    case TransactionType.ModifyMonitoredItems:
                    {
                        FinishModifyDataMonitoringTransaction(transaction);
                        break;
                    }

                    case TransactionType.DeleteMonitoredItems:
                    {
                        FinishStopDataMonitoringTransaction(transaction);
                        break;
                    }

                    case TransactionType.SetMonitoringMode:
                    {
                        FinishSetDataMonitoringModeTransaction(transaction);
                        break;
                    }
                }
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.FinishDataTransaction {0}", transaction.TransactionType);
                }
            }
        }
    }
    #endregion
}
