/*
 * Represents a PubSub DataSetReader in the server's address space model and keeps a live runtime
 * reader in step with it. The internal constructor copies a DataSetReaderDataType configuration
 * into observable properties. It also builds the message, transport and subscribed-data-set
 * models, the diagnostics counters and a status, then asks the owning IReaderGroup to create the
 * runtime reader. That reader gets a sink taken from the external data set or the local subscribed
 * data set. Update checks that the kind of each settings block is unchanged, copies the new values
 * and re-creates the runtime reader. Diagnostics events from that reader are posted through a
 * poster created at construction. ToDataType turns the model back into a configuration, optionally
 * with persist-only role and locale entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;
using KeyValuePair = NormeTra.UaBase.KeyValuePair;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The model of a DataSetReader.
    /// </summary>
    [UaTypeDefinition(NodeId = 15306, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class DataSetReaderModel : BaseObjectModel, IDisposable, IMethodDispatcher
    {
        /// <summary>
        /// External subscribed data set passed to the constructor and assigned only there. When
        /// present, it takes precedence over SubscribedDataSet both for choosing the sink and in
        /// ToDataType.
        /// </summary>
        private readonly ISubscribedDataSet m_dataSet;
        /// <summary>
        /// Created at construction so diagnostics callbacks from the runtime reader are applied to
        /// the model through Post rather than directly in the event handler. It is disposed in
        /// Dispose.
        /// </summary>
        private readonly SynchronizationContextPoster m_synchronizationContext;
        /// <summary>
        /// These three counters are also added to Diagnostics.Counters in the constructor. They are
        /// kept as fields so DataSetReader_DiagnosticsUpdated can write their raw values directly.
        /// </summary>
        private readonly PubSubDiagnosticsCounterModel m_outOfOrderMessages;
        private readonly PubSubDiagnosticsCounterModel m_missedMessagesBySequenceNumber;
        private readonly PubSubDiagnosticsCounterModel m_missedMessagesByTimeout;
        /// <summary>
        /// Current runtime reader created by ReaderGroup. It is null after DisposeDataSetReader and
        /// while a re-creation has failed.
        /// </summary>
        private IDataSetReader m_dataSetReader;

        /// <summary>
        /// Handed to the sink together with m_roleIds. Each comes from the constructor or Update
        /// argument, or, when that is null, from the persist-only entry in the configuration
        /// properties. GetDataSetReaderProperties writes both back as persist-only entries.
        /// </summary>
        private string[] m_preferredLocales;
        private NodeId[] m_roleIds;

        /// <summary>
        /// Backing fields for the properties below. Each is written through SetField, the same path
        /// ReaderGroup uses for the change notification the constructor's handler listens to.
        /// </summary>
        private DataSetFieldContentMask m_DataSetFieldContentMask;
        private DataSetMetaDataType m_DataSetMetaData;
        private KeyValuePair[] m_DataSetReaderProperties;
        private ushort m_DataSetWriterId;
        private string m_HeaderLayoutUri;
        private uint m_KeyFrameCount;
        private double m_MessageReceiveTimeout;
        private object m_PublisherId;
        private string m_SecurityGroupId;
        private EndpointDescription[] m_SecurityKeyServices;
        private MessageSecurityMode? m_SecurityMode;
        private ushort m_WriterGroupId;

        /// <summary>
        /// Keys under which role ids and preferred locales travel among the reader properties when
        /// persisting. ExtractDataSetReaderProperties recognises both and strips any namespace-0
        /// key that starts with the same prefix.
        /// </summary>
        private static readonly QualifiedName s_rolePermissionName = new("persistonly-RolePermissions");
        private static readonly QualifiedName s_preferredLocalesName = new("persistonly-PreferredLocales");

        /// <summary>
        /// The standard name of the element.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The unique identifier of the instance node.
        /// </summary>
        [UaInstanceDeclaration(IsAttribute = true, AttributeId = Attributes.NodeId)]
        public NodeId NodeId { get; set; }

        /// <summary>
        /// A reference to the DataSet with which the reader adds its data.
        /// </summary>
        [UaReference(ReferenceTypeId = 47)]
        public NodeId ReferencedDataSet { get; }

        /// <summary>
        /// Owning group. Once construction has finished, changing it re-creates or disposes the
        /// runtime reader through the PropertyChanged handler, unless the status is configuring.
        /// </summary>
        private IReaderGroup m_readerGroup;
        /// <summary>
        /// A reference to the ReaderGroup to which the DataSetReaders belongs.
        /// </summary>
        /// <value>The reader group.</value>
        public IReaderGroup ReaderGroup
        {
            get => m_readerGroup;
            set => SetField(ref m_readerGroup, value);
        }

        /// <summary>
        /// Builds the model from a configuration and starts a runtime reader at once. Non-null
        /// preferredLocales and roles override the persist-only values embedded in the
        /// configuration properties. If dataSet is null, the subscribed data set model is built
        /// from configuration.SubscribedDataSet. That yields null for a null entry and throws
        /// StatusException for an unknown subtype.
        /// </summary>
        internal DataSetReaderModel(
            IReaderGroup readerGroup,
            DataSetReaderDataType configuration,
            ISubscribedDataSet dataSet,
            IPubSubVariableService variableService,
            string[] preferredLocales,
            NodeId[] roles)
        {
            // Only these two are required. dataSet, variableService, preferredLocales and roles
            // may be null.
            ArgumentNullException.ThrowIfNull(readerGroup);
            ArgumentNullException.ThrowIfNull(configuration);

            m_synchronizationContext = SynchronizationContextPoster.Create();

            Name = configuration.Name;
            DataSetFieldContentMask = configuration.DataSetFieldContentMask;
            DataSetMetaData = configuration.DataSetMetaData;
            DataSetWriterId = configuration.DataSetWriterId;
            HeaderLayoutUri = configuration.HeaderLayoutUri;
            KeyFrameCount = configuration.KeyFrameCount;
            MessageReceiveTimeout = configuration.MessageReceiveTimeout;
            // Only the raw value of the PublisherId Variant is stored. CreateDataSetReader and
            // ToDataType wrap it back into a Variant without type info.
            PublisherId = configuration.PublisherId.Value;
            SecurityGroupId = configuration.SecurityGroupId;
            // ToArray gives the model its own array instead of the configuration's collection; a
            // null collection stays null.
            SecurityKeyServices = configuration.SecurityKeyServices?.ToArray();
            SecurityMode = configuration.SecurityMode;
            WriterGroupId = configuration.WriterGroupId;
            // Unrecognised message or transport settings types become null instead of failing.
            // Update then rejects any later non-null settings of that kind.
            MessageSettings = CreateMessageSettings(configuration.MessageSettings);
            TransportSettings = CreateTransportSettings(configuration.TransportSettings);
            // Persist-only entries are removed here and returned separately, so
            // DataSetReaderProperties holds only the ordinary pairs.
            DataSetReaderProperties = ExtractDataSetReaderProperties(configuration, out var propLocales, out var propRoles);
            // Only a null argument falls back; an empty array passed in wins over the
            // configuration values. The fallbacks are empty arrays when the configuration has no
            // such entries.
            m_preferredLocales = preferredLocales ?? propLocales;
            m_roleIds = roles ?? propRoles;

            // With an external data set, its node id is exposed as ReferencedDataSet and
            // SubscribedDataSet stays unset. Otherwise a local model is built and
            // ReferencedDataSet stays null.
            if (dataSet != null)
            {
                m_dataSet = dataSet;
                ReferencedDataSet = m_dataSet.NodeId;
            }
            else
            {
                SubscribedDataSet = CreateSubscribedDataSet(configuration.SubscribedDataSet, configuration.DataSetMetaData, variableService);
            }

            // All three counters are classed as errors at the basic diagnostics level and start
            // active.
            m_outOfOrderMessages = new PubSubDiagnosticsCounterModel("OutOfOrderMessages")
            {
                Classification = PubSubDiagnosticsCounterClassification.Error,
                DiagnosticsLevel = DiagnosticsLevel.Basic,
                Active = true
            };

            m_missedMessagesBySequenceNumber = new PubSubDiagnosticsCounterModel("MissedMessagesBySequenceNumber")
            {
                Classification = PubSubDiagnosticsCounterClassification.Error,
                DiagnosticsLevel = DiagnosticsLevel.Basic,
                Active = true
            };

            m_missedMessagesByTimeout = new PubSubDiagnosticsCounterModel("MissedMessagesByTimeout")
            {
                Classification = PubSubDiagnosticsCounterClassification.Error,
                DiagnosticsLevel = DiagnosticsLevel.Basic,
                Active = true
            };

            // Every live value variable is created here. DataSetReader_DiagnosticsUpdated still
            // checks each for null before writing to it.
            Diagnostics = new PubSubDiagnosticsDataSetReaderModel()
            {
                LiveValues =
                {
                    MessageSequenceNumber = new BaseDataVariableModel<ushort>(),
                    StatusCode = new BaseDataVariableModel<StatusCode>(),
                    MajorVersion = new BaseDataVariableModel<uint>(),
                    MinorVersion = new BaseDataVariableModel<uint>(),
                    SecurityTokenID = new BaseDataVariableModel<uint>(),
                    TimeToNextTokenID = new BaseDataVariableModel<double>()
                },

                Counters =
                {
                    m_outOfOrderMessages,
                    m_missedMessagesBySequenceNumber,
                    m_missedMessagesByTimeout
                }
            };

            // Status must exist before CreateDataSetReader, which stores the runtime reader in
            // Status.PubSubElement.
            Status = new PubSubStatusModel();

            // Assigned before the PropertyChanged handler below is attached, so this first
            // assignment does not trigger a second reader creation.
            ReaderGroup = readerGroup;
            Status.SetEnabled(configuration.Enabled);

            // Any exception from the group's CreateDataSetReader propagates out of the
            // constructor.
            CreateDataSetReader();
            Status.IsConfiguring = false;

            // Re-create the DataSetReader in case any vital properties have changed.
            PropertyChanged += (_, e) =>
            {
                // Only ReaderGroup changes are handled here. Other property changes take effect at
                // the next Update, which re-creates the reader itself. Group changes made between
                // EnterConfiguringState and LeaveConfiguringState are skipped.
                if (e.PropertyName == nameof(ReaderGroup) && !Status.IsConfiguring)
                {
                    // A new group gets a fresh reader; clearing the group disposes the old one.
                    if (ReaderGroup != null)
                    {
                        CreateDataSetReader();
                    }
                    else
                    {
                        DisposeDataSetReader();
                    }
                }
            };
        }

        /// <summary>
        /// While configuring, a ReaderGroup change does not re-create the runtime reader.
        /// LeaveConfiguringState only clears the flag and does not re-create the reader either.
        /// </summary>
        internal void EnterConfiguringState()
        {
            Status.IsConfiguring = true;
        }

        internal void LeaveConfiguringState()
        {
            Status.IsConfiguring = false;
        }

        /// <summary>
        /// Applies a new configuration in place and reports most rejections as a status. The kinds
        /// of message settings, transport settings and subscribed data set must stay as they were:
        /// null may not become non-null and non-null may not become null, or BadRequestNotAllowed
        /// is returned. The checks run in that order, and each nested Update runs before the next
        /// check.
        /// </summary>
        internal StatusCode Update(
            DataSetReaderDataType configuration,
            string[] preferredLocales,
            NodeId[] roles)
        {
            ArgumentNullException.ThrowIfNull(configuration);

            // Update re-creates the runtime reader through the group, so the group must be set.
            // This check and the name check throw instead of returning a status.
            if (ReaderGroup == null)
            {
                throw new InvalidOperationException("ReaderGroup needs to be set before update.");
            }

            // A null name in the configuration is accepted and leaves Name unchanged.
            if (configuration.Name != null && configuration.Name != Name)
            {
                throw new InvalidOperationException("The name of a DataSetReader cannot be changed.");
            }

            StatusCode ret;

            // Update message settings.
            if (MessageSettings != null)
            {
                if (configuration.MessageSettings != null)
                {
                    // The first bad status from a nested update is returned before any top-level
                    // property is overwritten.
                    ret = MessageSettings.Update(configuration.MessageSettings);

                    if (ret.IsBad())
                    {
                        return ret;
                    }
                }
                else
                {
                    // Cannot switch the type of message settings.
                    return StatusCodes.BadRequestNotAllowed;
                }
            }
            else
            {
                // For example, a reader created without message settings, or with a type other
                // than JSON or UADP, cannot gain JSON or UADP settings later.
                if (configuration.MessageSettings != null)
                {
                    // Cannot switch the type of message settings.
                    return StatusCodes.BadRequestNotAllowed;
                }
            }

            // Update transport settings.
            if (TransportSettings != null)
            {
                if (configuration.TransportSettings != null)
                {
                    ret = TransportSettings.Update(configuration.TransportSettings);

                    if (ret.IsBad())
                    {
                        return ret;
                    }
                }
                else
                {
                    // Cannot switch the transport settings.
                    return StatusCodes.BadRequestNotAllowed;
                }
            }
            else
            {
                if (configuration.TransportSettings != null)
                {
                    // Cannot switch the transport settings.
                    return StatusCodes.BadRequestNotAllowed;
                }
            }

            // Update subscribed data set.
            if (SubscribedDataSet != null)
            {
                if (configuration.SubscribedDataSet != null)
                {
                    ret = SubscribedDataSet.Update(configuration.SubscribedDataSet, configuration.DataSetMetaData);

                    if (ret.IsBad())
                    {
                        return ret;
                    }
                }
                else
                {
                    // Cannot switch the type of subscribed data set.
                    return StatusCodes.BadRequestNotAllowed;
                }
            }
            else
            {
                // Without a local model, a non-null subscribed data set is accepted only as a
                // standalone reference naming the same external data set. A reader that has
                // neither an external set nor a local model rejects every non-null subscribed data
                // set.
                if (configuration.SubscribedDataSet != null)
                {
                    if (configuration.SubscribedDataSet is not StandaloneSubscribedDataSetRefDataType standaloneSubscribedDataSet ||
                        m_dataSet == null ||
                        standaloneSubscribedDataSet.DataSetName != m_dataSet.Name)
                    {
                        // Cannot switch the type of subscribed data set.
                        return StatusCodes.BadRequestNotAllowed;
                    }
                }
            }

            // Once all checks have passed, every property is overwritten, nulls included.
            // PublisherId again keeps only the Variant's raw value.
            DataSetFieldContentMask = configuration.DataSetFieldContentMask;
            DataSetMetaData = configuration.DataSetMetaData;
            DataSetReaderProperties = ExtractDataSetReaderProperties(configuration, out var propLocales, out var propRoles);
            DataSetWriterId = configuration.DataSetWriterId;
            HeaderLayoutUri = configuration.HeaderLayoutUri;
            KeyFrameCount = configuration.KeyFrameCount;
            MessageReceiveTimeout = configuration.MessageReceiveTimeout;
            PublisherId = configuration.PublisherId.Value;
            SecurityGroupId = configuration.SecurityGroupId;
            SecurityKeyServices = configuration.SecurityKeyServices?.ToArray();
            SecurityMode = configuration.SecurityMode;
            WriterGroupId = configuration.WriterGroupId;
            // As in the constructor, a null argument falls back to the values held in the
            // configuration properties.
            m_roleIds = roles ?? propRoles;
            m_preferredLocales = preferredLocales ?? propLocales;

            Status.SetEnabled(configuration.Enabled);

            // CreateDataSetReader disposes the old reader first. If creation then fails, the model
            // has no runtime reader and the exception is returned as a status.
            try
            {
                CreateDataSetReader();
            }
            catch (Exception e)
            {
                return new StatusCode(e);
            }

            return StatusCodes.Good;
        }

        /// <summary>
        /// Replaces the runtime reader. The old one is unhooked and disposed and a sink is chosen.
        /// The group then builds a new reader from the current property values and the settings
        /// models converted back to data types. The new reader is hooked for diagnostics and
        /// exposed through Status. ReaderGroup must be non-null.
        /// </summary>
        private void CreateDataSetReader()
        {
            DisposeDataSetReader();

            var sink = GetSink();

            var dataSetReader = ReaderGroup.CreateDataSetReader(
                new Variant(PublisherId, (TypeInfo)null),
                WriterGroupId,
                DataSetWriterId,
                DataSetMetaData,
                DataSetFieldContentMask,
                MessageReceiveTimeout,
                KeyFrameCount,
                HeaderLayoutUri,
                SecurityMode,
                SecurityGroupId,
                DataSetReaderProperties,
                TransportSettings?.ToDataType(),
                MessageSettings?.ToDataType(),
                sink);

            // Hooked before the reader is stored so DisposeDataSetReader later removes the same
            // handler from the same instance.
            dataSetReader.DiagnosticsUpdated += DataSetReader_DiagnosticsUpdated;

            m_dataSetReader = dataSetReader;
            Status.PubSubElement = dataSetReader;
        }

        /// <summary>
        /// Return a sink that can send events to the sub system for this reader.
        /// </summary>
        private IDataSetMessageSink GetSink()
        {
            // An external data set takes precedence over the local SubscribedDataSet model, and
            // both receive the same locales and roles. With neither, a DummySink discards the
            // messages.
            if (m_dataSet != null)
            {
                return m_dataSet.GetSink(m_preferredLocales, m_roleIds);
            }

            if (SubscribedDataSet != null)
            {
                return SubscribedDataSet.GetSink(m_preferredLocales, m_roleIds);
            }

            // No mapping available for this configuration.
            return new DummySink();
        }

        /// <summary>
        /// Does nothing when no reader exists. The diagnostics handler is removed before Dispose,
        /// and Status.PubSubElement is cleared together with the field.
        /// </summary>
        private void DisposeDataSetReader()
        {
            if (m_dataSetReader != null)
            {
                m_dataSetReader.DiagnosticsUpdated -= DataSetReader_DiagnosticsUpdated;
                m_dataSetReader.Dispose();
                m_dataSetReader = null;
                Status.PubSubElement = null;
            }
        }

        /// <summary>
        /// The event args are read inside the posted delegate, so all writes to counters and live
        /// values go through the poster.
        /// </summary>
        private void DataSetReader_DiagnosticsUpdated(object sender, DataSetReaderDiagnosticsEventArgs e)
        {
            m_synchronizationContext.Post(() =>
            {
                // Raw counters are copied as reported, then UpdateTotalCounters recomputes the
                // aggregate values.
                Diagnostics.Counters.FailedDataSetMessages.SetRawCounterValue(e.FailedDataSetMessagesCounter);
                m_outOfOrderMessages.SetRawCounterValue(e.OutOfOrderMessagesCounter);
                m_missedMessagesBySequenceNumber.SetRawCounterValue(e.MissedMessagesBySequenceNumberCounter);
                m_missedMessagesByTimeout.SetRawCounterValue(e.MissedMessagesByTimeoutCounter);
                Diagnostics.UpdateTotalCounters();

                if (Diagnostics.LiveValues.MajorVersion != null)
                {
                    // When the event carries no version, both the major and the minor version read
                    // 0.
                    Diagnostics.LiveValues.MajorVersion.Value = e.Version?.MajorVersion ?? 0;
                }

                if (Diagnostics.LiveValues.MinorVersion != null)
                {
                    Diagnostics.LiveValues.MinorVersion.Value = e.Version?.MinorVersion ?? 0;
                }

                if (Diagnostics.LiveValues.StatusCode != null)
                {
                    Diagnostics.LiveValues.StatusCode.Value = e.StatusCode;
                }

                if (Diagnostics.LiveValues.MessageSequenceNumber != null)
                {
                    // SequenceNumberToUInt16 narrows the sequence number to ushort, and the status
                    // it reports is attached to the variable's Value.
                    Diagnostics.LiveValues.MessageSequenceNumber.Value = DataSetMessage.SequenceNumberToUInt16(e.SequenceNumber, out var status);
                    Diagnostics.LiveValues.MessageSequenceNumber.SetStatusCode("Value", status);
                }

                if (Diagnostics.LiveValues.SecurityTokenID != null)
                {
                    // Missing token information is shown as 0, for the token id and for the time
                    // to the next token.
                    Diagnostics.LiveValues.SecurityTokenID.Value = e.SecurityTokenId ?? 0;
                }

                if (Diagnostics.LiveValues.TimeToNextTokenID != null)
                {
                    Diagnostics.LiveValues.TimeToNextTokenID.Value = e.TimeToNextTokenId ?? 0;
                }
            });
        }

        /// <summary>
        /// Maps the configuration subtype to a model. Mirror and target-variable types are
        /// supported and null gives no model. Any other subtype throws BadConfigurationError, which
        /// propagates out of the constructor.
        /// </summary>
        private static SubscribedDataSetModel CreateSubscribedDataSet(
            SubscribedDataSetDataType subscribedDataSet,
            DataSetMetaDataType dataSetMetaData,
            IPubSubVariableService variableService)
        {
            return subscribedDataSet switch
            {
                SubscribedDataSetMirrorDataType mirrorDataSet => new SubscribedDataSetMirrorModel(mirrorDataSet, dataSetMetaData),
                TargetVariablesDataType targetVariables => new TargetVariablesModel(variableService, targetVariables, dataSetMetaData),
                null => null,
                _ => throw new StatusException(StatusCodes.BadConfigurationError, $"Unknown SubscribedDataType {subscribedDataSet.GetType()}."),
            };
        }

        /// <summary>
        /// Unlike subscribed data sets, unknown or null transport types yield null instead of
        /// throwing.
        /// </summary>
        private static DataSetReaderTransportModel CreateTransportSettings(DataSetReaderTransportDataType dataSetReaderTransport)
        {
            return dataSetReaderTransport switch
            {
                DatagramDataSetReaderTransportDataType v
                    => new DatagramDataSetReaderTransportModel(v),
                BrokerDataSetReaderTransportDataType v
                    => new BrokerDataSetReaderTransportModel(v),
                _ => null
            };
        }

        /// <summary>
        /// Unknown or null message settings types also yield null, which CreateDataSetReader passes
        /// on as null.
        /// </summary>
        private DataSetReaderMessageModel CreateMessageSettings(DataSetReaderMessageDataType dataSetReaderMessageDataType)
        {
            return dataSetReaderMessageDataType switch
            {
                JsonDataSetReaderMessageDataType v => new JsonDataSetReaderMessageModel(v),
                UadpDataSetReaderMessageDataType v => new UadpDataSetReaderMessageModel(v),
                _ => null
            };
        }

        /// <summary>
        /// Rebuilds a configuration from the current model. An external data set is written as a
        /// standalone reference by name, the form Update accepts back for it. Enabled is the
        /// inverse of Status.IsDisabled, and a null SecurityMode is written as None. With
        /// includePersistOnlyData, the role and locale entries that ExtractDataSetReaderProperties
        /// strips on load are added back.
        /// </summary>
        internal virtual DataSetReaderDataType ToDataType(bool includePersistOnlyData)
        {
            SubscribedDataSetDataType subscribedDataSet;

            if (m_dataSet != null)
            {
                subscribedDataSet = new StandaloneSubscribedDataSetRefDataType() { DataSetName = m_dataSet.Name };
            }
            else if (SubscribedDataSet != null)
            {
                subscribedDataSet = SubscribedDataSet.ToDataType();
            }
            else
            {
                subscribedDataSet = null;
            }

            var variable = new DataSetReaderDataType()
            {
                DataSetFieldContentMask = DataSetFieldContentMask,
                DataSetMetaData = DataSetMetaData,
                DataSetReaderProperties = GetDataSetReaderProperties(includePersistOnlyData),
                DataSetWriterId = DataSetWriterId,
                Enabled = !Status.IsDisabled,
                HeaderLayoutUri = HeaderLayoutUri,
                KeyFrameCount = KeyFrameCount,
                SecurityKeyServices = (EndpointDescriptionCollection)SecurityKeyServices,
                MessageReceiveTimeout = MessageReceiveTimeout,
                MessageSettings = MessageSettings?.ToDataType(),
                Name = Name,
                PublisherId = new Variant(PublisherId, (TypeInfo)null),
                SecurityGroupId = SecurityGroupId,
                SecurityMode = SecurityMode ?? MessageSecurityMode.None,
                SubscribedDataSet = subscribedDataSet,
                TransportSettings = TransportSettings?.ToDataType(),
                WriterGroupId = WriterGroupId,
            };

            return variable;
        }

        /// <summary>
        /// Starts from DataSetReaderProperties and appends the two persist-only entries under the
        /// keys ExtractDataSetReaderProperties looks for.
        /// </summary>
        private KeyValuePairCollection GetDataSetReaderProperties(bool includePersistOnlyData)
        {
            var ret = new KeyValuePairCollection(DataSetReaderProperties);

            if (includePersistOnlyData)
            {
                ret.Add(new KeyValuePair() { Key = s_rolePermissionName, Value = m_roleIds });
                ret.Add(new KeyValuePair() { Key = s_preferredLocalesName, Value = m_preferredLocales });
            }

            return ret;
        }

        /// <summary>
        /// Splits the configuration properties into ordinary pairs and the two persist-only values.
        /// A namespace-0 key whose name starts with the prefix is dropped even if it is not a known
        /// name or its value has another type. Example: "Site", "persistonly-PreferredLocales"
        /// holding ["en"] and "persistonly-Other" give a result of only "Site", propLocales ["en"]
        /// and an empty propRoles. If a known key repeats, the later one wins.
        /// </summary>
        private static KeyValuePair[] ExtractDataSetReaderProperties(
            DataSetReaderDataType configuration,
            out string[] propLocales,
            out NodeId[] propRoles)
        {
            var ret = new List<KeyValuePair>();
            // Defaults are empty arrays rather than null, so the callers' fallbacks store an empty
            // array when an argument is null.
            propRoles = Array.Empty<NodeId>();
            propLocales = Array.Empty<string>();

            if (configuration.DataSetReaderProperties != null)
            {
                foreach (var v in configuration.DataSetReaderProperties)
                {
                    if (v.Key.NamespaceIndex == 0 && v.Key.Name.StartsWith("persistonly-"))
                    {
                        if (v.Key == s_preferredLocalesName && v.Value.Value is IEnumerable<string> locales)
                        {
                            propLocales = locales.ToArray();
                            continue;
                        }

                        if (v.Key == s_rolePermissionName && v.Value.Value is IEnumerable<NodeId> roles)
                        {
                            propRoles = roles.ToArray();
                            continue;
                        }

                        continue;
                    }

                    ret.Add(v);
                }
            }

            return ret.ToArray();
        }

        #region IDisposable Members

        /// <summary>
        /// Stops the reader and releases its resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes the poster, disables the status and then disposes the runtime reader.
            // ReaderGroup is left as it is.
            m_synchronizationContext.Dispose();
            Status.Disable();
            DisposeDataSetReader();
        }

        #endregion
        #region Public Properties

        /// <summary>
        /// Selects the field content that is contained in the received DataSetMessages.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataSetFieldContentMask DataSetFieldContentMask
        {
            get => m_DataSetFieldContentMask;

            // Setting any of these properties alone does not re-create the runtime reader. Only a
            // ReaderGroup change or Update does that.
            set => SetField(ref m_DataSetFieldContentMask, value);
        }

        /// <summary>
        /// The meta data of the DataSet that is received.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataSetMetaDataType DataSetMetaData
        {
            get => m_DataSetMetaData;

            set => SetField(ref m_DataSetMetaData, value);
        }

        /// <summary>
        /// DataSetReaderProperties All properties are persisted with DataSetReader but do not have any impact
        /// on the configuration or runtime behavior of the PubSub communication.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public KeyValuePair[] DataSetReaderProperties
        {
            get => m_DataSetReaderProperties;

            set => SetField(ref m_DataSetReaderProperties, value);
        }

        /// <summary>
        /// The identifier of the DataSetWriter whose messages are received.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ushort DataSetWriterId
        {
            get => m_DataSetWriterId;

            set => SetField(ref m_DataSetWriterId, value);
        }

        /// <summary>
        /// The diagnostics of the DataSetReader.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PubSubDiagnosticsDataSetReaderModel Diagnostics { get; set; }

        /// <summary>
        /// The URI of the header layout.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string HeaderLayoutUri
        {
            get => m_HeaderLayoutUri;

            set => SetField(ref m_HeaderLayoutUri, value);
        }

        /// <summary>
        /// The number of messages between key frames.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public uint KeyFrameCount
        {
            get => m_KeyFrameCount;

            set => SetField(ref m_KeyFrameCount, value);
        }

        /// <summary>
        /// The time in milliseconds after which a missing message is detected.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public double MessageReceiveTimeout
        {
            get => m_MessageReceiveTimeout;

            set => SetField(ref m_MessageReceiveTimeout, value);
        }

        /// <summary>
        /// The message mapping specific settings.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataSetReaderMessageModel MessageSettings { get; set; }

        /// <summary>
        /// The identifier of the publisher whose messages are received.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public object PublisherId
        {
            // Holds the raw value taken from the configuration Variant, not the Variant itself.
            get => m_PublisherId;

            set => SetField(ref m_PublisherId, value);
        }

        /// <summary>
        /// The identifier of the security group.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string SecurityGroupId
        {
            get => m_SecurityGroupId;

            set => SetField(ref m_SecurityGroupId, value);
        }

        /// <summary>
        /// The endpoints of the security key services.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public EndpointDescription[] SecurityKeyServices
        {
            get => m_SecurityKeyServices;

            set => SetField(ref m_SecurityKeyServices, value);
        }

        /// <summary>
        /// The security mode of the received messages.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public MessageSecurityMode? SecurityMode
        {
            // May be null here; ToDataType writes None in that case.
            get => m_SecurityMode;

            set => SetField(ref m_SecurityMode, value);
        }

        /// <summary>
        /// The status of the DataSetReader.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PubSubStatusModel Status { get; set; }

        /// <summary>
        /// The target of the received DataSet.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public SubscribedDataSetModel SubscribedDataSet { get; set; }

        /// <summary>
        /// The transport protocol specific settings.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataSetReaderTransportModel TransportSettings { get; set; }

        /// <summary>
        /// The identifier of the WriterGroup whose messages are received.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ushort WriterGroupId
        {
            get => m_WriterGroupId;

            set => SetField(ref m_WriterGroupId, value);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Creates a new empty instance of the object.
        /// </summary>
        public DataSetReaderModel() : this(null, null)
        {
        }

        /// <summary>
        /// A Constructor used specifically when creating new instances.
        /// </summary>
        /// <param name="template"></param>
        public DataSetReaderModel(DataSetReaderModel template, DummyArgument dummy = null) : base((BaseObjectModel)template)
        {
            // Without a template, only a fresh status and an empty subscribed data set model are
            // created. There is no runtime reader, no diagnostics and no poster.
            if (template == null)
            {
                Status = new PubSubStatusModel();
                SubscribedDataSet = new SubscribedDataSetModel();
                return;
            }

            DataSetFieldContentMask = template.DataSetFieldContentMask;
            // Reference-type values are cloned so the copy does not share them with the template.
            // Value types, PublisherId and SecurityMode are assigned directly.
            DataSetMetaData = (template.DataSetMetaData == null) ? null : template.DataSetMetaData.Clone() as DataSetMetaDataType;
            DataSetReaderProperties = (template.DataSetReaderProperties == null) ? null : template.DataSetReaderProperties.Clone() as KeyValuePair[];
            DataSetWriterId = template.DataSetWriterId;

            if (template.Diagnostics != null)
            {
                Diagnostics = new PubSubDiagnosticsDataSetReaderModel(template.Diagnostics);
            }

            HeaderLayoutUri = (template.HeaderLayoutUri == null) ? null : template.HeaderLayoutUri.Clone() as string;
            KeyFrameCount = template.KeyFrameCount;
            MessageReceiveTimeout = template.MessageReceiveTimeout;

            if (template.MessageSettings != null)
            {
                MessageSettings = new DataSetReaderMessageModel(template.MessageSettings);
            }

            PublisherId = template.PublisherId;

            if (template.SecurityGroupId != null)
            {
                SecurityGroupId = template.SecurityGroupId.Clone() as string;
            }

            if (template.SecurityKeyServices != null)
            {
                SecurityKeyServices = template.SecurityKeyServices.Clone() as EndpointDescription[];
            }

            if (template.SecurityMode != null)
            {
                SecurityMode = template.SecurityMode;
            }

            // Status and SubscribedDataSet are rebuilt from the template whether or not its values
            // are set. The other models are copied only when present.
            Status = new PubSubStatusModel(template.Status);
            SubscribedDataSet = new SubscribedDataSetModel(template.SubscribedDataSet);

            if (template.TransportSettings != null)
            {
                TransportSettings = new DataSetReaderTransportModel(template.TransportSettings);
            }

            WriterGroupId = template.WriterGroupId;
        }

        /// <summary>
        /// Get the dispatcher for the method.
        /// </summary>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            // The same dispatcher is returned whatever object and method ids are passed in.
            // DispatchMethod picks the method from the handle.
            return new CallMethodEventHandler(DispatchMethod);
        }

        /// <summary>
        /// Dispatches the method call.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="methodHandle">The handle identifying the method to call.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">The input argument results.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the method invocation as a status code.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // Uses the assigned callback interface first, then this object if a derived type
            // implements IDataSetReaderMethods. With neither, every call is refused with
            // BadUserAccessDenied.
            var methods = DataSetReaderMethods ?? this as IDataSetReaderMethods;

            if (methods == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            // Reads inputArguments[0] and [1] and writes outputArguments[0] without checking their
            // counts. A null first argument is passed as a null string, and the created instance
            // is output only on a good status.
            if (methodHandle.MethodDeclarationId == MethodIds.DataSetReaderType_CreateDataSetMirror)
            {
                var returnStatusCode = methods.CreateDataSetMirror(
                    context,
                    this,
                    (inputArguments[0].IsNull) ? null : inputArguments[0].ToString(),
                    inputArguments[1].GetValue<RolePermissionType[]>(null),
                    out var subscribedDataSetInstance);

                if (returnStatusCode.IsGood())
                {
                    outputArguments[0] = new Variant(subscribedDataSetInstance);
                }

                return returnStatusCode;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.DataSetReaderType_CreateTargetVariables)
            {
                // A missing configuration version defaults to a new ConfigurationVersionDataType.
                // The per-target status list returned by the callback becomes the first output.
                var returnStatusCode = methods.CreateTargetVariables(
                    context,
                    this,
                    inputArguments[0].GetValue<ConfigurationVersionDataType>(new ConfigurationVersionDataType()),
                    inputArguments[1].GetValue<FieldTargetDataType[]>(default),
                    out var inputArgumentResultsValues);

                if (returnStatusCode.IsGood())
                {
                    outputArguments[0] = new Variant((IEnumerable<StatusCode>)inputArgumentResultsValues);
                }

                return returnStatusCode;
            }

            // Any other method id is reported as BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// Gets or sets the callback interface.
        /// </summary>
        public IDataSetReaderMethods DataSetReaderMethods { get; set; }

        /// <summary>
        /// A sink that discards all received messages.
        /// </summary>
        private class DummySink : IDataSetMessageSink
        {
            public void Dispose()
            {
                // Nothing to do.
            }

            public void OnError(StatusCode error)
            {
                // Ignore.
            }

            /// <summary>
            /// Received messages are dropped without being recorded anywhere, as are errors and
            /// start and stop notices.
            /// </summary>
            public void OnNext(IList<DataSetMessage> messages)
            {
                // Ignore.
            }

            public void OnStart()
            {
                // Ignore.
            }

            public void OnStop()
            {
                // Ignore.
            }
        }

        #endregion
    }
}
