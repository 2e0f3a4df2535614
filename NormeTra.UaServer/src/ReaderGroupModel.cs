/*
 * Models a reader group in the server's address space. It owns the group's dataset readers, keeps
 * one runtime reader group obtained from the connection, and mirrors that group's diagnostics
 * counters. The runtime group is rebuilt at construction, on Update and when Connection is set
 * again. Each rebuild pushes the new group to every reader, and changes to the reduced state push
 * a parent-enabled flag to them. Adding and removing readers raises CollectionChanged.
 * DispatchMethod routes the AddDataSetReader and RemoveDataSetReader method calls to a handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region ReaderGroupModel Class
    /// <summary>
    /// [DocLoc.LinkId={F41E82EC-AF17-9ABE-BC24-14815A2A228B}]
    /// </summary>
    [UaTypeDefinition(NodeId = 17999, NamespaceUri = "http://opcfoundation.org/UA/")]
    [UaAutoNodeVersion]
    public class ReaderGroupModel : PubSubGroupModel, INotifyCollectionChanged, IEnumerable<DataSetReaderModel>, IDisposable, IMethodDispatcher
    {
        #region Fields
        /// <summary>
        /// Diagnostics updates are posted through this poster; it is the first thing disposed in
        /// Dispose.
        /// </summary>
        private readonly SynchronizationContextPoster m_synchronizationContext;
        private readonly IDataSetLocator m_locator;
        private readonly IPubSubVariableService m_variableService;
        private readonly MessageContext m_messageContext;
        /// <summary>
        /// The current runtime group. It is null until CreateReaderGroup runs and again after
        /// DisposeReaderGroup. Readers are given this same reference.
        /// </summary>
        private IReaderGroup m_readerGroup;
        /// <summary>
        /// Kept in insertion order; AddReader keeps names unique within the list.
        /// </summary>
        private readonly List<DataSetReaderModel> m_readers = new List<DataSetReaderModel>();
        #endregion

        #region Constructors
        /// <summary>
        /// Connection and configuration go to the base class first. The remaining three
        /// dependencies are required and throw ArgumentNullException when missing.
        /// </summary>
        internal ReaderGroupModel(
            IPubSubConnection connection,
            ReaderGroupDataType configuration,
            MessageContext messageContext,
            IDataSetLocator locator,
            IPubSubVariableService variableService)
            : base(connection, configuration)
        {
            if (messageContext is null)
            {
                throw new ArgumentNullException(nameof(messageContext));
            }

            if (locator is null)
            {
                throw new ArgumentNullException(nameof(locator));
            }

            if (variableService is null)
            {
                throw new ArgumentNullException(nameof(variableService));
            }

            m_synchronizationContext = SynchronizationContextPoster.Create();

            m_locator = locator;
            m_variableService = variableService;
            m_messageContext = messageContext;

            // The invalid-message and decryption-error counters are created explicitly here, so
            // the diagnostics handler can set their raw values.
            Diagnostics = new PubSubDiagnosticsReaderGroupModel
            {
                Counters = { ReceivedInvalidNetworkMessages = new PubSubDiagnosticsCounterModel(), DecryptionErrors = new PubSubDiagnosticsCounterModel() },
            };

            // Each change of ReducedState recomputes the parent-enabled flag for every reader.
            Status.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Status.ReducedState))
                {
                    PropagateState();
                }
            };

            // Connection is assigned before the PropertyChanged handler below is attached, so this
            // assignment does not trigger a rebuild. The explicit CreateReaderGroup call that
            // follows depends on Connection already being set.
            Connection = connection;

            Status.SetEnabled(configuration.Enabled);

            CreateReaderGroup();

            // Once IsConfiguring is false, later changes to Connection rebuild or drop the runtime
            // group through the handler below.
            Status.IsConfiguring = false;

            PropertyChanged += (s, e) =>
            {
                // A new non-null Connection recreates the runtime group, while null disposes it
                // and leaves m_readerGroup null.
                if (e.PropertyName == nameof(Connection) && !Status.IsConfiguring)
                {
                    if (Connection != null)
                    {
                        CreateReaderGroup();
                    }
                    else
                    {
                        DisposeReaderGroup();
                    }
                }
            };
        }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Rejects a null configuration, requires a Connection, and refuses a different name (a
        /// null name keeps the current one). A bad code from the base update is returned before the
        /// enabled state or runtime group change. Exceptions thrown while rebuilding are returned
        /// as a StatusCode rather than thrown.
        /// </summary>
        internal StatusCode Update(ReaderGroupDataType configuration)
        {
            if (configuration == null) { throw new ArgumentNullException(nameof(configuration)); }

            if (Connection == null) { throw new InvalidOperationException("The Connection needs to be set before update."); }

            if (configuration.Name != null && configuration.Name != Name) { throw new InvalidOperationException("The name of the WriterGroup cannot be changed."); }

            var code = base.Update(configuration);

            if (code.IsBad())
            {
                return code;
            }

            Status.SetEnabled(configuration.Enabled);

            try
            {
                CreateReaderGroup();

                return StatusCodes.Good;
            }
            catch (Exception e)
            {
                return new StatusCode(e);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Disposing first keeps at most one runtime group alive. The message context is copied
        /// from the shared one, with MaxMessageSize taken from MaxNetworkMessageSize; for example,
        /// 1500 caps messages at 1500.
        /// </summary>
        private void CreateReaderGroup()
        {
            DisposeReaderGroup();

            var messageContext = new MessageContext(m_messageContext)
            {
                MaxMessageSize = (int)MaxNetworkMessageSize,
            };

            var readerGroup = Connection.CreateReaderGroup(messageContext, SecurityGroupId, SecurityMode);

            // Subscribes before storing the group; DisposeReaderGroup removes this same handler
            // before disposing.
            readerGroup.DiagnosticsUpdated += ReaderGroup_DiagnosticsUpdated;

            m_readerGroup = readerGroup;

            // Readers receive the new group before Status.PubSubElement points at it.
            PropagateReaderGroup();

            Status.PubSubElement = readerGroup;
        }

        private void DisposeReaderGroup()
        {
            // Does nothing when there is no runtime group, so it can be called repeatedly.
            if (m_readerGroup != null)
            {
                m_readerGroup.DiagnosticsUpdated -= ReaderGroup_DiagnosticsUpdated;

                m_readerGroup.Dispose();
                m_readerGroup = null;

                Status.PubSubElement = null;
            }
        }

        /// <summary>
        /// The counter updates run through the captured synchronization context, not directly in
        /// the event. Raw values are copied first, and the totals are recomputed after them.
        /// </summary>
        private void ReaderGroup_DiagnosticsUpdated(object sender, ReaderGroupDiagnosticsEventArgs e)
        {
            m_synchronizationContext.Post(_ =>
            {
                Diagnostics.Counters.DecryptionErrors.SetRawCounterValue(e.DecryptionErrorsCounter);
                Diagnostics.Counters.ReceivedInvalidNetworkMessages.SetRawCounterValue(e.ReceivedInvalidNetworkMessagesCounter);
                Diagnostics.Counters.ReceivedNetworkMessages.SetRawCounterValue(e.ReceivedNetworkMessagesCounter);

                Diagnostics.UpdateTotalCounters();
            }, null);
        }

        private void PropagateReaderGroup()
        {
            foreach (var dataSetReader in m_readers)
            {
                dataSetReader.ReaderGroup = m_readerGroup;
            }
        }

        /// <summary>
        /// Only ReducedPubSubState.Enabled yields true; every other state marks readers as having a
        /// disabled parent.
        /// </summary>
        private void PropagateState()
        {
            var isParentEnabled = Status.ReducedState == ReducedPubSubState.Enabled;

            foreach (var dataSetReader in m_readers)
            {
                dataSetReader.Status.IsParentEnabled = isParentEnabled;
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Readers are serialized in list order with the same persist-only flag. Enabled is the
        /// inverse of IsDisabled. Message and transport settings become null when their models are
        /// absent.
        /// </summary>
        internal ReaderGroupDataType ToDataType(bool includePersistOnlyData)
        {
            var result = new ReaderGroupDataType
            {
                DataSetReaders = new DataSetReaderDataTypeCollection(m_readers.Select(w => w.ToDataType(includePersistOnlyData))),

                Enabled = !Status.IsDisabled,
                GroupProperties = GroupProperties,
                MaxNetworkMessageSize = MaxNetworkMessageSize,
                Name = Name,
                SecurityGroupId = SecurityGroupId,
                SecurityKeyServices = SecurityKeyServices,
                SecurityMode = SecurityMode,
                MessageSettings = MessageSettings?.ToDataType(),
                TransportSettings = TransportSettings?.ToDataType(),
            };

            return result;
        }
        #endregion

        #region INotifyCollectionChanged Members
        /// <summary cref="INotifyCollectionChanged.CollectionChanged" />
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        #region IEnumerable Methods
        /// <summary cref="IEnumerable.GetEnumerator" />
        public IEnumerator<DataSetReaderModel> GetEnumerator()
        {
            return m_readers.GetEnumerator();
        }

        /// <summary cref="IEnumerable.GetEnumerator" />
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_readers.GetEnumerator();
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Removes the first reader with that name and returns false when none matches.
        /// </summary>
        internal bool RemoveReader(string name)
        {
            var reader = m_readers.FirstOrDefault(w => w.Name == name);
            if (reader != null)
            {
                RemoveReader(reader);
                return true;
            }
            return false;
        }

        /// <summary>
        /// CollectionChanged fires only if the reader was in the list, but the reader is disposed
        /// either way.
        /// </summary>
        private void RemoveReader(DataSetReaderModel reader)
        {
            if (m_readers.Remove(reader))
            {
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, reader));
            }

            reader.Dispose();
        }

        /// <inheritdoc cref="ServerPubSubManager.AddReaderGroup"/>
        internal bool IsMatch(ReaderGroupDataType group)
        {
            // Two groups match when their security mode, key services, maximum message size and
            // converted transport and message settings are equal. Their security group ids must be
            // equal or both null or empty: null against an empty string still matches.
            return SecurityMode == group.SecurityMode &&
                ((string.IsNullOrEmpty(SecurityGroupId) && string.IsNullOrEmpty(group.SecurityGroupId)) || SecurityGroupId == group.SecurityGroupId) &&
                TypeUtils.IsEqual(SecurityKeyServices, group.SecurityKeyServices) &&
                MaxNetworkMessageSize == group.MaxNetworkMessageSize &&
                TypeUtils.IsEqual(TransportSettings?.ToDataType(), group.TransportSettings) &&
                TypeUtils.IsEqual(MessageSettings?.ToDataType(), group.MessageSettings);
        }

        /// <summary>
        /// A duplicate name yields BadBrowseNameDuplicated and null, and nothing is added.
        /// Otherwise the reader is created, added and returned with Good.
        /// </summary>
        internal DataSetReaderModel AddReader(DataSetReaderDataType configuration, string[] preferredLocales, NodeId[] roles, out StatusCode code)
        {
            if (m_readers.Any(w => w.Name == configuration.Name))
            {
                code = StatusCodes.BadBrowseNameDuplicated;
                return null;
            }

            // A dataset is looked up by name only for a standalone subscribed-dataset reference;
            // any other kind passes a null dataset to the reader.
            var dataSet = (configuration.SubscribedDataSet as StandaloneSubscribedDataSetRefDataType) is StandaloneSubscribedDataSetRefDataType standalone
                    ? m_locator.FindSubscribedDataSet(standalone.DataSetName)
                    : null;

            // The reader is built with the current runtime group, which is null while no
            // Connection is set.
            var reader = new DataSetReaderModel(m_readerGroup, configuration, dataSet, m_variableService, preferredLocales, roles);
            AddDataSetReader(reader);

            code = StatusCodes.Good;

            return reader;
        }

        /// <summary>
        /// After adding and notifying, the reader gets the current runtime group and parent-enabled
        /// flag, the same values PropagateReaderGroup and PropagateState would set.
        /// </summary>
        private void AddDataSetReader(DataSetReaderModel reader)
        {
            m_readers.Add(reader);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, reader));

            reader.ReaderGroup = m_readerGroup;

            reader.Status.IsParentEnabled = Status.ReducedState == ReducedPubSubState.Enabled;
        }

        /// <summary>
        /// Returns the first reader with that name, or null.
        /// </summary>
        internal DataSetReaderModel FindReader(string name)
        {
            return m_readers.FirstOrDefault(item => item.Name == name);
        }
        #endregion

        #region IDisposable Methods
        /// <summary cref="IDisposable.Dispose" />
        public void Dispose()
        {
            // The order is the poster, then status, then each reader, then emptying the list, and
            // the runtime group last.
            m_synchronizationContext.Dispose();

            Status.Dispose();
            foreach (var reader in m_readers)
            {
                reader.Dispose();
            }

            m_readers.Clear();
            DisposeReaderGroup();
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the Object Type with its default values.
        /// </summary>
        public ReaderGroupModel()
        : this(null) {}

        /// <summary>
        /// Initializes the Object Type as a according its template.
        /// </summary>
        public ReaderGroupModel(ReaderGroupModel template, DummyArgument dummy = null)
        : base(template)
        {
            // Only Diagnostics, MessageSettings and TransportSettings are rebuilt from the
            // template through their template constructors. The service fields stay unset, and the
            // reader list starts empty.
            if (template != null)
            {
                if (template.Diagnostics != null)
                {
                    Diagnostics = new PubSubDiagnosticsReaderGroupModel(template.Diagnostics);
                }

                if (template.MessageSettings != null)
                {
                    MessageSettings = new ReaderGroupMessageModel(template.MessageSettings);
                }

                if (template.TransportSettings != null)
                {
                    TransportSettings = new ReaderGroupTransportModel(template.TransportSettings);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Stores the Diagnostics sub-component of the ReaderGroup.
        /// </summary>
        /// <remarks>
        /// The diagnostics information for the Reader Group.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PubSubDiagnosticsReaderGroupModel Diagnostics { get; set; }

        /// <summary>
        /// Stores the MessageSettings sub-component of the ReaderGroup.
        /// </summary>
        /// <remarks>
        /// The Message specific configuration for a particular network protocol.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ReaderGroupMessageModel MessageSettings { get; set; }

        /// <summary>
        /// Stores the TransportSettings sub-component of the ReaderGroup.
        /// </summary>
        /// <remarks>
        /// The Transport specific configuration for a particular network protocol.
        /// </remarks>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public ReaderGroupTransportModel TransportSettings { get; set; }
        #endregion

        #region IMethodDispatcher Members
        /// <summary cref="IMethodDispatcher.GetMethodDispatcher" />
        public virtual CallMethodEventHandler GetMethodDispatcher(
            RequestContext context,
            NodeId objectId,
            NodeId methodId)
        {
            // The same dispatcher is returned for every object and method id; DispatchMethod
            // selects by method declaration id.
            return DispatchMethod;
        }

        /// <summary cref="IMethodDispatcher.DispatchMethod" />
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // An explicitly set ReaderGroupMethods takes precedence over the model itself
            // implementing the interface. With neither, every call returns BadUserAccessDenied.
            IReaderGroupMethods service = ReaderGroupMethods ?? this as IReaderGroupMethods;

            if (service == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.ReaderGroupType_AddDataSetReader)
            {
                // The first input argument is read as a DataSetReaderDataType, defaulting to an
                // empty one. The new reader's NodeId is written to the outputs only when the call
                // succeeds.
                var result = service.AddDataSetReader(
                    context,
                    this,
                    inputArguments[0].GetValue<DataSetReaderDataType>(new DataSetReaderDataType()),
                    out var dataSetReaderNodeId);

                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(dataSetReaderNodeId);
                }

                return result;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.ReaderGroupType_RemoveDataSetReader)
            {
                // The first input argument is converted to the NodeId of the reader to remove.
                var result = service.RemoveDataSetReader(
                    context,
                    this,
                    inputArguments[0].ToNodeId());

                return result;
            }

            // Any method id other than the two handled above yields BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// Gets or sets the handler for the methods of the ReaderGroup.
        /// </summary>
        public IReaderGroupMethods ReaderGroupMethods { get; set; }
        #endregion
    }
    #endregion
}
