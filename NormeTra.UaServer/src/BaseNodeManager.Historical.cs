/*
 * Serves historical data for a node manager: processed (aggregate) reads, reads at specific times
 * with interpolation, and transactions that update or delete history. The aggregate and at-time
 * paths both start from the raw-read continuation point with bounds turned on, then take the
 * node's Stepped setting from ReviseAggregateConfiguration. Each Begin method checks the handle,
 * that this manager owns it, the transaction state and user access, then calls a per-node
 * protected virtual. A null result there means the work is deferred: the handle and its details
 * are queued on the transaction for a batch overload, which FinishHistoryUpdateDataTransaction
 * dispatches for updates. A non-null result is delivered at once through the transaction's
 * callback; the base per-node update methods return null and the batch overloads report
 * BadNotSupported.
 */
using System;
using System.Collections.Generic;
using NormeTra.UaBase;
namespace NormeTra.UaServer
{
    public partial class BaseNodeManager
    {
        #region AggregateValues
        /// <summary>
        /// This builds the aggregate continuation point on top of a plain raw read of the requested
        /// interval. ReturnBounds is true and NumValuesPerNode is 0, so the reader returns every
        /// raw value in the interval plus the bounding values, with no per-node limit. The aggregate calculator then works
        /// from those raw values.
        /// </summary>
        protected virtual HistoryDataReadProcessedContinuationPoint CreateHistoryContinuationPoint(
            RequestContext context,
            ReadProcessedDetails details,
            HistoryDataHandle nodeHandle,
            TimestampsToReturn timestampsToReturn,
            string indexRange,
            QualifiedName dataEncoding,
            NodeId aggregateId)
        {
            // return raw values over the interval to perform the aggregations locally
            ReadRawModifiedDetails rawDetails = new ReadRawModifiedDetails()
            {
                StartTime = details.StartTime,
                EndTime = details.EndTime,
                ReturnBounds = true,
                NumValuesPerNode = 0,
                IsReadModified = false,
            };

            // create the raw data reader.
            var rawReader = this.CreateHistoryContinuationPoint(context, rawDetails, nodeHandle, timestampsToReturn, indexRange, dataEncoding);
            // When no raw reader can be built for the node, no aggregate can be computed either,
            // so the null is passed straight back to this method's caller.
            if (rawReader == null)
            {
                return null;
            }

            // default config to use.
            AggregateConfiguration configurationToUse = (AggregateConfiguration)details.AggregateConfiguration.Clone();

            // revise default configuration.
            bool stepped = false;

            // Sets stepped from the node's configuration and may overwrite fields of the clone;
            // stepped is then handed to the calculator along with the revised configuration.
            ReviseAggregateConfiguration(context, nodeHandle, configurationToUse, out stepped);

            // create the aggregate calculator.
            return new HistoryDataReadProcessedContinuationPoint()
            {
                Reader = rawReader.Reader,
                ApplyIndexRangeAndEncoding = !String.IsNullOrEmpty(indexRange) || !QualifiedName.IsNull(dataEncoding),
                IndexRange = indexRange,
                DataEncoding = dataEncoding,
                Calculator = Server.AggregateManager.CreateCalculator(
                    aggregateId,
                    details.StartTime,
                    details.EndTime,
                    details.ProcessingInterval,
                    stepped,
                    configurationToUse)
            };
        }

        /// <summary>
        /// Reads the node's Stepped flag through the browse path HA Configuration / Stepped. When
        /// the configuration asks for server defaults, it copies four fields from the server's
        /// per-node defaults. It then clears that request flag on every path, and for stepped nodes
        /// it forces sloped extrapolation off. The configuration object is changed in place, so
        /// callers pass one they own.
        /// </summary>
        protected virtual void ReviseAggregateConfiguration(
            RequestContext context,
            HistoryDataHandle nodeHandle,
            AggregateConfiguration configurationToUse,
            out bool stepped)
        {
            // fetch 'stepped' property.
            stepped = Server.InternalClient.ReadValue<bool>(
                context,
                nodeHandle.NodeId,
                new QualifiedName[] { (QualifiedName)"HA Configuration", (QualifiedName)"Stepped" },
                true);

            // replace empty configuration with server capabilities.
            if (configurationToUse.UseServerCapabilitiesDefaults)
            {
                // Defaults are looked up per node, so two nodes can end up with different
                // thresholds.
                AggregateConfiguration serverDefaults = Server.AggregateManager.GetDefaultConfiguration(nodeHandle.NodeId);

                // Only PercentDataBad, PercentDataGood, TreatUncertainAsBad and
                // UseSlopedExtrapolation are copied; any other field of configurationToUse keeps
                // its value.
                configurationToUse.PercentDataBad = serverDefaults.PercentDataBad;
                configurationToUse.PercentDataGood = serverDefaults.PercentDataGood;
                configurationToUse.TreatUncertainAsBad = serverDefaults.TreatUncertainAsBad;
                configurationToUse.UseSlopedExtrapolation = serverDefaults.UseSlopedExtrapolation;
            }

            // Cleared whether or not defaults were copied, so after this method the configuration
            // no longer asks for server defaults.
            configurationToUse.UseServerCapabilitiesDefaults = false;

            // turn off interpolation if stepped.
            if (stepped)
            {
                // The stepped setting overrides both client and server values. For example, a
                // server default of UseSlopedExtrapolation = true on a node with Stepped = true
                // ends as false.
                configurationToUse.UseSlopedExtrapolation = false;
            }
        }

        /// <summary>
        /// Does the processed reads.
        /// </summary>
        protected virtual void HistoryReadProcessed(
            RequestContext context,
            HistoryDataTransactionHandle transaction,
            ReadProcessedDetails details,
            IList<HistoryDataOperationHandle> operationHandles,
            IList<HistoryReadValueId> valueToRead,
            IList<HistoryContinuationPoint> continuationPoints)
        {
            // just indicate an error. note: perfect proxy server would override and do the processing directly

            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                // The transaction's Callback must be a HistoryReadDataCompleteEventHandler, or
                // this cast throws InvalidCastException.
                HistoryReadDataCompleteEventHandler callback = (HistoryReadDataCompleteEventHandler)transaction.Callback;

                // Each queued handle gets a result carrying only BadNotSupported. The handle is
                // taken from transaction.HistoryDataHandles at the loop index, so that list pairs
                // with operationHandles by position.
                callback(transaction.HistoryDataHandles[ii], transaction.CallbackData, new HistoryReadResult()
                {
                    StatusCode = StatusCodes.BadNotSupported
                }, false);
            }
        }
        #endregion

        #region ReadValueAt
        /// <summary>
        /// Starts one read-at-time operation. Invalid arguments, a handle owned by another manager,
        /// or a bad transaction throw exceptions; a bad continuation point, a Neither timestamp
        /// request or denied access return a Bad status. Otherwise the read either finishes now
        /// through the callback or is queued on the transaction, and Good is returned in both
        /// cases.
        /// </summary>
        public StatusCode BeginHistoryReadAtTime(HistoryDataOperationHandle operationHandle, HistoryReadValueId valueToRead)
        {
            // The trace line is built only when program-flow tracing is on. A null handle is
            // logged as NodeId.Null, so the trace itself does not throw before the check below.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryReadData(NodeId={0})", (operationHandle != null) ? operationHandle.NodeId : NodeId.Null);
            }

            // The try only guarantees the exit trace; exceptions thrown inside still reach the
            // caller.
            try
            {
                // checked for null handle.
                if (operationHandle == null)
                {
                    // Missing arguments are thrown as exceptions rather than reported as status
                    // codes.
                    throw new ArgumentNullException("operationHandle");
                }

                // checked value to read was specified.
                if (valueToRead == null)
                {
                    throw new ArgumentNullException("valueToRead");
                }

                // verify the correct manager was called.
                if (!Object.ReferenceEquals(operationHandle.ReadManager, this))
                {
                    // Ownership is tested by reference, so a handle from a different manager
                    // instance fails even if that manager is of the same type.
                    throw new ArgumentException("HistoryDataOperationHandle passed to wrong IHistoryReadDataManager", "operationHandle");
                }

                // verify the transaction type.
                HistoryDataTransactionHandle transaction = operationHandle.Transaction as HistoryDataTransactionHandle;

                // The transaction must be a HistoryDataTransactionHandle that is not yet Done and
                // was opened as HistoryReadAtTime; a transaction of any other type is rejected
                // here.
                if (transaction == null || transaction.Done || transaction.TransactionType != TransactionType.HistoryReadAtTime)
                {
                    throw new ArgumentException("Transaction for HistoryDataOperationHandle is not valid.", "operationHandle");
                }

                // read continuation point.
                HistoryContinuationPoint continuationPoint = null;

                // A continuation point resumes an earlier read. If the stored point cannot be
                // loaded, the request gets BadContinuationPointInvalid and no read takes place.
                if (!ByteString.IsNull(valueToRead.ContinuationPoint))
                {
                    continuationPoint = LoadContinuationPoint(transaction.Context, valueToRead.ContinuationPoint);

                    if (continuationPoint == null)
                    {
                        return StatusCodes.BadContinuationPointInvalid;
                    }
                }
                else
                {
                    // a value without any timestamp cannot be requested.
                    if (transaction.TimestampsToReturn == TimestampsToReturn.Neither)
                    {
                        // Only a first request, one without a continuation point, is checked here;
                        // a resumed read skips this test.
                        return StatusCodes.BadTimestampNotSupported;
                    }
                }

                // check access.
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    // With no UserAccessManager on the node, the access check is skipped
                    // altogether. Otherwise the caller needs ReadDataHistory on the node.
                    if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(
                        transaction.Context, 
                        operationHandle.NodeHandle,
                        UserAccessMask.ReadDataHistory))
                    {
                        // return bad access denied.
                        return StatusCodes.BadUserAccessDenied;
                    }
                }

                // perform the read.
                HistoryReadResult results = HistoryReadAtTime(
                    transaction.Context,
                    (ReadAtTimeDetails)transaction.Details,
                    operationHandle.NodeHandle,
                    transaction.TimestampsToReturn,
                    valueToRead.IndexRange,
                    valueToRead.DataEncoding,
                    ref continuationPoint);

                // read completes asynchronously.
                if (results == null)
                {
                    // The handle, the value to read and the continuation point are appended
                    // together, so they share an index in the transaction's lists. Batch
                    // processing later relies on that pairing.
                    transaction.HistoryDataHandles.Add(operationHandle);
                    transaction.Add(valueToRead);
                    transaction.Add(continuationPoint);
                    return StatusCodes.Good;
                }

                // save the continuation point.
                if (continuationPoint != null)
                {
                    // A continuation point is stored only when the read leaves one behind, and its
                    // saved form is placed on the result for the client to send back.
                    results.ContinuationPoint = SaveContinuationPoint(transaction.Context, continuationPoint);
                }
                
                // callback with the results.
                HistoryReadDataCompleteEventHandler callback = (HistoryReadDataCompleteEventHandler)transaction.Callback;

                // Synchronous completion is reported through the callback before this method
                // returns Good.
                callback(
                    operationHandle,
                    transaction.CallbackData,
                    results,
                    false);

                // return success.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryReadData()");
                }
            }
        }

        /// <summary>
        /// Does the read at time.
        /// </summary>
        protected virtual HistoryReadResult HistoryReadAtTime(
            RequestContext context,
            ReadAtTimeDetails details,
            HistoryDataHandle nodeHandle,
            TimestampsToReturn timestampsToReturn,
            string indexRange, 
            QualifiedName dataEncoding,
            ref HistoryContinuationPoint continuationPoint)
        {
            // Entry is traced only under the Data level, while exit is traced under ProgramFlow.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryDataReadAtTime(NodeId={0})", nodeHandle.NodeId);
            }

            try
            {
                // An empty result, filled with history data on success; the early returns build
                // their own error results instead.
                HistoryReadResult result = new HistoryReadResult();

                // create a new reader or restore the reader from a previous call.
                HistoryDataReadAtTimeContinuationPoint fullContinuationPoint = null;

                // When resuming, the stored point must be an at-time continuation point. It is
                // then consumed, and the ref is set to null so the caller will not store it again.
                if (continuationPoint != null)
                {
                    fullContinuationPoint = continuationPoint as HistoryDataReadAtTimeContinuationPoint;

                    if (fullContinuationPoint == null)
                    {
                        // A continuation point of another kind, such as one left by a raw read,
                        // cannot drive this read.
                        return new HistoryReadResult() { StatusCode = StatusCodes.BadContinuationPointInvalid };
                    }

                    continuationPoint = null;
                }
                else
                {
                    // A new request builds a raw reader that covers every requested time.
                    fullContinuationPoint = CreateHistoryContinuationPoint(
                        context,
                        details,
                        nodeHandle,
                        timestampsToReturn,
                        indexRange,
                        dataEncoding);

                    if (fullContinuationPoint == null)
                    {
                        // This status is returned when no raw reader is available for the node.
                        return new HistoryReadResult() { StatusCode = StatusCodes.BadHistoryOperationUnsupported };
                    }
                }

                // allocate the data value list.
                HistoryData values = new HistoryData();

                // read the values at the specific times.
                for (int ii = 0; ii < details.ReqTimes.Count; ii++)
                {
                    // move the reader.
                    fullContinuationPoint.Reader.Move(details.ReqTimes[ii], false, fullContinuationPoint.UseSimpleBounds);

                    // get the requested value.
                    DataValue datavalue = fullContinuationPoint.Reader.GetValue();

                    // check for exact match - no other other processing required.
                    if (datavalue.SourceTimestamp == details.ReqTimes[ii] && datavalue.StatusCode != StatusCodes.BadBoundNotFound)
                    {
                        // Exact hit: when the value's source timestamp equals the requested time
                        // and it is not BadBoundNotFound, it is returned as stored, with no
                        // interpolation and no timestamp removal. For example, a request for
                        // 10:00:00 with a raw value at 10:00:00 returns that raw value.
                        values.DataValues.Add(datavalue);
                        continue;
                    }

                    // get bounding value.
                    DataValue boundingValue = null;

                    // check for a boundary condition.
                    bool badBoundary = false;

                    // Scans forward for the later bound. With UseSimpleBounds, the first next
                    // value is taken whatever its quality. Otherwise, bad values are skipped until
                    // a non-bad one is found, and badBoundary is set. For example, the sequence
                    // Bad, Bad, Good yields the Good value with badBoundary true. If the reader
                    // runs out, boundingValue is the last value read, or null if there was none.
                    while (fullContinuationPoint.Reader.Next())
                    {
                        // get the bounding value
                        boundingValue = fullContinuationPoint.Reader.GetValue();

                        // skip ahead if the UseSimpleBounds parameter is set
                        if (fullContinuationPoint.UseSimpleBounds)
                        {
                            // Simple bounds never set badBoundary, so the status downgrade below
                            // cannot apply to them.
                            break;
                        }

                        // check for good quality.
                        if (!boundingValue.StatusCode.IsBad())
                        {
                            // A non-bad value ends the scan and becomes the bounding value;
                            // badBoundary stays false unless bad values came before it.
                            break;
                        }

                        // bad boundary found
                        badBoundary = true;
                    }

                    // perform interpolation
                    DataValue actual = null;

                    // Stepped comes from the node's HA Configuration, read when the continuation
                    // point was created.
                    if (fullContinuationPoint.Stepped)
                    {
                        // Stepped interpolation uses only the value the reader sits on after Move;
                        // the bounding value found by the scan is not used, but badBoundary still
                        // applies.
                        actual = AggregateCalculator.SteppedInterpolate(details.ReqTimes[ii], datavalue);

                        if (StatusCode.IsNotBad(actual.StatusCode) && badBoundary)
                        {
                            // A non-bad result is marked UncertainDataSubNormal when bad values
                            // were skipped to reach a bound; results that are already bad keep
                            // their status.
                            actual.StatusCode = actual.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);
                        }
                    }
                    else
                    {
                        // Sloped interpolation uses both the value the reader sits on after Move
                        // and the bounding value found by the scan.
                        actual = AggregateCalculator.SlopedInterpolate(details.ReqTimes[ii], datavalue, boundingValue);

                        if (StatusCode.IsNotBad(actual.StatusCode) && badBoundary)
                        {
                            // The same downgrade as in the stepped case: bad values skipped while
                            // searching for the bound make a non-bad interpolated value uncertain.
                            actual.StatusCode = actual.StatusCode.SetCodeBits(StatusCodes.UncertainDataSubNormal);
                        }
                    }

                    // Only interpolated values pass through timestamp removal; exact hits above
                    // keep the timestamps they were stored with.
                    actual = RemoveTimestampsIfRequired(actual, timestampsToReturn);

                    // save the result.
                    values.DataValues.Add(actual);
                }

                // return the results.
                result.HistoryData = new ExtensionObject(values);

                // Each entry in ReqTimes adds exactly one value, in request order, so an empty
                // ReqTimes list returns an empty HistoryData.
                return result;
            }
            catch (Exception e)
            {
                // Any exception during the read becomes the result's status instead of propagating
                // to BeginHistoryReadAtTime.
                return new HistoryReadResult() { StatusCode = new StatusCode(e) };
            }
            finally
            {
                // The exit trace runs on every return path, including the early error returns.
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.HistoryDataReadAtTime()");
                }
            }
        }

        /// <summary>
        /// Creates the continuation point.
        /// </summary>
        protected virtual HistoryDataReadAtTimeContinuationPoint CreateHistoryContinuationPoint(
            RequestContext context,
            ReadAtTimeDetails details,
            HistoryDataHandle nodeHandle,
            TimestampsToReturn timestampsToReturn,
            string indexRange,
            QualifiedName dataEncoding)
        {
            // calculate the time range to read the raw values.
            DateTime startTime = DateTime.MaxValue;
            // The range starts inverted so that the first requested time sets both ends. With an
            // empty ReqTimes, startTime stays at MaxValue and endTime at MinValue when the raw
            // reader is built.
            DateTime endTime = DateTime.MinValue;

            // The raw range is the span from the smallest to the largest requested time, whatever
            // their order. For example, 10:05, 10:00, 10:10 gives 10:00 to 10:10.
            for (int ii = 0; ii < details.ReqTimes.Count; ii++)
            {
                if (startTime > details.ReqTimes[ii])
                {
                    startTime = details.ReqTimes[ii];
                }

                if (endTime < details.ReqTimes[ii])
                {
                    endTime = details.ReqTimes[ii];
                }
            }

            // request raw values.
            ReadRawModifiedDetails rawDetails = new ReadRawModifiedDetails()
            {
                StartTime = startTime,
                EndTime = endTime,
                ReturnBounds = true,
                NumValuesPerNode = 0,
                IsReadModified = false,
            };

            // Bounds are requested so that times at the edges of the span still have neighbouring
            // raw values for interpolation.
            var rawReader = this.CreateHistoryContinuationPoint(context, rawDetails, nodeHandle, timestampsToReturn, indexRange, dataEncoding);

            if (rawReader == null)
            {
                return null;
            }

            // revise default configuration.
            bool stepped = false;

            // A throwaway configuration that asks for server defaults is passed in only so the
            // method reports stepped; the revised configuration itself is discarded.
            ReviseAggregateConfiguration(context, nodeHandle, new AggregateConfiguration() { UseServerCapabilitiesDefaults = true }, out stepped);

            // create the aggregate calculator.
            return new HistoryDataReadAtTimeContinuationPoint()
            {
                Reader = rawReader.Reader,
                TimestampsToReturn = timestampsToReturn,
                ApplyIndexRangeAndEncoding = !String.IsNullOrEmpty(indexRange) || !QualifiedName.IsNull(dataEncoding),
                IndexRange = indexRange,
                DataEncoding = dataEncoding,
                ReqTimes = details.ReqTimes,
                UseSimpleBounds = details.UseSimpleBounds,
                Stepped = stepped
            };
        }

        /// <summary>
        /// Does the reads at time.
        /// </summary>
        protected virtual void HistoryReadAtTime(
            RequestContext context,
            HistoryDataTransactionHandle transaction,
            ReadAtTimeDetails details,
            IList<HistoryDataOperationHandle> operationHandles,
            IList<HistoryReadValueId> valuesToRead,
            IList<HistoryContinuationPoint> continuationPoints)
        {
            // just indicate an error. note: perfect proxy server would override and do the reads directly

            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                // The transaction's Callback must be a HistoryReadDataCompleteEventHandler for
                // this cast to succeed.
                HistoryReadDataCompleteEventHandler callback = (HistoryReadDataCompleteEventHandler)transaction.Callback;

                // Each queued handle gets BadNotSupported, matched by position with
                // transaction.HistoryDataHandles.
                callback(transaction.HistoryDataHandles[ii], transaction.CallbackData, new HistoryReadResult()
                {
                    StatusCode = StatusCodes.BadNotSupported
                }, false);
            }
        }

        #endregion

        #region UpdateHistory
        /// <summary>
        /// Opens an update transaction of the given type. The type chosen here later decides which
        /// batch overload FinishHistoryUpdateDataTransaction calls. Unless the handle's constructor
        /// throws, Good is returned.
        /// </summary>
        public StatusCode BeginHistoryUpdateDataTransaction(
            RequestContext context,
            uint totalItemCountHint,
            TransactionType transactionType,
            Delegate callback,
            object callbackData,
            out HistoryDataTransactionHandle handle)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryUpdateDataTransaction()");
            }

            try
            {
                // The handle carries the context, transaction type, callback and callback data
                // that every Begin call made on this transaction uses.
                handle = new HistoryDataTransactionHandle(
                    context,
                    transactionType,
                    callback,
                    callbackData);

                // The item count is stored only as a hint; nothing here limits how many operations
                // can be queued.
                handle.ExpectedItemCount = totalItemCountHint;
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryUpdateDataTransaction()");
                }
            }
        }

        /// <summary>
        /// Performs the transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        public void FinishHistoryUpdateDataTransaction(HistoryDataTransactionHandle transaction)
        {
            // Runs the deferred work for one transaction.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.FinishHistoryUpdateDataTransaction()");
            }

            // The try only guarantees the exit trace; exceptions from the batch methods still
            // reach the caller.
            try
            {
                // check for nothing to do.
                if (transaction.HistoryDataHandles.Count <= 0)
                {
                    // If no operation was deferred, nothing is dispatched and the callback is not
                    // invoked.
                    return;
                }

                // dispatch to the required method.
                if (transaction.TransactionType == TransactionType.HistoryUpdateData)
                {
                    // The queued handles and the details recorded by the Begin method are passed
                    // as two lists that pair by index.
                    HistoryUpdateData(
                        transaction.Context,
                        transaction,
                        transaction.HistoryDataHandles,
                        transaction.GetList<UpdateDataDetails>());

                    return;
                }

                // dispatch to the required method.
                if (transaction.TransactionType == TransactionType.HistoryUpdateStructured)
                {
                    // Structured updates are dispatched with their own details type.
                    HistoryUpdateStructureData(
                        transaction.Context,
                        transaction,
                        transaction.HistoryDataHandles,
                        transaction.GetList<UpdateStructureDataDetails>());

                    return;
                }

                // dispatch to the required method.
                if (transaction.TransactionType == TransactionType.HistoryDeleteRaw)
                {
                    // Raw deletes are dispatched with DeleteRawModifiedDetails.
                    HistoryDeleteRaw(
                        transaction.Context,
                        transaction,
                        transaction.HistoryDataHandles,
                        transaction.GetList<DeleteRawModifiedDetails>());

                    return;
                }

                // dispatch to the required method.
                if (transaction.TransactionType == TransactionType.HistoryDeleteAtTime)
                {
                    // Deletes at time are dispatched with DeleteAtTimeDetails.
                    HistoryDeleteAtTime(
                        transaction.Context,
                        transaction,
                        transaction.HistoryDataHandles,
                        transaction.GetList<DeleteAtTimeDetails>());
                    // Transactions of any type not tested above fall through, so none of their
                    // queued operations are dispatched.
                    return;
                }
                
                // all done.
                return;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.FinishHistoryUpdateDataTransaction()");
                }
            }
        }

        /// <summary>
        /// Begins the HistoryUpdate operation for a raw value.
        /// </summary>
        public NormeTra.UaBase.StatusCode BeginHistoryUpdateData(HistoryDataOperationHandle operationHandle, NormeTra.UaBase.UpdateDataDetails details)
        {
            // Starts one raw-data update. It applies the same handle, manager and transaction
            // checks as the read path, except that the transaction type is not checked, and it
            // picks the access right from the insert-or-replace mode.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryUpdateRaw(NodeId={0})", (operationHandle != null) ? operationHandle.NodeId : NodeId.Null);
            }

            try
            {
                // checked for null handle.
                if (operationHandle == null)
                {
                    // A null handle throws before any of its members are used.
                    throw new ArgumentNullException("operationHandle");
                }

                // checked for null parameter.
                if (details == null)
                {
                    throw new ArgumentNullException("details");
                }

                // verify the correct nanager was called.
                if (!Object.ReferenceEquals(operationHandle.UpdateManager, this))
                {
                    // Update operations are matched against UpdateManager, while reads are matched
                    // against ReadManager.
                    throw new ArgumentException("HistoryDataOperationHandle passed to wrong IHistoryUpdateDataManager", "operationHandle");
                }

                // verify the transaction.
                HistoryDataTransactionHandle transaction = operationHandle.Transaction as HistoryDataTransactionHandle;

                // Only a null or Done transaction is rejected here. The type is not tested; it
                // matters only when Finish dispatches.
                if (transaction == null || transaction.Done)
                {
                    throw new ArgumentException("Transaction for HistoryDataOperationHandle is not valid.", "operationHandle");
                }

                // check write access.
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    // Any mode other than Insert requires UpdateDataHistory.
                    if (details.PerformInsertReplace != PerformUpdateType.Insert)
                    {
                        if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.UpdateDataHistory))
                        {
                            return StatusCodes.BadUserAccessDenied;
                        }
                    }
                    else
                    {
                        // A pure insert requires InsertDataHistory instead.
                        if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.InsertDataHistory))
                        {
                            return StatusCodes.BadUserAccessDenied;
                        }
                    }
                }

                // get the result.
                HistoryUpdateResult results = HistoryUpdateData(
                    transaction.Context,
                    operationHandle.NodeHandle,
                    details);

                // completes asynchronously.
                if (results == null)
                {
                    // The handle and its details are queued at the same index for the batch
                    // overload.
                    transaction.HistoryDataHandles.Add(operationHandle);
                    transaction.Add(details);
                    return StatusCodes.Good;
                }

                // send results.
                HistoryUpdateDataCompleteEventHandler callback = (HistoryUpdateDataCompleteEventHandler)transaction.Callback;

                // The transaction's Callback must be a HistoryUpdateDataCompleteEventHandler for
                // this path to work.
                callback(operationHandle, transaction.CallbackData, results, false);

                // return final result.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryUpdateRaw()");
                }
            }
        }

        /// <summary>
        /// Does the history update.
        /// </summary>
        protected virtual HistoryUpdateResult HistoryUpdateData(
            RequestContext context,
            HistoryDataHandle nodeHandle,
            UpdateDataDetails details)
        {
            // Entry is traced under Data, exit under ProgramFlow.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryUpdateRaw(NodeId={0})", nodeHandle.NodeId);
            }

            try
            {
                // The base implementation returns null on every call, so every update is deferred
                // and later answered by the batch overload with BadNotSupported.
                return null;
            }
            catch (Exception e)
            {
                return new HistoryUpdateResult() { StatusCode = new StatusCode(e) };
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= HistoryUpdateRaw.HistoryUpdateData()");
                }
            }
        }

        /// <summary>
        /// Does the history update.
        /// </summary>
        protected virtual void HistoryUpdateData(
            RequestContext context,
            HistoryDataTransactionHandle transaction,
            IList<HistoryDataOperationHandle> operationHandles,
            IList<UpdateDataDetails> details)
        {
            // Each queued update is answered with BadNotSupported, paired by index with
            // transaction.HistoryDataHandles.
            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                HistoryUpdateDataCompleteEventHandler callback = (HistoryUpdateDataCompleteEventHandler)transaction.Callback;

                callback(transaction.HistoryDataHandles[ii], transaction.CallbackData, new HistoryUpdateResult()
                {
                    StatusCode = StatusCodes.BadNotSupported
                }, false);
            }
        }

        /// <summary>
        /// Begins the HistoryUpdate operation for a structured value.
        /// </summary>
        public NormeTra.UaBase.StatusCode BeginHistoryUpdateStructureData(HistoryDataOperationHandle operationHandle, NormeTra.UaBase.UpdateStructureDataDetails details)
        {
            // Starts one structured-data update. The checks are the same as for raw updates, and
            // the access right again depends on whether the mode is Insert.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryUpdateStructureData(NodeId={0})", (operationHandle != null) ? operationHandle.NodeId : NodeId.Null);
            }

            try
            {
                // checked for null handle.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("operationHandle");
                }

                // checked for null parameter.
                if (details == null)
                {
                    throw new ArgumentNullException("details");
                }

                // verify the correct nanager was called.
                if (!Object.ReferenceEquals(operationHandle.UpdateManager, this))
                {
                    // Matched against UpdateManager, as for the other update operations.
                    throw new ArgumentException("HistoryDataOperationHandle passed to wrong IHistoryUpdateDataManager", "operationHandle");
                }

                // verify the transaction.
                HistoryDataTransactionHandle transaction = operationHandle.Transaction as HistoryDataTransactionHandle;

                if (transaction == null || transaction.Done)
                {
                    // As with raw updates, only a null or Done transaction is rejected here.
                    throw new ArgumentException("Transaction for HistoryDataOperationHandle is not valid.", "operationHandle");
                }

                // check write access.
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    if (details.PerformInsertReplace != PerformUpdateType.Insert)
                    {
                        // Any mode other than Insert requires UpdateDataHistory.
                        if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.UpdateDataHistory))
                        {
                            return StatusCodes.BadUserAccessDenied;
                        }
                    }
                    else
                    {
                        // A pure insert requires InsertDataHistory instead.
                        if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.InsertDataHistory))
                        {
                            return StatusCodes.BadUserAccessDenied;
                        }
                    }
                }

                // get the result.
                HistoryUpdateResult results = HistoryUpdateStructureData(
                    transaction.Context,
                    operationHandle.NodeHandle,
                    details);

                // completes asynchronously.
                if (results == null)
                {
                    // The handle and its structured details are queued at the same index.
                    transaction.HistoryDataHandles.Add(operationHandle);
                    transaction.Add(details);
                    return StatusCodes.Good;
                }

                // send results.
                HistoryUpdateDataCompleteEventHandler callback = (HistoryUpdateDataCompleteEventHandler)transaction.Callback;

                // The transaction's Callback must be a HistoryUpdateDataCompleteEventHandler for
                // this path to work.
                callback(operationHandle, transaction.CallbackData, results, false);

                // return final result.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryUpdateStructureData()");
                }
            }
        }

        /// <summary>
        /// Does the history update.
        /// </summary>
        protected virtual HistoryUpdateResult HistoryUpdateStructureData(
            RequestContext context,
            HistoryDataHandle nodeHandle,
            UpdateStructureDataDetails details)
        {
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeData)
            {
                TraceBase<TraceServerInternalModuleInfo>.Data("=> BaseNodeManager.HistoryUpdateStructureData(NodeId={0})", nodeHandle.NodeId);
            }

            try
            {
                // Always null in the base class, so each structured update is deferred to the
                // batch overload.
                return null;
            }
            catch (Exception e)
            {
                return new HistoryUpdateResult() { StatusCode = new StatusCode(e) };
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= HistoryUpdateRaw.HistoryUpdateStructureData");
                }
            }
        }

        /// <summary>
        /// Does the history update.
        /// </summary>
        protected virtual void HistoryUpdateStructureData(
            RequestContext context,
            HistoryDataTransactionHandle transaction,
            IList<HistoryDataOperationHandle> operationHandles,
            IList<UpdateStructureDataDetails> details)
        {
            // Each queued structured update is answered with BadNotSupported.
            for (int ii = 0; ii < operationHandles.Count; ii++)
            {
                HistoryUpdateDataCompleteEventHandler callback = (HistoryUpdateDataCompleteEventHandler)transaction.Callback;

                callback(transaction.HistoryDataHandles[ii], transaction.CallbackData, new HistoryUpdateResult()
                {
                    StatusCode = StatusCodes.BadNotSupported
                }, false);
            }
        }

        /// <summary>
        /// Begins the HistoryUpdate operation that deletes raw values.
        /// </summary>
        public NormeTra.UaBase.StatusCode BeginHistoryDeleteRaw(HistoryDataOperationHandle operationHandle, NormeTra.UaBase.DeleteRawModifiedDetails details)
        {
            // Starts one raw delete. It uses the same checks as the update path, but the access
            // right does not depend on the details.
            if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
            {
                TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("=> BaseNodeManager.BeginHistoryDeleteRaw(NodeId={0})", (operationHandle != null) ? operationHandle.NodeId : NodeId.Null);
            }

            try
            {
                // checked for null handle.
                if (operationHandle == null)
                {
                    throw new ArgumentNullException("operationHandle");
                }

                // checked for null parameter.
                if (details == null)
                {
                    throw new ArgumentNullException("details");
                }

                // verify the correct nanager was called.
                if (!Object.ReferenceEquals(operationHandle.UpdateManager, this))
                {
                    // Matched against UpdateManager, as for the update operations.
                    throw new ArgumentException("HistoryDataOperationHandle passed to wrong IHistoryUpdateDataManager", "operationHandle");
                }

                // verify the transaction.
                HistoryDataTransactionHandle transaction = operationHandle.Transaction as HistoryDataTransactionHandle;

                if (transaction == null || transaction.Done)
                {
                    throw new ArgumentException("Transaction for HistoryDataOperationHandle is not valid.", "operationHandle");
                }

                // check write access.
                if (operationHandle.NodeHandle.UserAccessManager != null)
                {
                    // Deleting requires DeleteDataHistory, whatever the details ask to delete.
                    if (!operationHandle.NodeHandle.UserAccessManager.HasAccess(transaction.Context, operationHandle.NodeHandle, UserAccessMask.DeleteDataHistory))
                    {
                        return StatusCodes.BadUserAccessDenied;
                    }
                }

                // get the result.
                HistoryUpdateResult results = HistoryDeleteRaw(
                    transaction.Context,
                    operationHandle.NodeHandle,
                    details);

                // completes asynchronously.
                if (results == null)
                {
                    // When the per-node delete returns null, the handle and details are queued by
                    // index for dispatch in FinishHistoryUpdateDataTransaction.
                    transaction.HistoryDataHandles.Add(operationHandle);
                    transaction.Add(details);
                    return StatusCodes.Good;
                }

                // send results.
                HistoryUpdateDataCompleteEventHandler callback = (HistoryUpdateDataCompleteEventHandler)transaction.Callback;

                // A non-null result is delivered at once through the transaction's update
                // callback.
                callback(operationHandle, transaction.CallbackData, results, false);

                // return final result.
                return StatusCodes.Good;
            }
            finally
            {
                if (TraceBase<TraceServerInternalModuleInfo>.IncludeProgramFlow)
                {
                    TraceBase<TraceServerInternalModuleInfo>.ProgramFlow("<= BaseNodeManager.BeginHistoryDeleteRaw()");
                }
            }
        }
        #endregion
    }
}
