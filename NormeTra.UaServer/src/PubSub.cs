/*
 * Models the subscriber side of a PubSub dataset and routes the dataset fields it receives into
 * server variables. SubscribedDataSetModel is a base whose conversion, update and sink hooks do
 * nothing or throw, and TargetVariablesModel overrides them. TargetVariablesModel keeps a list of
 * field targets plus the dataset metadata. GetSink hands both to a private Sink, which takes
 * batches of DataSetMessage and writes through a variable writer obtained from the injected
 * variable service. The Sink matches each message field to a metadata field, finds its target by
 * DataSetFieldId, optionally slices the value, replaces bad data with an override or last usable
 * value, and writes once per batch. Calls to add or remove targets are dispatched to a pluggable
 * handler.
 */
namespace NormeTra.UaServer
{
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Linq;
    using NormeTra.UaBase;

    #region SubscribedDataSetModel Class
    /// <summary>
    /// A type that specifies the content and target for the subscriber controlled part of a dataset.
    /// </summary>
    [UaTypeDefinition(NodeId = 15108, NamespaceUri = Namespaces.OpcUa)]
    public class SubscribedDataSetModel : BaseObjectModel
    {
        #region Constructors
        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        private protected SubscribedDataSetModel(SubscribedDataSetDataType configuration)
        {
        }
        #endregion

        /// <summary>
        /// The base conversion yields null; derived models return their own configuration data
        /// type.
        /// </summary>
        internal virtual SubscribedDataSetDataType ToDataType()
        {
            return null;
        }

        /// <summary>
        /// The base accepts any update, stores nothing and reports Good. TargetVariablesModel calls
        /// it after applying its own changes, so this result becomes the derived result.
        /// </summary>
        internal virtual StatusCode Update(
            SubscribedDataSetDataType subscribedDataSet,
            DataSetMetaDataType dataSetMetaData)
        {
            return StatusCodes.Good;
        }

        internal virtual IDataSetMessageSink GetSink(
            string[] preferredLocales,
            NodeId[] roles)
        {
            // Only subclasses can produce a sink, so callers must hold a derived model such as
            // TargetVariablesModel before asking for one.
            throw new NotSupportedException("Use a derived class that does actually implement this method!");
        }

        #region Public Methods
        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        public SubscribedDataSetModel()
            : this(null, null)
        {
        }

        /// <summary>
        /// Creates a copy of the type.
        /// </summary>
        public SubscribedDataSetModel(SubscribedDataSetModel template, DummyArgument dummy = null)
            : base(template)
        {
        }
        #endregion
    }
    #endregion

    #region TargetVariablesModel Class
    /// <summary>
    /// A type for a subscriber configuration that can be used to read a DataSet into PublishedVariables.
    /// </summary>
    [UaTypeDefinition(NodeId = 15111, NamespaceUri = Namespaces.OpcUa)]
    public class TargetVariablesModel : SubscribedDataSetModel, IMethodDispatcher
    {
        #region Private Fields
        /// <summary>
        /// Source of the variable writer that each new sink uses; only the internal constructor
        /// sets it.
        /// </summary>
        private readonly IPubSubVariableService m_variableService;

        /// <summary>
        /// The field order of this metadata decides how key-frame positions and delta-frame indices
        /// map to DataSetFieldIds; Update replaces it.
        /// </summary>
        private DataSetMetaDataType m_metaData;

        private FieldTargetDataType[] m_TargetVariables;
        #endregion
        #region Constructors
        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        internal TargetVariablesModel(
            IPubSubVariableService variableSerive,
            TargetVariablesDataType configuration,
            DataSetMetaDataType metaData)
            : base(configuration)
        {
            m_variableService = variableSerive;
            m_metaData = metaData;
            // A missing target list becomes an empty array, so this path never stores null. The
            // constructor dereferences configuration, so configuration must not be null.
            TargetVariables = configuration.TargetVariables?.ToArray() ?? Array.Empty<FieldTargetDataType>();
        }

        internal override SubscribedDataSetDataType ToDataType()
        {
            // Wraps the current target array in the collection type that the configuration data
            // type expects.
            return new TargetVariablesDataType() { TargetVariables = (FieldTargetDataTypeCollection)TargetVariables };
        }

        internal override IDataSetMessageSink GetSink(string[] preferredLocales, NodeId[] roles)
        {
            // Each sink gets its own writer, requested with the locales and roles of the caller
            // that asked for the sink.
            var variableWriter = m_variableService.GetVariableWriter(preferredLocales, roles);

            // The sink keeps references to the current array and metadata. Update assigns new
            // ones, so a sink created earlier keeps routing by the old configuration until GetSink
            // is called again.
            return new Sink(TargetVariables, m_metaData, variableWriter);
        }

        internal override StatusCode Update(SubscribedDataSetDataType configuration, DataSetMetaDataType dataSetMetaData)
        {
            // Both arguments are checked before any state changes, so a null leaves the model as
            // it was.
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            if (dataSetMetaData == null)
            {
                throw new ArgumentNullException(nameof(dataSetMetaData));
            }

            // Only a TargetVariablesDataType configuration is applied. Any other subscribed
            // dataset type leaves the model untouched and returns BadRequestNotAllowed.
            if (configuration is TargetVariablesDataType tvdt)
            {
                // Metadata and targets are replaced together, so field positions and target ids
                // come from the same configuration.
                m_metaData = dataSetMetaData;
                TargetVariables = tvdt.TargetVariables?.ToArray() ?? Array.Empty<FieldTargetDataType>();
                return base.Update(configuration, dataSetMetaData);
            }

            return StatusCodes.BadRequestNotAllowed;
        }

        #region Public Methods
        /// <summary>
        /// Creates a new instance of the type.
        /// </summary>
        public TargetVariablesModel()
            : this(null)
        {
        }

        /// <summary>
        /// Creates a copy of the type.
        /// </summary>
        public TargetVariablesModel(TargetVariablesModel template, DummyArgument dummy = null)
            : base(template)
        {
            if (template != null)
            {
                // Array.Clone gives a new array that holds the same FieldTargetDataType objects.
                // Replacing entries in the copy does not touch the template, but the target
                // objects themselves are shared. A null list stays null.
                TargetVariables = template.TargetVariables == null ? null : template.TargetVariables.Clone() as FieldTargetDataType[];
            }
        }
        #endregion

        #region Public Properties
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public FieldTargetDataType[] TargetVariables
        {
            get => m_TargetVariables;
            // Assignment goes through SetField with the property name rather than writing the
            // field directly.
            set => SetField(ref m_TargetVariables, value, "TargetVariables");
        }
        #endregion
        #endregion

        #region IMethodDispatcher
        /// <summary>
        /// Returns a method that can be used to dispatch a method call.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="methodId">The method id.</param>
        /// <returns>
        /// The implementation of the method or null.
        /// </returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(
            RequestContext context,
            NodeId objectId,
            NodeId methodId)
        {
            // Every pair of object id and method id gets the same dispatcher; DispatchMethod then
            // decides by method declaration id.
            return DispatchMethod;
        }

        /// <summary>
        /// Dispatchs a method call.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="methodHandle">The method handle.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">The input argument results.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>Any error.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
        // A handler assigned to TargetVariablesMethods wins. Otherwise a subclass that implements
        // ITargetVariablesMethods handles the calls itself. With neither, every call is rejected
        // with BadUserAccessDenied.
        var handler = TargetVariablesMethods;
            if (handler == null)
            {
                handler = this as ITargetVariablesMethods;
            }

            if (handler == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.TargetVariablesType_AddTargetVariables)
            {
                StatusCode[] addTargetVariablesStatusCodes;
                // Argument 0 is the configuration version and defaults to a new
                // ConfigurationVersionDataType. Argument 1 holds the targets to add and defaults
                // to null. The indexing expects the call to supply both arguments.
                StatusCode result = handler.AddTargetVariables(context, this, inputArguments[0].GetValue<ConfigurationVersionDataType>(new ConfigurationVersionDataType()), inputArguments[1].GetValue<FieldTargetDataType[]>(null), out addTargetVariablesStatusCodes);

                if (result.IsGood())
                {
                    // The per-target status array is returned only on success; a bad result leaves
                    // output slot 0 as the caller prepared it.
                    outputArguments[0] = new Variant((IEnumerable<StatusCode>)addTargetVariablesStatusCodes);
                }
        return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.TargetVariablesType_RemoveTargetVariables)
            {
                StatusCode[] removeTargetVariablesStatusCodes;
                // Argument 1 is converted to an array of unsigned integers that identify the
                // targets to remove.
                StatusCode result = handler.RemoveTargetVariables(context, this, inputArguments[0].GetValue<ConfigurationVersionDataType>(new ConfigurationVersionDataType()), inputArguments[1].ToUInt32Array(), out removeTargetVariablesStatusCodes);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant((IEnumerable<StatusCode>)removeTargetVariablesStatusCodes);
                }
        return result;
            }

            // Any other method on this object yields BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// A delegate that implements of methods on the node.
        /// </summary>
        public ITargetVariablesMethods TargetVariablesMethods { get; set; }
        #endregion

        /// <summary>
        /// Receiver for one subscription that turns dataset messages into variable writes. It holds
        /// the target list and metadata it was given, plus a mutable cache of the last good values.
        /// </summary>
        private class Sink : IDataSetMessageSink
        {
            public Sink(
                IEnumerable<FieldTargetDataType> targetVariables,
                DataSetMetaDataType metaData,
                IPubSubVariableWriter variableWriter)
            {
                m_targetVariables = targetVariables;
                m_metaData = metaData;
                m_variableWriter = variableWriter;

                var targets = new Dictionary<Guid, FieldTargetDataType>();
                foreach (var target in targetVariables)
                {
                    // Targets are indexed by DataSetFieldId. If two targets share an id, the later
                    // one wins for incoming data, while OnNoMessage still walks every entry of the
                    // original list.
                    targets[(Guid)target.DataSetFieldId] = target;
                }

                m_targets = targets;
            }

            public void Dispose()
            {
                // do nothing
            }

            public void OnNext(IList<DataSetMessage> messages)
            {
                // Writes are keyed by node and attribute, so within one batch a later message
                // overwrites an earlier write to the same target. For example, two key frames that
                // both set one node's Value leave only the second value.
                var valuesToWrite = new Dictionary<NodeAttributeId, WriteValue>();

                foreach (var message in messages)
                {
                    // Only delta frames and key frames carry data; any other kind of message is
                    // skipped.
                    if (message is DataSetMessage.DataDeltaFrame deltaFrame)
                    {
                        OnNext(deltaFrame, valuesToWrite);
                        continue;
                    }

                    if (message is DataSetMessage.DataKeyFrame keyFrame)
                    {
                        OnNext(keyFrame, valuesToWrite);
                        continue;
                    }
                }

                // One WriteValues call goes out per batch, even when nothing matched and the list
                // is empty.
                m_variableWriter.WriteValues(valuesToWrite.Values.ToList());
            }

            private void OnNext(DataSetMessage.DataKeyFrame keyFrame, Dictionary<NodeAttributeId, WriteValue> valuesToWrite)
            {
                var fieldCount = m_metaData.Fields.Count();

                // Key-frame values are matched to metadata fields by position, stopping at the
                // shorter of the two. With 3 metadata fields and 5 values, the values at positions
                // 3 and 4 are ignored.
                for (int ii = 0; ii < keyFrame.DataSetFields.Length && ii < fieldCount; ii++)
                {
                    var field = m_metaData.Fields[ii];
                    var value = keyFrame.DataSetFields[ii];

                    // Fields with no configured target are dropped.
                    if (m_targets.TryGetValue((Guid)field.DataSetFieldId, out var target))
                    {
                        if (target.ReceiverIndexRange != null)
                        {
                            // ReceiverIndexRange slices the incoming value before override
                            // handling. WriteIndexRange is passed on for the writer to apply at
                            // the target.
                            value = ApplyIndexRange(value, target.ReceiverIndexRange);
                        }

                        var key = new NodeAttributeId(target.TargetNodeId, target.AttributeId);

                        valuesToWrite[key] = new WriteValue()
                        {
                            Value = MapMessageValueToTargetValue(value, target),
                            IndexRange = target.WriteIndexRange,
                            AttributeId = target.AttributeId,
                            NodeId = target.TargetNodeId
                        };
                    }
                }
            }

            private void OnNext(DataSetMessage.DataDeltaFrame deltaFrame, Dictionary<NodeAttributeId, WriteValue> valuesToWrite)
            {
                var fieldCount = m_metaData.Fields.Count();

                // A delta frame holds only the fields that changed, each keyed by its position in
                // the metadata.
                foreach (var field in deltaFrame.DeltaFrameFields)
                {
                    var fieldIndex = field.Key;
                    var value = field.Value;

                    // Indices outside the metadata are skipped; with 4 fields, index 4 or -1 is
                    // ignored.
                    if (fieldIndex < 0 || fieldIndex >= fieldCount)
                    {
                        continue;
                    }

                    var metaDataField = m_metaData.Fields[fieldIndex];

                    if (m_targets.TryGetValue((Guid)metaDataField.DataSetFieldId, out var target))
                    {
                        if (target.ReceiverIndexRange != null)
                        {
                            value = ApplyIndexRange(value, target.ReceiverIndexRange);
                        }

                        var key = new NodeAttributeId(target.TargetNodeId, target.AttributeId);

                        valuesToWrite[key] = new WriteValue()
                        {
                            Value = MapMessageValueToTargetValue(value, target),
                            IndexRange = target.WriteIndexRange,
                            AttributeId = target.AttributeId,
                            NodeId = target.TargetNodeId
                        };
                    }
                }
            }

            public void OnStart()
            {
                // do nothing
            }

            public void OnStop()
            {
                // Stop and error both push a substitute value to every target. The flag only
                // changes the status used when override handling is disabled.
                OnNoMessage(false);
            }

            public void OnError(StatusCode error)
            {
                OnNoMessage(true);
            }

            internal void OnNoMessage(bool error)
            {
                var valuesToWrite = new Dictionary<NodeAttributeId, WriteValue>();

                // Walks the full target list rather than the map keyed by id, writing to each node
                // and attribute pair once.
                foreach (var target in m_targetVariables)
                {
                    var key = new NodeAttributeId(target.TargetNodeId, target.AttributeId);

                    DataValue value;

                    switch (target.OverrideValueHandling)
                    {
                        case OverrideValueHandling.OverrideValue:
                        {
                            // A fixed override value, reported as GoodLocalOverride.
                            value = new DataValue() { WrappedValue = target.OverrideValue, StatusCode = StatusCodes.GoodLocalOverride };
                            break;
                        }

                        case OverrideValueHandling.LastUsableValue:
                        {
                            // Reuses the last good value that MapMessageValueToTargetValue cached
                            // and keeps its source timestamp, but marks it
                            // UncertainLastUsableValue. If nothing has been received yet, only the
                            // status is written.
                            if (m_lastValue.TryGetValue((Guid)target.DataSetFieldId, out var lastValue))
                            {
                                value = new DataValue() { WrappedValue = lastValue.WrappedValue, StatusCode = StatusCodes.UncertainLastUsableValue, SourceTimestamp = lastValue.SourceTimestamp, SourcePicoseconds = lastValue.SourcePicoseconds };
                            }
                            else
                            {
                                value = new DataValue() { StatusCode = StatusCodes.UncertainLastUsableValue };
                            }

                            break;
                        }

                        case OverrideValueHandling.Disabled:
                        default:
                        {
                            // Without substitution the target gets no value: BadNoCommunication
                            // after an error, BadOutOfService after a normal stop.
                            if (error)
                            {
                                value = new DataValue() { StatusCode = StatusCodes.BadNoCommunication };
                            }
                            else
                            {
                                value = new DataValue() { StatusCode = StatusCodes.BadOutOfService };
                            }

                            break;
                        }
                    }

                    valuesToWrite[key] = new WriteValue()
                    {
                        Value = value,
                        IndexRange = target.WriteIndexRange,
                        AttributeId = target.AttributeId,
                        NodeId = target.TargetNodeId
                    };
                }

                m_variableWriter.WriteValues(valuesToWrite.Values.ToList());
            }

            private static DataValue ApplyIndexRange(DataValue value, string receiverIndexRange)
            {
                // The range string is parsed again on every call.
                var range = NumericRange.Parse(receiverIndexRange);
                var rangeValue = value.Value;

                // On success the sliced value is wrapped in a new DataValue that carries the
                // original status and all four timestamp fields. If the range cannot be applied,
                // the unsliced value passes through unchanged.
                if (range.ApplyRange(ref rangeValue).IsGood())
                {
                    return new DataValue()
                    {
                        Value = rangeValue,
                        ServerPicoseconds = value.ServerPicoseconds,
                        ServerTimestamp = value.ServerTimestamp,
                        SourcePicoseconds = value.SourcePicoseconds,
                        SourceTimestamp = value.SourceTimestamp,
                        StatusCode = value.StatusCode
                    };
                }

                return value;
            }

            /// <summary>
            /// Decides what is written for one received field, and keeps the last-value cache
            /// current for targets that use LastUsableValue.
            /// </summary>
            private DataValue MapMessageValueToTargetValue(DataValue value, FieldTargetDataType target)
            {
                // Only bad values are substituted; good and uncertain values pass through.
                if (value.StatusCode.IsBad())
                {
                    switch (target.OverrideValueHandling)
                    {
                        case OverrideValueHandling.OverrideValue:
                        {
                            // The override keeps the source timestamp of the incoming bad value.
                            return new DataValue()
                            {
                                WrappedValue = target.OverrideValue,
                                StatusCode = StatusCodes.GoodLocalOverride,
                                SourceTimestamp = value.SourceTimestamp,
                                SourcePicoseconds = value.SourcePicoseconds,
                            };
                        }

                        case OverrideValueHandling.LastUsableValue:
                        {
                            // The last usable value keeps its own, older source timestamp and
                            // picoseconds.
                            if (m_lastValue.TryGetValue((Guid)target.DataSetFieldId, out var lastValue))
                            {
                                return new DataValue()
                                {
                                    WrappedValue = lastValue.WrappedValue,
                                    StatusCode = StatusCodes.UncertainLastUsableValue,
                                    SourceTimestamp = lastValue.SourceTimestamp,
                                    SourcePicoseconds = lastValue.SourcePicoseconds
                                };
                            }

                            return new DataValue() { StatusCode = StatusCodes.UncertainLastUsableValue };
                        }

                        case OverrideValueHandling.Disabled:
                        default:
                        {
                            // Disabled forwards the bad status and source timestamp without a
                            // value.
                            return new DataValue()
                            {
                                StatusCode = value.StatusCode,
                                SourceTimestamp = value.SourceTimestamp,
                                SourcePicoseconds = value.SourcePicoseconds
                            };
                        }
                    }
                }

                // Only targets using LastUsableValue cache non-bad values, keyed by
                // DataSetFieldId. The cache lives as long as this sink, so a sink newly returned
                // by GetSink starts empty.
                if (target.OverrideValueHandling == OverrideValueHandling.LastUsableValue)
                {
                    m_lastValue[(Guid)target.DataSetFieldId] = value;
                }

                return value;
            }

            private readonly IPubSubVariableWriter m_variableWriter;
            private readonly Dictionary<Guid, FieldTargetDataType> m_targets;
            private readonly IEnumerable<FieldTargetDataType> m_targetVariables;
            private readonly DataSetMetaDataType m_metaData;
            /// <summary>
            /// MapMessageValueToTargetValue fills this cache and OnNoMessage reads it.
            /// </summary>
            private readonly Dictionary<Guid, DataValue> m_lastValue = new Dictionary<Guid, DataValue>();
        }
    }
    #endregion
}
