/*
 * Exposes an OPC UA address space in which variable handles carry an OpcUaOffset (a node plus an
 * offset key), and routes value reads, writes, raw history reads, data monitoring and system
 * method calls to that node, handing any handle without one to the base node manager. Startup has
 * the config service build the tree into this manager. Write and the monitoring methods end in
 * ReportChange, which pushes the current value to each enabled monitored item on the same offset.
 * HistoryReadRaw checks the request and then either answers a one-shot slice directly or builds a
 * HistoryReadRequest through CreateHistoryReadRequest, paging values out of it and keeping the
 * rest as the continuation point. The remaining public methods raise events, bump a NodeVersion
 * property and refresh session scopes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evritor.Reviewer.OpcUa.Interfaces;
using Evritor.Reviewer.OpcUa.Models;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace Evritor.Reviewer.OpcUa
{
    /// <summary>
    /// Node manager that fronts OpcUaOffset-backed nodes; each override first tests the handle's
    /// data and defers to the base class when no OpcUaOffset is attached.
    /// </summary>
    internal class NodeManager : BaseNodeManager
    {
        /// <summary>
        /// Only read in the constructor, to open the scope from which the config service is
        /// resolved.
        /// </summary>
        private IServiceProvider _serviceProvider;
        /// <summary>
        /// Used by Startup to read the config and build the tree, and by UpdateUsersScopes to look
        /// up each session's scope names.
        /// </summary>
        readonly IOpcUaServerConfigService _opcServerConfigService;
        /// <summary>
        /// The same server object passed to the constructor, cast to IOpcUaServerManager; passed to
        /// BuildOpcTree and used to turn scope names into scope ids.
        /// </summary>
        readonly IOpcUaServerManager _serverManager;

        #region BaseNodeManager

        /// <summary>
        /// Does any initialization required before the address space can be used.
        /// </summary>
        /// <remarks>
        /// The externalReferences is an out parameter that allows the node manager to link to nodes
        /// in other node managers. For example, the 'Objects' node is managed by the CoreNodeManager and
        /// should have a reference to the root folder node(s) exposed by this node manager.  
        /// </remarks>
        public override void Startup()
        {
            // Any exception from base startup, config loading or tree building is only logged with
            // its message, and Startup returns normally.
            try
            {
                base.Startup();
                // The config is read after base.Startup has run; only its BuildCttTree flag is
                // used here, and it is passed straight through to BuildOpcTree.
                OpcUaConfig opcConfig = _opcServerConfigService.GetConfig();
                Log.Logger.Information("Starting NodeManager.");
                // The tree is built into this manager, with the server manager handed over so the
                // config service can reach the server as well.
                _opcServerConfigService.BuildOpcTree(this, _serverManager, opcConfig.BuildCttTree);
            }
            catch (Exception ex)
            {
                Log.Logger.Error($"Failed to start NodeManager. {ex.Message}");
            }
        }


        /// <summary>
        /// Frees any resources allocated for the address space.
        /// </summary>
        public override void Shutdown()
        {
            // The log line is written before base shutdown, so it appears even when the shutdown
            // then throws.
            try
            {
                Log.Logger.Information("Stopping NodeManager.");
                base.Shutdown();
            }
            catch (Exception ex)
            {
                // Shutdown failures are logged and swallowed, so callers never see an exception
                // from here.
                Log.Logger.Error($"Failed to stop NodeManager. {ex.Message}");
            }
        }

        /// <summary>
        /// Reads the value for the specified attribute.
        /// </summary>
        /// <remarks>
        /// Sets the StatusCode and SourceTimestamp properties of the value.
        /// Updates the ServerTimestamp property of the value if required.
        /// </remarks>
        protected override DataValue Read(RequestContext context, NodeAttributeHandle nodeHandle, string indexRange, QualifiedName dataEncoding)
        {
            // Every branch below either assigns ret or returns directly, so null is only returned
            // if a callee returns null.
            DataValue ret = null;
            //Check access
            if (!HasAccess(context, nodeHandle, UserAccessMask.CurrentRead))
            {
                // An access failure is returned as a status-only value, and the node is never
                // asked for its data.
                ret = new DataValue(StatusCodes.BadUserAccessDenied);
            }
            else
            {
                // check for historizing.
                if (nodeHandle.AttributeId == Attributes.Historizing)
                {
                    // Historizing is answered per offset by the node itself; this branch looks at
                    // NodeData, while the value branch below looks at UserData.
                    if (nodeHandle.NodeData is OpcUaOffset)
                    {
                        OpcUaOffset source = nodeHandle.NodeData as OpcUaOffset;
                        if (source != null)
                        {
                            // The node decides per offset whether history is kept, so two offsets
                            // on one node can answer differently.
                            ret = new DataValue(source.Node.Historizing(source.Offset));
                        }
                        else { return base.Read(context, nodeHandle, indexRange, dataEncoding); }
                    }
                    else { return base.Read(context, nodeHandle, indexRange, dataEncoding); }
                }

                // check for minimum sampling interval.
                else if (nodeHandle.AttributeId == Attributes.MinimumSamplingInterval)
                {
                    if (nodeHandle.NodeData is OpcUaOffset)
                    {
                        // Every OpcUaOffset node reports a fixed minimum sampling interval of 100
                        // (the attribute is in milliseconds), whatever the node or offset.
                        return new DataValue(new Variant(100d));
                    }
                    else { return base.Read(context, nodeHandle, indexRange, dataEncoding); }
                }

                else
                {
                    // Every attribute other than the two handled above is answered from the node's
                    // real-time value when UserData carries an OpcUaOffset.
                    OpcUaOffset opcUaNodeMethod = nodeHandle.UserData as OpcUaOffset;
                    if (opcUaNodeMethod != null)
                    {
                        // The real-time value comes back as a full DataValue, so its status and
                        // timestamps are passed on as the node produced them.
                        ret = opcUaNodeMethod.Node.GetRealTimeValue(opcUaNodeMethod.Offset);

                        // apply index range and data encoding
                        if (!string.IsNullOrEmpty(indexRange) || !QualifiedName.IsNull(dataEncoding))
                        {
                            try
                            {
                                // Any exception while applying the range or encoding is turned
                                // into BadIndexRangeInvalid rather than failing the read.
                                ret = ApplyIndexRangeAndEncoding(nodeHandle, ret, indexRange, dataEncoding);
                            }
                            catch
                            {
                                ret = new DataValue(StatusCodes.BadIndexRangeInvalid);
                            }

                            // encoding prevents IndexRange from being applied.
                            if (!QualifiedName.IsNull(dataEncoding))
                            {
                                // With a data encoding, a second pass runs on the result of the
                                // first with a null range. It sits outside the try, so an
                                // exception here leaves Read.
                                ret = ApplyIndexRangeAndEncoding(nodeHandle, ret, null, dataEncoding);
                            }
                        }
                    }
                    else { ret = base.Read(context, nodeHandle, indexRange, dataEncoding); }
                }
            }
            // return the results.
            return ret;
        }

        /// <summary>
        /// Writes the value of the node.
        /// </summary>
        /// <param name="context">Request Context</param>
        /// <param name="nodeHandle">The handle.</param>
        /// <param name="indexRange">Index Range</param>
        /// <param name="value">The value.</param>
        /// <returns>Status of write operation</returns>
        protected override StatusCode? Write(RequestContext  context, NodeAttributeHandle nodeHandle, string indexRange, DataValue value)
        {
            // Writes to handles without an OpcUaOffset in UserData are left entirely to the base
            // class.
            OpcUaOffset opcUaNodeMethod = nodeHandle.UserData as OpcUaOffset;
            if (opcUaNodeMethod == null)
            {
                return base.Write(context,nodeHandle, indexRange, value);
            }

            // The current value is fetched before the access check because it is needed both for
            // the change test and as the array that index-range writes patch.
            DataValue realtimevalue = opcUaNodeMethod.Node.GetRealTimeValue(opcUaNodeMethod.Offset);
            // Example: writing true with Good status over a current Good true gives valueModified
            // false; a different value or a different status gives true.
            bool valueModified = !Utils.IsEqual(realtimevalue.WrappedValue, value.WrappedValue) || realtimevalue.StatusCode != value.StatusCode;

            // check access
            StatusCode ret = StatusCodes.Good;

            // The access check comes after the current value is read, so a denied write still
            // costs one real-time read.
            if (!HasAccess(context, nodeHandle, UserAccessMask.CurrentWrite))
            {
                // An early return here skips ReportChange, so denied writes produce no
                // notifications.
                return StatusCodes.BadUserAccessDenied;
            }
            // check for bad source values.
            if (value.StatusCode != StatusCodes.Good)
            {
                // Since any non-Good status is rejected here, the WriteValue calls below always
                // pass a Good status.
                return StatusCodes.BadWriteNotSupported;
            }

            // Used for whole-value writes and for the unchanged bool/string test; index-range
            // writes use value.Value instead.
            Variant newvalue = value.WrappedValue;

            // check if updating an element in an array.
            if (!string.IsNullOrEmpty(indexRange))
            {
                // Parse failures and out-of-bounds array access inside this block are all mapped
                // to BadIndexRangeInvalid by the catch.
                try
                {
                    //get the source
                    NumericRange indexToWrite = NumericRange.Parse(indexRange);

                    //check if source is an array
                    if (realtimevalue.StatusCode == StatusCodes.Good && realtimevalue.Value is Array)
                    {
                        // The current array is patched in place and then written back whole, so
                        // elements outside the range keep their current values.
                        Array array = realtimevalue.Value as Array;
                        // Null when the written value is not an array; the range branches then
                        // write the current array back unchanged.
                        Array writevalue = value.Value as Array;
                        // End is -1 for a single index. Example: a 5-element array with range
                        // "2:5" has End 5 >= 5 and gets BadIndexRangeNoData.
                        if (indexToWrite.End != -1 && array.Length <= indexToWrite.End)
                        {
                            ret = StatusCodes.BadIndexRangeNoData;
                        }
                        else if (array.Length < indexToWrite.Begin)
                        {
                            // A Begin equal to the length passes this test, and the later SetValue
                            // then throws, which the catch turns into BadIndexRangeInvalid.
                            ret = StatusCodes.BadIndexRangeNoData;
                        }
                        else if (indexToWrite.Begin < indexToWrite.End)
                        {
                            // The loop runs from Begin to End inclusive. Example: "1:3" copies
                            // writevalue[0..2] into array[1..3]. Element i of the write maps to
                            // index i - Begin.
                            for (int i = indexToWrite.Begin; i <= indexToWrite.End; i++)
                            {
                                if (writevalue != null)
                                {
                                    array.SetValue(writevalue.GetValue(i - indexToWrite.Begin), i);
                                }
                                // WriteValue is called once per element with the whole array, so
                                // ret holds the result of the last call.
                                ret = opcUaNodeMethod.Node.WriteValue(opcUaNodeMethod.Offset, realtimevalue.Value, value.StatusCode, value.SourceTimestamp);
                            }
                        }
                        else if (indexToWrite.End == -1.0)
                        {
                            if (writevalue != null)
                            {
                                array.SetValue(writevalue.GetValue(0), indexToWrite.Begin);
                            }
                            ret = opcUaNodeMethod.Node.WriteValue(opcUaNodeMethod.Offset, realtimevalue.Value, value.StatusCode, value.SourceTimestamp);
                        }
                        else
                        {
                            // Reached when End is set but not above Begin, for example a range
                            // whose begin and end are equal.
                            ret = StatusCodes.BadIndexRangeInvalid;
                        }
                    }
                    else
                    {
                        ret = StatusCodes.BadIndexRangeNoData; // means the source value is not an array.
                    }
                }
                catch (Exception)
                {
                    // Covers range parsing, array access and any exception thrown by WriteValue
                    // inside the range branches.
                    ret = StatusCodes.BadIndexRangeInvalid;
                }
            }
            else if ((newvalue.Value is bool || newvalue.Value is string) && !valueModified)
            {
                // GoodDataIgnored still counts as good below, so ReportChange runs with
                // valueModified false and only reaches StatusValueTimestamp items.
                ret = StatusCodes.GoodDataIgnored;
            }
            else
            {
                //write the source directly
                ret = opcUaNodeMethod.Node.WriteValue(opcUaNodeMethod.Offset, newvalue.Value, value.StatusCode, value.SourceTimestamp);
            }
            // Only good results notify monitored items, and valueModified reflects the value
            // before the write, not after it.
            if (ret.IsGood())
            {
                // Notifications go to every enabled monitored item on this offset, not just those
                // of the writing session.
                ReportChange(context, opcUaNodeMethod, valueModified:valueModified);
            }
            return ret;
        }

        #endregion

        /// <summary>
        /// Initializes the node manager.
        /// </summary>
        public NodeManager(ServerManager server, IServiceProvider serviceProvider)
            : base(server, new string[] { })
        {
            // The server must also implement IOpcUaServerManager; otherwise the constructor throws
            // an InvalidCastException.
            _serverManager = (IOpcUaServerManager)server;
            // The base class receives an empty namespace list, so this manager adds no namespaces
            // of its own at construction.
            _serviceProvider = serviceProvider;
            // The config service is kept for the manager's whole life, so the scope it is resolved
            // from stays open: the user manager it uses is disposed with the scope.
            _opcServerConfigService = _serviceProvider.CreateScope().ServiceProvider.GetService<IOpcUaServerConfigService>();
        }

        /// <summary>
        /// Update user scopes
        /// </summary>
        public void UpdateUsersScopes()
        {
            // Walks every current session under the server's default context and rebuilds its
            // scope ids from the config service.
            foreach (Session session in Server.SessionManager.GetSessions(Server.DefaultRequestContext))
            {
                UserIdentity identity = session.Identity;
                // Every scope id is cleared first, so a session keeps only the scopes returned
                // now.
                identity.ScopeIds.RemoveAll(x => true);
                // Scopes are looked up by user name together with the session id as a string.
                List<string> newScopes = _opcServerConfigService.GetUserScopes(identity.UserName, session.Id.ToString());
                if (newScopes != null && newScopes.Count > 0)
                {
                    foreach (var scope in newScopes)
                    {
                        // Scope names are turned into ids through the server manager one at a
                        // time, in the order the config service returned them.
                        identity.ScopeIds.Add(_serverManager.GetScopeId(scope));
                    }
                }
                else
                {
                    // A session whose user now has no scopes (null or an empty list) is closed,
                    // not left open with an empty scope list.
                    session.Close();
                }
            }
        }

        /// <summary>
        /// Called when a client calls HistoryRead to read values processed per specified intervals.
        /// </summary>
        protected override HistoryReadResult HistoryReadProcessed(RequestContext context, ReadProcessedDetails details, HistoryDataHandle nodeHandle, TimestampsToReturn timestampsToReturn, NodeId aggregateId, string indexRange, QualifiedName dataEncoding, ref HistoryContinuationPoint continuationPoint)
        {
            // Processed (aggregate) history reads are always refused, whatever node or interval is
            // asked for.
            HistoryReadResult result = new HistoryReadResult();
            result.StatusCode = StatusCodes.BadHistoryOperationUnsupported;
            return result;
        }

        /// <summary>
        /// View and CTT history
        /// </summary>
        protected override HistoryReadResult HistoryReadRaw(RequestContext context, ReadRawModifiedDetails details, HistoryDataHandle nodeHandle, TimestampsToReturn timestampsToReturn, string indexRange, QualifiedName dataEncoding, ref HistoryContinuationPoint continuationPoint)
        {
            // True when an index range is given or when a data encoding is given. The flag is
            // passed to every row conversion of this read.
            bool applyIndexRangeOrEncoding = !string.IsNullOrEmpty(indexRange) || !QualifiedName.IsNull(dataEncoding);

            // Shared by the direct path and the paged path; the catch fills its status code when
            // an exception escapes.
            HistoryReadResult results = new HistoryReadResult();

            // Rejects Neither and any value after it in the enum; only Source, Server and Both are
            // served.
            if (timestampsToReturn >= TimestampsToReturn.Neither)
            {
                return new HistoryReadResult(){ StatusCode = StatusCodes.BadInvalidTimestampArgument};
            }

            // A named data encoding must exist as an in-memory node with that name in its
            // namespace.
            if (!string.IsNullOrEmpty(dataEncoding.Name) && FindInMemoryNode(new NodeId(dataEncoding.Name, dataEncoding.NamespaceIndex)) == null)
            {
                return new HistoryReadResult() { StatusCode = StatusCodes.BadDataEncodingInvalid };
            }

            //History of Range
            if (!string.IsNullOrEmpty(indexRange) )
            { 
                // A history read with an index range needs an OpcUaOffset in NodeData to check the
                // live value's shape.
                OpcUaOffset datasource = nodeHandle.NodeData as OpcUaOffset;
                if (datasource == null || datasource.Node == null)
                {
                    return new HistoryReadResult() { StatusCode = StatusCodes.BadHistoryOperationUnsupported };
                }

                DataValue initialValue = datasource.Node.GetRealTimeValue(datasource.Offset);

                if (initialValue == null)
                {
                    return new HistoryReadResult() { StatusCode = StatusCodes.BadHistoryOperationUnsupported };
                }

                // The live value's type decides the index-range outcome: arrays, strings and byte
                // arrays continue to the normal read below.
                object value = initialValue.Value;

                Array arrayvalue = value as Array;
                string svalue = value as string;
                byte[] bvalue = value as byte[];
                // For a scalar value, a well-formed range gets BadIndexRangeNoData and a malformed
                // one gets BadIndexRangeInvalid.
                if (arrayvalue is null && svalue is null && bvalue is null)
                {
                    int result;
                    // A single index such as "3" is well formed.
                    if (int.TryParse(indexRange, out result))
                    {
                        return new HistoryReadResult() { StatusCode = StatusCodes.BadIndexRangeNoData };
                    }

                    string[] split = indexRange.Split(':');

                    //Check the first range for syntax if does not fail
                    if (split.Length == 2 && int.TryParse(split[0], out result) && int.TryParse(split[1], out result))
                    {
                        return new HistoryReadResult() { StatusCode = StatusCodes.BadIndexRangeNoData };
                    }

                    split = indexRange.Split(',');

                    //Check the first range for syntax if does not fail, then second if
                    if (split.Length == 2)
                    {
                        string[] split0 = split[0].Split(':');
                        string[] split1 = split[1].Split(':');

                        if (split0.Length == 2 && int.TryParse(split0[0], out result) && int.TryParse(split0[1], out result) && split1.Length == 2 && int.TryParse(split1[0], out result) && int.TryParse(split1[1], out result))
                        {
                            return new HistoryReadResult() { StatusCode = StatusCodes.BadIndexRangeNoData };
                        }
                    }
                    
                    // Anything else, such as "a" or "1:2:3", is treated as malformed.
                    return new HistoryReadResult() { StatusCode = StatusCodes.BadIndexRangeInvalid };
                }
            }

            // Bounds can only be requested for raw reads, not for modified-value reads.
            if (details.IsReadModified && details.ReturnBounds)
            {
                return new HistoryReadResult() { StatusCode = StatusCodes.BadInvalidArgument };
            }

            // The rest of the method needs a node behind the handle; without one the read is
            // refused.
            OpcUaOffset opcUaNodeMethod = nodeHandle.NodeData as OpcUaOffset;
            if (opcUaNodeMethod == null || opcUaNodeMethod.Node == null)
            {
                return new HistoryReadResult() { StatusCode = StatusCodes.BadHistoryOperationUnsupported };
            }

            // A start time with no end time and no value count is refused.
            if(details.StartTime> DateTime.MinValue && details.EndTime == DateTime.MinValue && details.NumValuesPerNode == 0)
            {
                return new HistoryReadResult() {StatusCode = StatusCodes.BadHistoryOperationInvalid };
            }

            // An end time with no start time and no value count is refused.
            if (details.StartTime == DateTime.MinValue && details.EndTime > DateTime.MinValue && details.NumValuesPerNode == 0)
            {
                return new HistoryReadResult() { StatusCode = StatusCodes.BadHistoryOperationInvalid };
            }

            // A request with neither time set is refused, whatever the value count.
            if (details.StartTime == DateTime.MinValue && details.EndTime == DateTime.MinValue)
            {
                return new HistoryReadResult() { StatusCode = StatusCodes.BadHistoryOperationInvalid };
            }

            //Filter at least one paramerts start time or end time and take values ordering
            if (details.StartTime == details.EndTime || details.StartTime == DateTime.MinValue && details.NumValuesPerNode != 0)
            {

                // The node is asked for no limit when the start is open and for one value
                // otherwise, with bounds off; this path never sets a continuation point.
                HistoryDataRow[] values2 = opcUaNodeMethod.Node.GetHistoricalValue(opcUaNodeMethod.Offset, details.StartTime, details.EndTime, details.StartTime == DateTime.MinValue ? 0 : 1, false, timestampsToReturn).ToArray();
                HistoryDataRow[] filteredresults = values2.ToArray();

                if (details.StartTime == DateTime.MinValue)
                {
                    // With an open start, the newest NumValuesPerNode rows are kept. Example: a
                    // count of 3 over rows at 1, 2, 5 and 7 returns 7, 5 and 2 in that order.
                    filteredresults = values2.OrderByDescending(x => x.SourceTimestamp).Take((int)details.NumValuesPerNode).ToArray();
                }

                HistoryData history = new HistoryData();
                foreach (HistoryDataRow value in filteredresults)
                {
                    // Each row goes through RowToDataValue, which fixes timestamps and applies any
                    // range or encoding.
                    history.DataValues.Add(RowToDataValue(context, timestampsToReturn, indexRange, dataEncoding, value, applyIndexRangeOrEncoding));
                }

                results.HistoryData = new ExtensionObject(history);

                return results;
            }

            HistoryReadRequest request = null;

            try
            {
                // source timestamps are not supported for this offset.
                if (opcUaNodeMethod != null && opcUaNodeMethod.Offset == "DontSupportSourceTimestamp" && timestampsToReturn == TimestampsToReturn.Source)
                {
                    return new HistoryReadResult() { StatusCode = StatusCodes.BadTimestampNotSupported};
                }

                 if (opcUaNodeMethod == null)
                {
                    return new HistoryReadResult() { StatusCode = StatusCodes.BadHistoryOperationUnsupported };
                }

                // start a new continuation point.
                if (continuationPoint == null)
                {
                    request = CreateHistoryReadRequest(context, opcUaNodeMethod, opcUaNodeMethod.Offset, details, nodeHandle, timestampsToReturn, indexRange, dataEncoding);
                }

                // check for an existing continuation point.
                else
                {
                    // A continuation point not created by this manager is rejected as invalid.
                    request = continuationPoint as HistoryReadRequest;

                    if (request == null)
                    {
                        return new HistoryReadResult() { StatusCode = StatusCodes.BadContinuationPointInvalid };
                    }

                    // The ref is cleared so the client gets a new continuation point only if
                    // values still remain after this page.
                    continuationPoint = null;
                }

                // Modified reads return HistoryModifiedData, whose ModificationInfos list is
                // filled alongside DataValues.
                HistoryData data = (details.IsReadModified) ? new HistoryModifiedData() : new HistoryData();
                HistoryModifiedData mdata = data as HistoryModifiedData;

                if (data.DataValues.Count() == 1 && data.DataValues.First().StatusCode == StatusCodes.BadBoundNotFound)
                {
                    return new HistoryReadResult() { StatusCode = StatusCodes.BadBoundNotFound };
                }
                
                // Pulls values from the front of the queue until the page holds NumValuesPerNode
                // values (0 means no limit) or the queue is empty. Example: a count of 2 with 5
                // queued returns 2, and 3 remain.
                while (request.NumValuesPerNode == 0 || data.DataValues.Count < request.NumValuesPerNode)
                {
                    if (request.Values.Count == 0)
                    {
                        break;
                    }

                    DataValue value = request.Values.First.Value;
                    request.Values.RemoveFirst();
                    // Values are removed as they are sent, so the stored request only ever holds
                    // what has not been returned.
                    data.DataValues.Add(value);

                    if (mdata != null)
                    {
                        ModificationInfo modificationInfo = null;

                        if (request.ModificationInfos != null && request.ModificationInfos.Count > 0)
                        {
                            modificationInfo = request.ModificationInfos.First.Value;
                            request.ModificationInfos.RemoveFirst();
                        }

                        // A null entry is added when no modification info is left, keeping
                        // ModificationInfos aligned index by index with DataValues.
                        mdata.ModificationInfos.Add(modificationInfo);
                    }
                }

                // A request built with nothing in it is reported as GoodNoData with an empty
                // HistoryData.
                if (request.NoData)
                {
                    results.StatusCode = StatusCodes.GoodNoData;
                }

                // A request with values left becomes the continuation point, and its page size
                // stays the one from the first call.
                if (request.Values.Count > 0)
                {
                    continuationPoint = request;
                }

                results.HistoryData = new ExtensionObject(data);
                return results;
            }
            catch (Exception e)
            {
                // The exception is turned into a status code and HistoryData stays unset.
                results.StatusCode = new StatusCode(e);
            }
            return results;
        }

        /// <summary>
        /// Creates a new history read request.
        /// </summary>
        private HistoryReadRequest CreateHistoryReadRequest(RequestContext context, OpcUaOffset datasource, string offset, ReadRawModifiedDetails details, HistoryDataHandle handle, TimestampsToReturn timestampsToReturn, string indexRange, QualifiedName dataEncoding)
        {
            // True when either end of the interval is open; only then does NumValuesPerNode stop
            // the scan early.
            bool timeBounded = details.StartTime == DateTime.MinValue || details.EndTime == DateTime.MinValue;
            bool applyIndexRangeOrEncoding = !string.IsNullOrEmpty(indexRange) || !QualifiedName.IsNull(dataEncoding);
            // Bounds are only produced for raw reads that ask for them.
            bool returnBounds = !details.IsReadModified && details.ReturnBounds;
            // Example: start 10:00 and end 09:00 reads in reverse; an open start also reads in
            // reverse, walking back from the end time.
            bool readReverse = details.StartTime == DateTime.MinValue || (details.EndTime != DateTime.MinValue && details.EndTime < details.StartTime);

            // read the history from the data source.
            LinkedList<DataValue> values = new LinkedList<DataValue>();
            LinkedList<ModificationInfo> modificationInfos = null;

            if (details.IsReadModified)
            {
                modificationInfos = new LinkedList<ModificationInfo>();
            }

            // Locking on the OpcUaOffset serializes concurrent history builds that lock the same
            // data source object.
            lock (datasource)
            {
                DateTime startTime = details.StartTime;
                DateTime endTime = details.EndTime;

                // An open end is widened to DateTime.MaxValue so the node gets a closed interval.
                if (endTime == DateTime.MinValue)
                {
                    endTime = DateTime.MaxValue;
                }

                // Reverse intervals are swapped so the node always receives start <= end.
                if (startTime > endTime)
                {
                    startTime = details.EndTime;
                    endTime = details.StartTime;
                }

                // The count and bounds flag are passed to the node, and the rows are still
                // filtered below against the original, unswapped times.
                List<HistoryDataRow> data = datasource.Node.GetHistoricalValue(datasource.Offset, startTime, endTime, (int)details.NumValuesPerNode, returnBounds, timestampsToReturn);
                // Index of the row chosen as start bound: at or before the start when reading
                // forwards, at or after the start when reading in reverse.
                int firstIndex = -1;
                // Index of the row that reached the end time and stopped the scan; used as the end
                // bound.
                int lastIndex = -1;

                // determine which values (if any) are relevant
                for (int ii = (readReverse) ? data.Count - 1 : 0; ii >= 0 && ii < data.Count;)
                {
                    // Set when the start bound has just been added from data[firstIndex], so that
                    // same row is not added a second time.
                    bool badValueSeparator = false;

                    try
                    {
                        // check for a time bounded query.
                        DateTime timestamp = data[ii].SourceTimestamp;

                        // The start position is only searched for while no value has been
                        // collected yet.
                        if (values.Count == 0)
                        {
                            // read forwards or backwards.
                            if (readReverse)
                            {
                                if (
                                    // read inveral according to OPC Unified Architecture v1.0.06 (Part 11, CH5.4.3)
                                    (details.StartTime != DateTime.MinValue && timestamp >= details.StartTime) ||
                                    // read inveral according to OPC Classic HDA v3.00 (ReadRaw paragraph 5.3)
                                    ((details.StartTime == DateTime.MinValue) && (timestamp >= details.EndTime))
                                    // we do not need to accept a value if (startTime == minTime && endTime > minTime)
                                    )
                                {
                                    // Rows newer than the start, or at or after the end when the
                                    // start is open, are skipped while firstIndex follows them; a
                                    // row exactly at the start is kept.
                                    firstIndex = ii;
                                    if (timestamp > details.StartTime) // if > StartTime there can be no bounds value
                                        continue;
                                }
                            }
                            else
                            {
                                // Example: rows at 08:00, 09:00 and 10:00 with start 09:30 skip
                                // 08:00 and 09:00, leave firstIndex at 1 and start collecting at
                                // 10:00.
                                if (timestamp <= details.StartTime)
                                {
                                    firstIndex = ii;

                                    if (timestamp < details.StartTime)
                                        continue;
                                }
                            }
                        }

                        // Open-ended queries stop as soon as the requested number of values is
                        // collected.
                        if (timeBounded && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= values.Count)
                        {
                            break;
                        }

                        // The first row reaching the end time ends the scan without being added,
                        // unless start equals end.
                        if (details.EndTime != DateTime.MinValue && timestamp >= details.EndTime)
                        {
                            if (readReverse)
                            {
                                // In reverse only a row exactly at the end time qualifies, since
                                // the outer test already requires at or after.
                                if (timestamp <= details.EndTime)
                                {
                                    lastIndex = ii;

                                    // break out early if reading backwards
                                    if (details.StartTime != details.EndTime) // this reduces the number of records to 1 when StartTime == EndTime
                                        break;
                                }
                            }
                            else
                            {
                                if (timestamp >= details.EndTime)
                                {
                                    lastIndex = ii;

                                    // break out early if reading forwards
                                    if (details.StartTime != details.EndTime) // this reduces the number of records to 1 when StartTime == EndTime
                                        break;
                                }
                            }
                        }

                        // check if the first value is before the start time.
                        if (returnBounds && values.Count == 0 && firstIndex != ii && details.StartTime != DateTime.MinValue)
                        {
                            // No row lies at or before the start, so a BadBoundNotFound value
                            // stamped with the start time stands in for the bound.
                            if (firstIndex == -1)
                            {
                                // read inveral according to OPC Classic HDA v3.00 (ReadRaw paragraph 5.3)
                                values.AddLast(GetBadNotFound(timestampsToReturn, details.StartTime));
                            }
                            else
                            {
                                values.AddLast(RowToDataValue(context, timestampsToReturn, indexRange, dataEncoding, data[firstIndex], applyIndexRangeOrEncoding));
                                // skips the false addition later due to returnBounds
                                badValueSeparator = true;
                            }

                            // The bound counts toward NumValuesPerNode, so a count of 1 can be
                            // filled by the bound alone.
                            if (timeBounded && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= values.Count)
                            {
                                break;
                            }
                        }

                        // check for bad value separator
                        if (!badValueSeparator || ii != firstIndex)
                        {
                            // add value to response.
                            HistoryDataRow row = data[ii];
                            values.AddLast(RowToDataValue(context, timestampsToReturn, indexRange, dataEncoding, row, applyIndexRangeOrEncoding));
                        }
                    }
                    finally
                    {
                        // read in the correct direction.
                        if (readReverse)
                        {
                            ii--;
                        }
                        else
                        {
                            ii++;
                        }
                    }
                }

                // return bounds when requested.
                if (returnBounds && details.EndTime != DateTime.MinValue)
                {
                    // Nothing was collected inside the interval, so the start bound (real row or
                    // BadBoundNotFound) becomes the only value so far.
                    if (values.Count == 0)
                    {
                        // read inveral according to OPC Classic HDA v3.00 (ReadRaw paragraph 5.3)
                        if (firstIndex == -1)
                        {
                            values.AddLast(GetBadNotFound(timestampsToReturn, details.StartTime));
                        }
                        else
                        {
                            values.AddLast(RowToDataValue(context, timestampsToReturn, indexRange, dataEncoding, data[firstIndex], applyIndexRangeOrEncoding));
                        }
                    }

                    // don't check the end time when the # of values were given.
                    if (timeBounded && details.NumValuesPerNode > 0 && details.NumValuesPerNode <= values.Count)
                    {
                        // nothing more to do.
                    }

                    // make sure the times are set correctly.
                    else if (data.Count > 0 && data.Count != values.Count)
                    {
                        // With no row reaching the end time, a BadBoundNotFound stands in, stamped
                        // with the first row's time in reverse or the end time forwards.
                        if (lastIndex == -1)
                        {
                            if (readReverse)
                            {
                                // read inveral according to OPC Unified Architecture v1.0.06 (Part 11, CH5.4.3)
                                values.AddLast(GetBadNotFound(timestampsToReturn, data[0].SourceTimestamp));
                            }
                            else
                            {
                                // read inveral according to OPC Classic HDA v3.00 (ReadRaw paragraph 5.3)
                                values.AddLast(GetBadNotFound(timestampsToReturn, details.EndTime));                                
                            }
                        }
                        else
                        {
                            // The row that stopped the scan becomes the end bound.
                            values.AddLast(RowToDataValue(context, timestampsToReturn, indexRange, dataEncoding, data[lastIndex], applyIndexRangeOrEncoding));
                        }
                    }
                }
            }

            // create request.
            HistoryReadRequest request = new HistoryReadRequest();
            // Values and ModificationInfos become the queues that HistoryReadRaw drains page by
            // page.
            request.DataSource = datasource;
            request.Values = values;
            request.ModificationInfos = modificationInfos;
            // Copied so later pages use the same page size as the first call, whatever later calls
            // ask for.
            request.NumValuesPerNode = details.NumValuesPerNode;
            // No aggregate filter is kept, since only raw reads build requests here.
            request.Filter = null;

            // don't return any values
            if (request.Values.Count == 0)
            {
                // Lets HistoryReadRaw report GoodNoData for an empty result.
                request.NoData = true;
            }

            return request;
        }

        /// <summary>
        /// Converts the raw history to a data value element (applying filters as required).
        /// </summary>
        private DataValue RowToDataValue(RequestContext context, TimestampsToReturn timestampsToReturn, string indexRange, QualifiedName dataEncoding, HistoryDataRow row, bool applyIndexRangeOrEncoding)
        {
            // The row's own DataValue is used and adjusted, so its ServerTimestamp is overwritten
            // with the source timestamp.
            DataValue value = row.Value;

            // specify the server timestamp if it is not list in the value
            value.ServerTimestamp = value.SourceTimestamp;

            // remove timestamps if not requested.
            value = RemoveTimestampsIfRequired(value, timestampsToReturn);

            // apply filters.
            if (applyIndexRangeOrEncoding)
            {
                // The handle-free overload is used because history rows are not tied to an
                // attribute handle here.
                value = ApplyIndexRangeAndEncoding(value, indexRange, dataEncoding);
            }

            // return value.
            return value;
        }

        /// <summary>
        /// Creates a bad value with the correct timestamps.
        /// </summary>
        private DataValue GetBadNotFound(TimestampsToReturn timestampsToReturn, DateTime time)
        {
            // Only the timestamps the client asked for are set; the others stay DateTime.MinValue.
            // Example: Server puts the time in ServerTimestamp only.
            return new DataValue
            {
                StatusCode = StatusCodes.BadBoundNotFound,
                ServerTimestamp = (timestampsToReturn == TimestampsToReturn.Both || timestampsToReturn == TimestampsToReturn.Server) ? time : DateTime.MinValue,
                SourceTimestamp = (timestampsToReturn == TimestampsToReturn.Both || timestampsToReturn == TimestampsToReturn.Source) ? time : DateTime.MinValue,
            };
        }

        /// <summary>
        /// Removes the source or server timestamps if they are not required.
        /// </summary>
        private DataValue RemoveTimestampsIfRequired(DataValue value, TimestampsToReturn timestampsToReturn)
        {
            // Both and Neither return the value unchanged; only Source and Server can strip a
            // timestamp.
            switch (timestampsToReturn)
            {
                case TimestampsToReturn.Source:
                    {
                        if (value.ServerTimestamp != DateTime.MinValue)
                        {
                            // A new DataValue carrying only value, status and source timestamp is
                            // built, rather than clearing the field on the given one.
                            return new DataValue()
                            {
                                Value = value.Value,
                                StatusCode = value.StatusCode,
                                SourceTimestamp = value.SourceTimestamp
                            };
                        }

                        break;
                    }

                case TimestampsToReturn.Server:
                    {
                        if (value.SourceTimestamp != DateTime.MinValue)
                        {
                            // Mirror of the Source case: value, status and server timestamp are
                            // kept and the source timestamp is dropped.
                            return new DataValue()
                            {
                                Value = value.Value,
                                StatusCode = value.StatusCode,
                                ServerTimestamp = value.ServerTimestamp
                            };
                        }

                        break;
                    }
            }

            return value;
        }

        /// <summary>
        /// Starts monitoring of the specified item.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="itemHandle">The item handle.</param>
        /// <param name="settings">The monitoring parameters.</param>
        /// <param name="callback">The event handler to use when values are crerated.</param>
        /// <remarks>
        /// Note that the callback will not be invoked if StartDataMonitoring returns a non-Good status code.
        /// </remarks>
        protected override DataMonitoringResult StartDataMonitoring(RequestContext context, MonitoredItemHandle itemHandle, MonitoredItemCreateRequest settings, DataChangeEventHandler callback)
        {
            // The pattern variable datasource is the OpcUaOffset used for the rest of the method;
            // handles without one go to the base class.
            if (!(((HandleBase)itemHandle.NodeHandle).UserData is OpcUaOffset datasource))
            {
                return base.StartDataMonitoring(context, itemHandle, settings, callback);
            }

            // Reads the same UserData a second time under another name; both names refer to the
            // same object.
            OpcUaOffset opcUaNodeMethod = itemHandle.NodeHandle.UserData as OpcUaOffset;
            if (opcUaNodeMethod == null)
            {
                return base.StartDataMonitoring(context, itemHandle, settings, callback);
            }

            // check access permissions
            if (!HasAccess(context, itemHandle.NodeHandle, UserAccessMask.CurrentRead))
            {
                // Monitoring a node the user cannot read is refused before the request is
                // validated.
                return new DataMonitoringResult() { StatusCode = StatusCodes.BadNotReadable };
            }

            // Only nodes whose runtime type name is exactly CTTNode or LiveNode are monitored
            // here; any other OpcUaOffset node uses base monitoring.
            var opcUaType = opcUaNodeMethod.Node.GetType().Name;
            if(opcUaType != "CTTNode" && opcUaType != "LiveNode")
            {
                return base.StartDataMonitoring(context,itemHandle, settings, callback);
            }

            // validate request
            DataMonitoringResult result = Server.ValidateDataMonitoringRequest(context, itemHandle.NodeHandle, settings.ItemToMonitor, settings.RequestedParameters, null);

            if (result.StatusCode.IsBad())
            {
                return result;
            }
            // determine the data change trigger.
            DataChangeTrigger trigger = DataChangeTrigger.StatusValue;

            if (settings.RequestedParameters.Filter != null && settings.RequestedParameters.Filter.Body != null)
            {
                // A filter body of another type yields null here, which keeps the default trigger.
                DataChangeFilter filter = ExtensionObject.GetObject<DataChangeFilter>(settings.RequestedParameters.Filter);

                if (filter != null)
                {
                    trigger = filter.Trigger;
                }
            }
            // start monitoring.
            datasource.StartMonitoring(datasource.Offset, itemHandle, settings.ItemToMonitor.IndexRange, settings.ItemToMonitor.DataEncoding, settings.MonitoringMode, trigger, callback);
            // Sends the current value at once; every enabled item on this offset receives it, not
            // only the one just created.
            ReportChange(context, datasource, initialDataChange: true, valueModified: true);
            // return result.
            return result;
        }

        /// <summary>
        /// Changes the monitoring parameters for an item.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemHandle">The item handle.</param>
        /// <param name="settings">The monitoring parameters.</param>
        /// <returns>Any error.</returns>
        protected override DataMonitoringResult ModifyDataMonitoring(RequestContext context, MonitoredItemHandle itemHandle, MonitoredItemModifyRequest settings)
        {
            // Same dispatch as StartDataMonitoring: no OpcUaOffset, or another node type, goes to
            // the base class.
            if (!(((HandleBase)itemHandle.NodeHandle).UserData is OpcUaOffset datasource))
            {
                return base.ModifyDataMonitoring(context, itemHandle, settings);
            }

            OpcUaOffset opcUaNodeMethod = itemHandle.NodeHandle.UserData as OpcUaOffset;
            if (opcUaNodeMethod == null)
            {
                return base.ModifyDataMonitoring(context, itemHandle, settings);
            }
            if (opcUaNodeMethod.Node.GetType().Name != "CTTNode" && opcUaNodeMethod.Node.GetType().Name != "LiveNode")
            {
                return base.ModifyDataMonitoring(context, itemHandle, settings);
            }

            // validate request
            DataMonitoringResult result = Server.ValidateDataMonitoringRequest(context, itemHandle.NodeHandle, null, settings.RequestedParameters, null);

            if (result.StatusCode.IsBad())
            {
                return result;
            }

            // determine the data change trigger.
            if (datasource.MonitoredItems != null)
            {
                // Without a filter the trigger falls back to the default, so removing a filter
                // resets it.
                DataChangeTrigger trigger = DataChangeTrigger.StatusValue;

                if (settings.RequestedParameters.Filter != null && settings.RequestedParameters.Filter.Body != null)
                {
                    trigger = ExtensionObject.GetObject<DataChangeFilter>(settings.RequestedParameters.Filter).Trigger;
                }

                // change trigger is applied to the modified item only.
                foreach (DataSourceMonitoredItem item in datasource.MonitoredItems)
                {
                    // Items are matched by monitored item id, so other items on the same data
                    // source keep their triggers.
                    if (item.ItemHandle.MonitoredItemId == itemHandle.MonitoredItemId)
                    {
                        item.DataChangeTrigger = trigger;
                    }
                }
            }

            // return result.
            return result;
        }

        /// <summary>
        /// Stops monitoring of the specified item.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemHandle">The item handle.</param>
        /// <returns>The results of the operation. Returns null if unhandled.</returns>
        protected override StatusCode? StopDataMonitoring(RequestContext context, MonitoredItemHandle itemHandle)
        {
            // Same dispatch as StartDataMonitoring: no OpcUaOffset, or another node type, goes to
            // the base class.
            if (!(((HandleBase)itemHandle.NodeHandle).UserData is OpcUaOffset datasource))
            {
                return base.StopDataMonitoring(context, itemHandle);
            }

            OpcUaOffset opcUaNodeMethod = itemHandle.NodeHandle.UserData as OpcUaOffset;
            if (opcUaNodeMethod == null)
            {
                return base.StopDataMonitoring(context, itemHandle);
            }

            if (opcUaNodeMethod.Node.GetType().Name != "CTTNode" && opcUaNodeMethod.Node.GetType().Name != "LiveNode")
            {
                return base.StopDataMonitoring(context, itemHandle);
            }

            // The item is removed from the data source by offset and monitored item id.
            datasource.StopMonitoring(datasource.Offset, itemHandle.MonitoredItemId);
            // Good is returned once StopMonitoring has been called on the data source.
            return StatusCodes.Good;
        }

        /// <summary>
        /// Sets the data monitoring mode.
        /// </summary>
        protected override StatusCode? SetDataMonitoringMode(RequestContext context, MonitoredItemHandle itemHandle, MonitoringMode monitoringMode, MonitoringParameters parameters)
        {
            // Same dispatch as StartDataMonitoring: no OpcUaOffset, or another node type, goes to
            // the base class.
            if (!(((HandleBase)itemHandle.NodeHandle).UserData is OpcUaOffset datasource))
            {
                return base.SetDataMonitoringMode(context, itemHandle, monitoringMode, parameters);
            }

            OpcUaOffset opcUaNodeMethod = itemHandle.NodeHandle.UserData as OpcUaOffset;
            if (opcUaNodeMethod == null)
            {
                return base.SetDataMonitoringMode(context, itemHandle, monitoringMode, parameters);
            }
            if (opcUaNodeMethod.Node.GetType().Name != "CTTNode" && opcUaNodeMethod.Node.GetType().Name != "LiveNode")
            {
                return base.SetDataMonitoringMode(context, itemHandle, monitoringMode, parameters);
            }

            // The new mode is stored on the data source first, so the ReportChange below already
            // sees the item as enabled.
            datasource.SetMonitoringMode(datasource.Offset, itemHandle.MonitoredItemId, monitoringMode);

            // need to check if initial data change notification required.
            if (monitoringMode != MonitoringMode.Disabled)
            {
                // initial data change notification does not include timestamps.
                ReportChange(context, datasource, initialDataChange: true, valueModified: true);
            }

            // Good is returned once the new mode has been stored on the data source.
            return StatusCodes.Good;
        }
        
        /// <summary>
        /// Reports the changes that have occurred.
        /// Inform clients that the value for one or more variable attributes has changed.
        /// </summary>
        /// <param name="context">Request Context</param>
        /// <param name="datasource">DataSource affected</param>
        /// <param name="initialDataChange">True if it is the initiadl data change callback</param>
        /// <param name="valueModified">True if the value has been modified or the quality is changed</param>
        private void ReportChange(RequestContext context, OpcUaOffset datasource, bool initialDataChange = false, bool valueModified = true)
        {
            // preferred method to collect changes.
            var items = datasource.MonitoredItems;

            // A data source with no monitored items gets no notifications and no real-time read.
            if (items == null)
            {
                return;
            }
            // The raw real-time value is read at most once per call and shared by every item that
            // needs no range or encoding.
            DataValue value = null;
            for (int ii = 0; ii < items.Length; ii++)
            {
                DataSourceMonitoredItem monitoredItem = items[ii];
                var offset = datasource.Offset;
                {
                    // Items registered on other offsets of the same data source are skipped.
                    if (monitoredItem.Offset != offset)
                    {
                        continue;
                    }

                    // Disabled items get no notifications, including the initial one.
                    if (monitoredItem.MonitoringMode == MonitoringMode.Disabled)
                    {
                        continue;
                    }

                    // An unchanged write only reaches items whose trigger also counts timestamps.
                    if (!valueModified && !initialDataChange && monitoredItem.DataChangeTrigger != DataChangeTrigger.StatusValueTimestamp)
                    {
                        continue;
                    }

                    DataValue filteredvalue = null;

                    if (datasource == null)
                    {
                        DataValue badValue = new DataValue(StatusCodes.BadNotReadable);
                        // The last callback argument is passed as true here and below.
                        monitoredItem.Callback(context, monitoredItem.ItemHandle, badValue, true);
                    }
                    else
                    {
                        // Items with a range or encoding get their own value through Read, which
                        // also runs the access check for the calling context.
                        if (!string.IsNullOrEmpty(monitoredItem.IndexRange) || !QualifiedName.IsNull(monitoredItem.DataEncoding))
                        {
                            // A null result from Read falls back to the shared raw value below.
                            filteredvalue = Read(context, monitoredItem.ItemHandle.NodeHandle, monitoredItem.IndexRange, monitoredItem.DataEncoding);
                        }

                        if (filteredvalue == null)
                        {
                            if (value == null)
                            {
                                // The item's offset is used; the offset filter above makes it
                                // equal to the data source's offset.
                                value = datasource.Node.GetRealTimeValue(monitoredItem.Offset);
                            }
                            filteredvalue = value;
                        }

                        monitoredItem.Callback(context, monitoredItem.ItemHandle, filteredvalue, true);
                    }
                }
            }
        }

        /// <summary>
        /// Create a system event with the specified message
        /// </summary>
        /// <param name="message">Text for the event to be displayed in system messages</param>
        public void RaiseSystemEvent(NodeId sourceId, NodeId notifierId, string message=null)
        {
            // The source node must exist in memory, because its display name becomes the event's
            // source name.
            var evt = new GenericEvent(Server.FilterManager);
            // When no message is given, the event carries the text "A system event.".
            evt.Initialize(null, ObjectTypeIds.SystemEventType, sourceId, FindInMemoryNode(sourceId).DisplayName.ToString(), EventSeverity.Medium, message ?? "A system event.");
            // The event is reported through the given notifier node, which may differ from the
            // source node.
            ReportEvent(notifierId, evt);
        }

        public void RaiseEvent(OpcUaEvent opcUaEvent, string description, object data, EventSeverity severity)
        {
            // Raises an event of the type and namespace named by opcUaEvent, sourced from its
            // node, with the given severity and description.
            var evt = new GenericEvent(Server.FilterManager);
            // The event type NodeId is built from the event type and the type namespace index of
            // opcUaEvent.
            evt.Initialize(null, new NodeId(opcUaEvent.EventType, opcUaEvent.TypeNamespaceIndex), opcUaEvent.Source.NodeId, opcUaEvent.Source.BrowseName.Name, severity, description);   
            if (data != null)
            {
                // Optional data goes into the field named by EventDataName, in the type's
                // namespace.
                evt.Set(evt.ToPath(new QualifiedName(opcUaEvent.EventDataName, opcUaEvent.TypeNamespaceIndex)), new Variant(data));
            }
            // Reported through the source node, so only subscribers on or above that node see it.
            ReportEvent(evt.SourceNode, evt);
        }

        /// <summary>Updates the node tree</summary>
        /// <param name="nodeId">The node id of the object whose children affected by the action.</param>
        /// <param name="action">Adding or delete or both a node.</param>
        /// <param name="withEvent">Whether to raise as a model change event</param>
        public void UpdateNodeTree(NodeId nodeId, ModelChangeStructureVerbMask action, bool withEvent)
        {
            // Without a NodeVersion property on the node, nothing happens, and no model change
            // event is raised either.
            if (!(this.FindInMemoryNode(nodeId, ReferenceTypeIds.HasProperty, false, "NodeVersion") is VariableNode nodeVersion)) return;

            // The version is kept as a string. Example: "4" is read as 4 and stored back as "5".
            int versionCounter = nodeVersion.Value.ToInt32();
            versionCounter++;

            // The in-memory node lock covers the update and the data change report, so the new
            // version and its notification go out together.
            lock (InMemoryNodeLock)
            {
                nodeVersion.Value = new Variant(versionCounter.ToString());
                NodeAttributeHandle attribute;
                // 13 is the Value attribute id in OPC UA, so this gets the handle for the
                // version's value.
                this.GetNodeHandle(Server.DefaultRequestContext, nodeVersion.NodeId, 13U, out attribute);
                // Notifies subscribers of the NodeVersion value through the default request
                // context.
                this.ReportDataChanges(Server.DefaultRequestContext, attribute);
            }

            if (withEvent)
            {
                var evt = new GenericEvent(Server.FilterManager);
                // Model change events always come from the Server object, whichever node changed.
                evt.Initialize(null, ObjectTypeIds.GeneralModelChangeEventType, ObjectIds.Server, "Server", EventSeverity.Medium,
                    "The address space has changed.");

                // Exactly one change entry is sent, naming the node whose children changed.
                ModelChangeStructureDataType[] modelChange = new ModelChangeStructureDataType[1];
                modelChange[0] = new ModelChangeStructureDataType();
                modelChange[0].Affected = nodeId;
                // The affected type is always given as FolderType, whatever the node's actual type
                // is.
                modelChange[0].AffectedType = ObjectTypeIds.FolderType;
                // The verb mask is stored as a byte, so added and deleted flags can be combined in
                // one entry.
                modelChange[0].Verb = (byte)action;


                // The change array is set on the event's Changes field.
                evt.Set("Changes", new Variant(modelChange));
                // Reported on the server as a whole rather than through a notifier node.
                Server.ReportEvent(evt);
            }
        }

        /// <summary>
        /// Returns the dispatcher for system function methods.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="methodHandle">The cached information about the method to call.</param>
        /// <returns>The method dispatcher.</returns>
        protected override CallMethodEventHandler GetMethodDispatcher(RequestContext context, MethodHandle methodHandle)
        {
            // Only methods whose data is an OpcUaSystemFunction are dispatched here; all others go
            // to the base class.
            if (methodHandle.MethodData is OpcUaSystemFunction)
            {
                return DispatchOpcUaSystemFunction;
            }

            return base.GetMethodDispatcher(context, methodHandle);
        }

        private StatusCode DispatchOpcUaSystemFunction(RequestContext context, MethodHandle methodHandle, IList<Variant> inputArguments, List<StatusCode> inputArgumentResults, List<Variant> outputArguments)
        {
            // Calls run on the node stored with the method, passing the method data, the request
            // context and the input arguments.
            var callData = methodHandle.MethodData as OpcUaSystemFunction;
            if (callData?.Node != null)
            {
                return callData.Node.ExecuteMethod(callData.Method, context, inputArguments);
            }
            // A call whose method data has no node is refused with BadMethodInvalid.
            return (StatusCode)StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// Continuation point holding the remaining values of a history read.
        /// </summary>
        private class HistoryReadRequest : HistoryContinuationPoint
        {
            /// <summary>
            /// The data source the request was built from.
            /// </summary>
            public OpcUaOffset DataSource;
            /// <summary>
            /// Values not yet returned, drained from the front one page at a time.
            /// </summary>
            public LinkedList<DataValue> Values;
            /// <summary>
            /// Null for raw reads; for modified reads, drained in step with Values.
            /// </summary>
            public LinkedList<ModificationInfo> ModificationInfos;
            /// <summary>
            /// Page size taken from the first call; 0 means every remaining value fits in one page.
            /// </summary>
            public uint NumValuesPerNode;
            /// <summary>
            /// Always null, since requests are only built for raw reads.
            /// </summary>
            public AggregateFilter Filter;

            /// <summary>
            /// True when the request was built with no values, which is reported as GoodNoData.
            /// </summary>
            public bool NoData { get; set; }
        }
    }
}
