/*
 * Runs batched Browse, continuation-point release and TranslateBrowsePathsToNodeIds calls on the
 * inner session object m_session, each as a Begin/End pair with synchronous wrappers that call
 * Begin and then End. A Begin method checks that the session is connected, builds an async-result
 * object that holds all request state, and sends the first request with a private completion
 * callback. That callback validates the reply and stores its results, then sends the next batch or
 * continuation request with the same async-result object, or marks it completed. Each of the three
 * callbacks compares the inner session captured at Begin time with the current m_session and
 * abandons the operation if it changed. Errors raised inside a callback are handed to the async
 * result through Fault rather than thrown, and End waits for completion through
 * AsyncResultBase.WaitForComplete.
 */
namespace NormeTra.UaClient {
    public partial class Session : System.IDisposable, NormeTra.UaBase.IMapperContext {
        /// <summary>
        /// Completion callback for the single BrowseNext sent by
        /// BeginReleaseBrowseContinuationPoint. A non-good result is thrown as a StatusException
        /// carrying that result's diagnostic info and the response string table, and the catch
        /// turns it into a Fault on the async result.
        /// </summary>
        private void OnBrowseNextComplete(System.IAsyncResult result) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseNextComplete(SessionId={0})", m_sessionId);
            }
            // The state is read before the try so that the catch block has an async result to
            // fault.
            BrowseAsyncResult asyncResult = (BrowseAsyncResult)result.AsyncState;
            try {
                NormeTra.UaBase.BrowseResultCollection results = null;
                NormeTra.UaBase.DiagnosticInfoCollection diagnosticInfos = null;
                // End is called on the inner session that issued the request, asyncResult.Session,
                // so the request is finished even when m_session has since been replaced.
                NormeTra.UaBase.ResponseHeader responseHeader = asyncResult.Session.EndBrowseNext(result, out results, out diagnosticInfos);
                if (asyncResult.Session != m_session) {
                    asyncResult.Fault(NormeTra.UaBase.StatusCodes.BadOperationAbandoned);
                    return;
                }
                // The reply is checked against the continuation points that were sent, which on
                // this path is a list of one.
                NormeTra.UaBase.ClientBase.ValidateResponse(results, asyncResult.ContinuationPoints);
                NormeTra.UaBase.ClientBase.ValidateDiagnosticInfos(diagnosticInfos, asyncResult.ContinuationPoints);
                for (int index = 0; index < results.Count; index++) {
                    if (!results[index].StatusCode.IsGood()) {
                        throw new NormeTra.UaBase.StatusException(new NormeTra.UaBase.StatusCode(results[index].StatusCode, index, diagnosticInfos, responseHeader.StringTable));
                    }
                }
                // Only the first result is read because the request carried a single continuation
                // point; its references and any new continuation point are kept on the async
                // result.
                asyncResult.ContinuationPoint = results[0].ContinuationPoint;
                asyncResult.Results = new System.Collections.Generic.List<NormeTra.UaBase.ReferenceDescription>(results[0].References);
                asyncResult.OperationCompleted();
            } catch (System.Exception exception) {
                asyncResult.Fault(exception);
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseNextComplete");
                }
            }
        }
        /// <summary>
        /// Synchronous form with an empty view, a reference limit of 0 and the default request
        /// settings.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.List<NormeTra.UaBase.ReferenceDescription>> BrowseList(System.Collections.Generic.List<NormeTra.UaBase.BrowseDescription> nodesToBrowse) {
            System.IAsyncResult result = BeginBrowseList(null, nodesToBrowse, 0u, null, null, null);
            return EndBrowseList(result);
        }
        public System.Collections.Generic.List<System.Collections.Generic.List<NormeTra.UaBase.ReferenceDescription>> BrowseList(NormeTra.UaBase.ViewDescription view, System.Collections.Generic.List<NormeTra.UaBase.BrowseDescription> nodesToBrowse, uint maxReferencesPerBrowse, RequestSettings settings) {
            System.IAsyncResult result = BeginBrowseList(view, nodesToBrowse, maxReferencesPerBrowse, settings, null, null);
            return EndBrowseList(result);
        }
        public System.IAsyncResult BeginBrowseList(System.Collections.Generic.List<NormeTra.UaBase.BrowseDescription> nodesToBrowse, System.AsyncCallback callback, object userData) {
            return BeginBrowseList(null, nodesToBrowse, 0u, null, callback, userData);
        }
        /// <summary>
        /// Browses a list of nodes, possibly over several requests. The first request holds at most
        /// RequestSettings.MaxOperationsPerRequest nodes (0 means all of them).
        /// OnBrowseListComplete sends the remaining nodes, the continuations and any fresh browses,
        /// using the same BrowseListAsyncResult.
        /// </summary>
        public System.IAsyncResult BeginBrowseList(NormeTra.UaBase.ViewDescription view, System.Collections.Generic.List<NormeTra.UaBase.BrowseDescription> nodesToBrowse, uint maxReferencesPerBrowse, RequestSettings settings, System.AsyncCallback callback, object userData) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginBrowseList(Count={0}, SessionId={1})", nodesToBrowse.Count, m_sessionId);
            }
            try {
                // Throws before any state is built if the session is not connected; the finally
                // block still writes the trace exit.
                CheckSessionState(State.Connected);
                NormeTra.UaBase.RequestHeader requestHeader = GetRequestHeader(settings);
                // The request header's timeout hint becomes the async result's timeout. A null
                // view becomes an empty ViewDescription and null settings become
                // DefaultRequestSettings, so later batches do not recheck them.
                BrowseListAsyncResult asyncResult = new BrowseListAsyncResult(callback, userData, (int)requestHeader.TimeoutHint) {
                    Session = m_session,
                    View = view == null ? new NormeTra.UaBase.ViewDescription() : view,
                    NodesToBrowse = nodesToBrowse,
                    NodesToReBrowse = new NormeTra.UaBase.BrowseDescriptionCollection(),
                    NodesToReBrowseIndex = new System.Collections.Generic.List<int>(),
                    ContinuationPoints = new NormeTra.UaBase.ByteStringCollection(),
                    MaxReferencesPerBrowse = maxReferencesPerBrowse,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings
                };
                asyncResult.CurrentNodesToBrowse = new NormeTra.UaBase.BrowseDescriptionCollection();
                asyncResult.CurrentNodesToBrowseIndex = new System.Collections.Generic.List<int>();
                // References gets one slot per input node, filled by position through the
                // CurrentNodesToBrowseIndex map, so the output order matches nodesToBrowse however
                // the batches are split.
                asyncResult.References = new System.Collections.Generic.List<System.Collections.Generic.List<NormeTra.UaBase.ReferenceDescription>>();
                for (int index = 0; index < asyncResult.NodesToBrowse.Count; index++) {
                    asyncResult.References.Add(null);
                    // The first batch is a prefix of the input, so its count is the index of the
                    // first unsent node. Example: 5 nodes with MaxOperationsPerRequest 2 send
                    // indices 0 and 1 and set CurrentIndex to 2.
                    if (asyncResult.RequestSettings.MaxOperationsPerRequest == 0u || index < asyncResult.RequestSettings.MaxOperationsPerRequest) {
                        asyncResult.CurrentNodesToBrowse.Add(asyncResult.NodesToBrowse[index]);
                        asyncResult.CurrentNodesToBrowseIndex.Add(index);
                    }
                }
                asyncResult.CurrentIndex = asyncResult.CurrentNodesToBrowse.Count;
                asyncResult.Session.BeginBrowse(requestHeader, asyncResult.View, maxReferencesPerBrowse, asyncResult.CurrentNodesToBrowse, new System.AsyncCallback(OnBrowseListComplete), asyncResult);
                return asyncResult;
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginBrowseList");
                }
            }
        }
        /// <summary>
        /// Waits for the whole browse chain and returns one list per input node in input order; a
        /// slot is null when that node's last status was bad.
        /// </summary>
        public System.Collections.Generic.List<System.Collections.Generic.List<NormeTra.UaBase.ReferenceDescription>> EndBrowseList(System.IAsyncResult result) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndBrowseList(SessionId={0})", m_sessionId);
            }
            try {
                NormeTra.UaBase.AsyncResultBase.WaitForComplete(result);
                return ((BrowseListAsyncResult)result).References;
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndBrowseList");
                }
            }
        }
        /// <summary>
        /// Completion callback for each Browse and BrowseNext in a BrowseList chain. It merges each
        /// result into the slot of its original node, then starts the next request with the same
        /// async result. BrowseNext goes first for all pending continuation points; once none
        /// remain, a Browse sends the queued re-browse nodes plus the next unsent input nodes. The
        /// operation completes when nothing is pending.
        /// </summary>
        private void OnBrowseListComplete(System.IAsyncResult result) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnBrowseListComplete(SessionId={0})", m_sessionId);
            }
            BrowseListAsyncResult asyncResult = (BrowseListAsyncResult)result.AsyncState;
            try {
                NormeTra.UaBase.BrowseResultCollection results = null;
                NormeTra.UaBase.DiagnosticInfoCollection diagnosticInfos = null;
                // The End call has to match the Begin that was issued: ContinuationPoints is
                // non-empty only while a BrowseNext is outstanding and is reset to empty before
                // each Browse.
                if (asyncResult.ContinuationPoints.Count > 0) {
                    asyncResult.Session.EndBrowseNext(result, out results, out diagnosticInfos);
                } else {
                    asyncResult.Session.EndBrowse(result, out results, out diagnosticInfos);
                }
                if (asyncResult.Session != m_session) {
                    asyncResult.Fault(NormeTra.UaBase.StatusCodes.BadOperationAbandoned);
                    return;
                }
                // Results are matched by position to CurrentNodesToBrowse, which holds the nodes
                // sent in this request or the nodes whose continuation points were sent.
                NormeTra.UaBase.ClientBase.ValidateResponse(results, asyncResult.CurrentNodesToBrowse);
                NormeTra.UaBase.ClientBase.ValidateDiagnosticInfos(diagnosticInfos, asyncResult.CurrentNodesToBrowse);
                NormeTra.UaBase.BrowseDescriptionCollection nextNodesToBrowse = new NormeTra.UaBase.BrowseDescriptionCollection();
                System.Collections.Generic.List<int> nextNodesToBrowseIndex = new System.Collections.Generic.List<int>();
                NormeTra.UaBase.ByteStringCollection continuationPoints = new NormeTra.UaBase.ByteStringCollection();
                NormeTra.UaBase.RequestHeader requestHeader;
                for (int index = 0; index < asyncResult.CurrentNodesToBrowse.Count; index++) {
                    System.Collections.Generic.List<NormeTra.UaBase.ReferenceDescription> references = asyncResult.References[asyncResult.CurrentNodesToBrowseIndex[index]];
                    // A node's list is created on its first reply and then extended across
                    // BrowseNext replies, so paged references gather in one list.
                    if (references == null) {
                        asyncResult.References[asyncResult.CurrentNodesToBrowseIndex[index]] = references = new System.Collections.Generic.List<NormeTra.UaBase.ReferenceDescription>();
                    }
                    // When the server has no continuation point to give, the references gathered
                    // so far for that node are dropped, and the node is queued to be browsed again
                    // from the start in a later Browse.
                    if (results[index].StatusCode == NormeTra.UaBase.StatusCodes.BadNoContinuationPoints) {
                        asyncResult.References[asyncResult.CurrentNodesToBrowseIndex[index]] = null;
                        asyncResult.NodesToReBrowse.Add(asyncResult.CurrentNodesToBrowse[index]);
                        asyncResult.NodesToReBrowseIndex.Add(asyncResult.CurrentNodesToBrowseIndex[index]);
                    } else if (NormeTra.UaBase.StatusCode.IsBad(results[index].StatusCode)) {
                        asyncResult.References[asyncResult.CurrentNodesToBrowseIndex[index]] = null;
                    } else {
                        references.AddRange(results[index].References);
                        // A non-null continuation point means more references remain for this
                        // node; the node and its input position are kept next to the point so the
                        // next reply merges into the same slot.
                        if (!NormeTra.UaBase.ByteString.IsNull(results[index].ContinuationPoint)) {
                            nextNodesToBrowse.Add(asyncResult.CurrentNodesToBrowse[index]);
                            nextNodesToBrowseIndex.Add(asyncResult.CurrentNodesToBrowseIndex[index]);
                            continuationPoints.Add(results[index].ContinuationPoint);
                        }
                    }
                }
                requestHeader = GetRequestHeader(asyncResult.RequestSettings);
                // Continuation points are drained before any new nodes are sent. The new points
                // replace the old list, which also tells the next callback to use EndBrowseNext,
                // and the false argument keeps the points alive for paging instead of releasing
                // them.
                if (continuationPoints.Count > 0) {
                    asyncResult.CurrentNodesToBrowse = nextNodesToBrowse;
                    asyncResult.CurrentNodesToBrowseIndex = nextNodesToBrowseIndex;
                    asyncResult.ContinuationPoints = continuationPoints;
                    asyncResult.Session.BeginBrowseNext(requestHeader, false, continuationPoints, new System.AsyncCallback(OnBrowseListComplete), asyncResult);
                } else if (asyncResult.CurrentIndex < asyncResult.NodesToBrowse.Count || asyncResult.NodesToReBrowse.Count > 0) {
                    asyncResult.CurrentNodesToBrowse = new NormeTra.UaBase.BrowseDescriptionCollection();
                    asyncResult.CurrentNodesToBrowseIndex = new System.Collections.Generic.List<int>();
                    asyncResult.ContinuationPoints = new NormeTra.UaBase.ByteStringCollection();
                    if (asyncResult.NodesToReBrowse.Count > 0) {
                        asyncResult.CurrentNodesToBrowse.AddRange(asyncResult.NodesToReBrowse);
                        asyncResult.CurrentNodesToBrowseIndex.AddRange(asyncResult.NodesToReBrowseIndex);
                        asyncResult.NodesToReBrowse.Clear();
                        asyncResult.NodesToReBrowseIndex.Clear();
                    }
                    for (int index = asyncResult.CurrentIndex; (asyncResult.MaxBrowsesPerRequest == 0 || asyncResult.CurrentNodesToBrowse.Count < asyncResult.MaxBrowsesPerRequest) && index < asyncResult.NodesToBrowse.Count; index++) {
                        asyncResult.CurrentNodesToBrowse.Add(asyncResult.NodesToBrowse[index]);
                        asyncResult.CurrentNodesToBrowseIndex.Add(index);
                        asyncResult.CurrentIndex++;
                    }
                    // Follow-up Browse requests pass 0 as the per-node reference limit, not the
                    // maxReferencesPerBrowse given to BeginBrowseList.
                    asyncResult.Session.BeginBrowse(requestHeader, asyncResult.View, 0u, asyncResult.CurrentNodesToBrowse, new System.AsyncCallback(OnBrowseListComplete), asyncResult);
                } else {
                    // Reached when the last reply left no continuation points, every input node
                    // has been sent and no node waits to be re-browsed.
                    asyncResult.OperationCompleted();
                }
            } catch (System.Exception exception) {
                asyncResult.Fault(exception);
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnBrowseListComplete");
                }
            }
        }
        /// <summary>
        /// Synchronous form that uses the default request settings.
        /// </summary>
        public void ReleaseBrowseContinuationPoint(byte[] continuationPoint) {
            System.IAsyncResult result = BeginReleaseBrowseContinuationPoint(continuationPoint, null, null, null);
            EndReleaseBrowseContinuationPoint(result);
        }
        public void ReleaseBrowseContinuationPoint(byte[] continuationPoint, RequestSettings settings) {
            System.IAsyncResult result = BeginReleaseBrowseContinuationPoint(continuationPoint, settings, null, null);
            EndReleaseBrowseContinuationPoint(result);
        }
        public System.IAsyncResult BeginReleaseBrowseContinuationPoint(byte[] continuationPoint, System.AsyncCallback callback, object userData) {
            return BeginReleaseBrowseContinuationPoint(continuationPoint, null, callback, userData);
        }
        /// <summary>
        /// Frees one continuation point on the server by sending BrowseNext with the release flag
        /// set to true. Completion goes through OnBrowseNextComplete, which faults the operation on
        /// a non-good status.
        /// </summary>
        public System.IAsyncResult BeginReleaseBrowseContinuationPoint(byte[] continuationPoint, RequestSettings settings, System.AsyncCallback callback, object userData) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginReleaseBrowseContinuationPoint(SessionId={0})", m_sessionId);
            }
            try {
                CheckSessionState(State.Connected);
                NormeTra.UaBase.RequestHeader requestHeader = GetRequestHeader(settings);
                BrowseAsyncResult asyncResult = new BrowseAsyncResult(callback, userData, (int)requestHeader.TimeoutHint) {
                    Session = m_session,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings
                };
                // The list is also stored on the async result so OnBrowseNextComplete can check
                // the reply count against it.
                NormeTra.UaBase.ByteStringCollection continuationPoints = asyncResult.ContinuationPoints = new NormeTra.UaBase.ByteStringCollection();
                continuationPoints.Add(continuationPoint);
                asyncResult.Session.BeginBrowseNext(requestHeader, true, continuationPoints, new System.AsyncCallback(OnBrowseNextComplete), asyncResult);
                return asyncResult;
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginReleaseBrowseContinuationPoint");
                }
            }
        }
        /// <summary>
        /// Waits for the release to finish and returns no data.
        /// </summary>
        public void EndReleaseBrowseContinuationPoint(System.IAsyncResult result) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndReleaseBrowseContinuationPoint(SessionId={0})", m_sessionId);
            }
            try {
                NormeTra.UaBase.AsyncResultBase.WaitForComplete(result);
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndReleaseBrowseContinuationPoint");
                }
            }
        }
        /// <summary>
        /// Synchronous form for caller-built browse paths with the default request settings.
        /// </summary>
        public System.Collections.Generic.List<NormeTra.UaBase.BrowsePathResult> TranslateBrowsePath(System.Collections.Generic.IList<NormeTra.UaBase.BrowsePath> pathsToTranslate) {
            System.IAsyncResult result = BeginTranslateBrowsePath(pathsToTranslate, (RequestSettings)null, null, null);
            return EndTranslateBrowsePath(result);
        }
        public System.Collections.Generic.List<NormeTra.UaBase.BrowsePathResult> TranslateBrowsePath(System.Collections.Generic.IList<NormeTra.UaBase.BrowsePath> pathsToTranslate, RequestSettings settings) {
            System.IAsyncResult result = BeginTranslateBrowsePath(pathsToTranslate, settings, null, null);
            return EndTranslateBrowsePath(result);
        }
        /// <summary>
        /// Synchronous form for string paths from one starting node, with no namespace remapping
        /// and the default settings.
        /// </summary>
        public System.Collections.Generic.List<NormeTra.UaBase.BrowsePathResult> TranslateBrowsePath(NormeTra.UaBase.NodeId startingNodeId, System.Collections.Generic.IList<string> browsePaths) {
            System.IAsyncResult result = BeginTranslateBrowsePath(startingNodeId, browsePaths, null, null, null, null);
            return EndTranslateBrowsePath(result);
        }
        public System.Collections.Generic.List<NormeTra.UaBase.BrowsePathResult> TranslateBrowsePath(NormeTra.UaBase.NodeId startingNodeId, System.Collections.Generic.IList<string> browsePaths, NormeTra.UaBase.NamespaceTable namespaceUris, RequestSettings settings) {
            System.IAsyncResult result = BeginTranslateBrowsePath(startingNodeId, browsePaths, namespaceUris, settings, null, null);
            return EndTranslateBrowsePath(result);
        }
        public System.IAsyncResult BeginTranslateBrowsePath(System.Collections.Generic.IList<NormeTra.UaBase.BrowsePath> pathsToTranslate, System.AsyncCallback callback, object userData) {
            return BeginTranslateBrowsePath(pathsToTranslate, (RequestSettings)null, callback, userData);
        }
        public System.IAsyncResult BeginTranslateBrowsePath(NormeTra.UaBase.NodeId startingNodeId, System.Collections.Generic.IList<string> browsePaths, System.AsyncCallback callback, object userData) {
            return BeginTranslateBrowsePath(startingNodeId, browsePaths, null, null, callback, userData);
        }
        /// <summary>
        /// Turns each string path into a BrowsePath that starts at startingNodeId and takes one
        /// forward hierarchical step per name segment, then sends them through the BrowsePath
        /// overload. The null checks run here, before that overload checks the session state.
        /// </summary>
        public System.IAsyncResult BeginTranslateBrowsePath(NormeTra.UaBase.NodeId startingNodeId, System.Collections.Generic.IList<string> browsePaths, NormeTra.UaBase.NamespaceTable namespaceUris, RequestSettings settings, System.AsyncCallback callback, object userData) {
            if (startingNodeId == null) {
                throw new System.ArgumentNullException("startingNodeId");
            }
            if (browsePaths == null) {
                throw new System.ArgumentNullException("browsePaths");
            }
            System.Collections.Generic.List<NormeTra.UaBase.BrowsePath> pathsToTranslate = new System.Collections.Generic.List<NormeTra.UaBase.BrowsePath>();
            foreach (string browsePath in browsePaths) {
                // AbsoluteName.ToQualifiedNames splits each string into qualified names, and one
                // RelativePathElement is added per name, in order.
                NormeTra.UaBase.QualifiedName[] names = NormeTra.UaBase.AbsoluteName.ToQualifiedNames(browsePath);
                NormeTra.UaBase.BrowsePath path = new NormeTra.UaBase.BrowsePath();
                path.StartingNode = startingNodeId;
                foreach (NormeTra.UaBase.QualifiedName name in names) {
                    NormeTra.UaBase.QualifiedName targetName = name;
                    // When a caller namespace table is given, a name whose index is above 0 and
                    // inside that table is moved to the session's index for the same URI; index 0
                    // and out-of-range indexes stay as they are. Example: index 2 in namespaceUris
                    // names a URI found at position 4 in NamespaceUris, so the name is rebuilt
                    // with index 4.
                    if (namespaceUris != null && name.NamespaceIndex > 0 && name.NamespaceIndex < namespaceUris.Count) {
                        string namespaceUri = namespaceUris[(int)name.NamespaceIndex];
                        int namespaceIndex = NamespaceUris.IndexOf(namespaceUri);
                        if (namespaceIndex != -1) {
                            targetName = new NormeTra.UaBase.QualifiedName(name.Name, (ushort)namespaceIndex);
                        } else {
                            // A URI that is not in the session table gets index 65535
                            // (ushort.MaxValue) instead of the caller's index, which in the
                            // session table may stand for a different URI.
                            targetName = new NormeTra.UaBase.QualifiedName(name.Name, ushort.MaxValue);
                        }
                    }
                    // Each step follows HierarchicalReferences and its subtypes in the forward
                    // direction and matches the target by browse name.
                    path.RelativePath.Elements.Add(new NormeTra.UaBase.RelativePathElement() {
                        ReferenceTypeId = NormeTra.UaBase.ReferenceTypeIds.HierarchicalReferences,
                        IncludeSubtypes = true,
                        IsInverse = false,
                        TargetName = targetName
                    });
                }
                pathsToTranslate.Add(path);
            }
            return BeginTranslateBrowsePath(pathsToTranslate, settings, callback, userData);
        }
        /// <summary>
        /// Checks the connection and then the argument, and starts the first batch. The entry trace
        /// handles a null list because the null check runs inside the try, after CheckSessionState.
        /// </summary>
        public System.IAsyncResult BeginTranslateBrowsePath(System.Collections.Generic.IList<NormeTra.UaBase.BrowsePath> pathsToTranslate, RequestSettings settings, System.AsyncCallback callback, object userData) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.BeginTranslateBrowsePath(Count={0}, SessionId={1})", pathsToTranslate != null ? pathsToTranslate.Count : 0, SessionId);
            }
            try {
                CheckSessionState(State.Connected);
                if (pathsToTranslate == null) {
                    throw new System.ArgumentNullException("pathsToTranslate");
                }
                NormeTra.UaBase.RequestHeader requestHeader = GetRequestHeader(settings);
                TranslateBrowsePathAsyncResult asyncResult = new TranslateBrowsePathAsyncResult(callback, userData, (int)requestHeader.TimeoutHint) {
                    Session = m_session,
                    RequestSettings = settings == null ? DefaultRequestSettings : settings,
                    PathsToTranslate = new NormeTra.UaBase.BrowsePathCollection(pathsToTranslate),
                    CurrentPathsToTranslate = new NormeTra.UaBase.BrowsePathCollection(),
                    Results = new System.Collections.Generic.List<NormeTra.UaBase.BrowsePathResult>()
                };
                BeginTranslateBrowsePath(asyncResult);
                return asyncResult;
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.BeginTranslateBrowsePath");
                }
            }
        }
        /// <summary>
        /// Waits for all batches and returns one BrowsePathResult per input path in input order; a
        /// non-good status on a path is stored in its result and does not fault the operation.
        /// </summary>
        public System.Collections.Generic.List<NormeTra.UaBase.BrowsePathResult> EndTranslateBrowsePath(System.IAsyncResult result) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("=> Session.EndTranslateBrowsePath(SessionId={0})", m_sessionId);
            }
            try {
                NormeTra.UaBase.AsyncResultBase.WaitForComplete(result);
                return ((TranslateBrowsePathAsyncResult)result).Results;
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeInterfaceCall) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.InterfaceCall("<= Session.EndTranslateBrowsePath");
                }
            }
        }
        /// <summary>
        /// Sends the next batch. It clears the current batch, then takes paths from CurrentIndex
        /// until MaxOperationsPerRequest is reached (0 means no limit), moving CurrentIndex past
        /// each path taken. The public Begin calls it once, and OnTranslateBrowsePathComplete calls
        /// it again until all results are in.
        /// </summary>
        private void BeginTranslateBrowsePath(Session.TranslateBrowsePathAsyncResult ar) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.BeginTranslateBrowsePath(SessionId={0})", m_sessionId);
            }
            try {
                ar.CurrentPathsToTranslate.Clear();
                NormeTra.UaBase.RequestHeader requestHeader;
                for (int index = ar.CurrentIndex; index < ar.PathsToTranslate.Count; index++) {
                    // Example: 25 paths with MaxOperationsPerRequest 10 give batches of 10, 10 and
                    // 5, starting at CurrentIndex 0, 10 and 20.
                    if (ar.RequestSettings.MaxOperationsPerRequest != 0u && ar.RequestSettings.MaxOperationsPerRequest <= ar.CurrentPathsToTranslate.Count) {
                        break;
                    }
                    ar.CurrentPathsToTranslate.Add(ar.PathsToTranslate[index]);
                    ar.CurrentIndex++;
                }
                requestHeader = GetRequestHeader(ar.RequestSettings);
                // The logged range is the input indexes of this batch, for example [10 - 19] for
                // the second batch of 10.
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeData) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.Data("-- Translate {0} nodes [{1} - {2}]", ar.CurrentPathsToTranslate.Count, ar.CurrentIndex - ar.CurrentPathsToTranslate.Count, ar.CurrentIndex - 1);
                }
                // This method does not catch exceptions: from the public Begin they reach the
                // caller, and from the callback they are caught there and become a Fault.
                ar.Session.BeginTranslateBrowsePathsToNodeIds(requestHeader, ar.CurrentPathsToTranslate, new System.AsyncCallback(OnTranslateBrowsePathComplete), ar);
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.BeginTranslateBrowsePath");
                }
            }
        }
        /// <summary>
        /// Completion callback for each translate batch: it appends the batch's results in order to
        /// the overall list, then either completes or sends the next batch with the same async
        /// result.
        /// </summary>
        private void OnTranslateBrowsePathComplete(System.IAsyncResult result) {
            if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("=> Session.OnTranslateBrowsePathComplete(SessionId={0})", m_sessionId);
            }
            TranslateBrowsePathAsyncResult asyncResult = (TranslateBrowsePathAsyncResult)result.AsyncState;
            try {
                NormeTra.UaBase.BrowsePathResultCollection results = null;
                NormeTra.UaBase.DiagnosticInfoCollection diagnosticInfos = null;
                NormeTra.UaBase.ResponseHeader responseHeader = asyncResult.Session.EndTranslateBrowsePathsToNodeIds(result, out results, out diagnosticInfos);
                if (asyncResult.Session != m_session) {
                    asyncResult.Fault(NormeTra.UaBase.StatusCodes.BadOperationAbandoned);
                    return;
                }
                NormeTra.UaBase.ClientBase.ValidateResponse(results, asyncResult.CurrentPathsToTranslate);
                NormeTra.UaBase.ClientBase.ValidateDiagnosticInfos(diagnosticInfos, asyncResult.CurrentPathsToTranslate);
                // Every non-good status code, uncertain ones included, is rebuilt with that path's
                // diagnostic info and the response string table, but it stays in the result
                // instead of being thrown as in OnBrowseNextComplete.
                for (int index = 0; index < results.Count; index++) {
                    if (results[index].StatusCode != NormeTra.UaBase.StatusCodes.Good) {
                        results[index].StatusCode = new NormeTra.UaBase.StatusCode(results[index].StatusCode, index, diagnosticInfos, responseHeader.StringTable);
                    }
                    asyncResult.Results.Add(results[index]);
                }
                // The operation completes once as many results as input paths have been collected;
                // otherwise the next batch starts from CurrentIndex.
                if (asyncResult.Results.Count >= asyncResult.PathsToTranslate.Count) {
                    asyncResult.OperationCompleted();
                    return;
                }
                BeginTranslateBrowsePath(asyncResult);
            } catch (System.Exception exception) {
                asyncResult.Fault(exception);
            } finally {
                if (NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.IncludeProgramFlow) {
                    NormeTra.UaBase.TraceBase<TraceClientModuleInfo>.ProgramFlow("<= Session.OnTranslateBrowsePathComplete");
                }
            }
        }
    }
}
