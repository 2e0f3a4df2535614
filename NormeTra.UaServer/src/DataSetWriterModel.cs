using System;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A data set writer of a writer group: it subscribes to its published data set while it is
    /// enabled and keeps its message and transport settings.
    /// </summary>
    [UaTypeDefinition(NodeId = ObjectTypes.DataSetWriterType, NamespaceUri = Namespaces.OpcUa)]
    public class DataSetWriterModel : BaseObjectModel, IDisposable
    {
        #region Constructors
        /// <summary>
        /// Creates the writer from its configuration.
        /// </summary>
        internal DataSetWriterModel(
            IWriterGroup writerGroup,
            DataSetWriterDataType configuration,
            IPublishedDataSet dataSet,
            string[] preferredLocales,
            NodeId[] roles,
            object state)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            if (dataSet == null) throw new ArgumentNullException(nameof(dataSet));

            m_dataSet = dataSet;
            m_preferredLocales = preferredLocales;
            m_roles = roles;

            Name = configuration.Name;
            StateObject = state;
            DataSetWriterId = configuration.DataSetWriterId;
            DataSetFieldContentMask = configuration.DataSetFieldContentMask;
            KeyFrameCount = configuration.KeyFrameCount;
            DataSetWriterProperties = configuration.DataSetWriterProperties?.ToArray();
            MessageSettings = CreateMessageSettings(configuration.MessageSettings);
            TransportSettings = CreateTransportSettings(configuration.TransportSettings);

            Status = new PubSubStatusModel();
            WriterGroup = writerGroup;
            Status.SetEnabled(configuration.Enabled);
            Status.PropertyChanged += (s, e) => UpdateSubscription();
            UpdateSubscription();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The name of the writer.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The node of the writer in the address space.
        /// </summary>
        public NodeId NodeId { get; set; }

        /// <summary>
        /// The object the creator of the writer passed along (returned when the writer is removed).
        /// </summary>
        public object StateObject { get; }

        /// <summary>
        /// The name of the published data set the writer sends.
        /// </summary>
        public string PublishedDataSetName => m_dataSet.Name;

        /// <summary>
        /// The writer group transport the writer belongs to.
        /// </summary>
        public IWriterGroup WriterGroup
        {
            get { return m_writerGroup; }
            set { SetField(ref m_writerGroup, value); }
        }

        /// <summary>
        /// The id of the writer in its group.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ushort DataSetWriterId { get; private set; }

        /// <summary>
        /// Which field information the messages carry.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DataSetFieldContentMask DataSetFieldContentMask { get; private set; }

        /// <summary>
        /// Every how many messages a key frame is sent.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint KeyFrameCount { get; private set; }

        /// <summary>
        /// The properties of the writer.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public NormeTra.UaBase.KeyValuePair[] DataSetWriterProperties { get; private set; }

        /// <summary>
        /// The message settings.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DataSetWriterMessageModel MessageSettings { get; private set; }

        /// <summary>
        /// The transport settings.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DataSetWriterTransportModel TransportSettings { get; private set; }

        /// <summary>
        /// The PubSub state of the writer.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public PubSubStatusModel Status { get; private set; }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Marks the writer as being configured (a configuration change is in progress).
        /// </summary>
        internal void EnterConfiguringState()
        {
            Status.IsConfiguring = true;
        }

        /// <summary>
        /// Ends the configuration of the writer.
        /// </summary>
        internal void LeaveConfiguringState()
        {
            Status.IsConfiguring = false;
        }

        /// <summary>
        /// Applies a changed configuration; BadRequestNotAllowed when the data set or the writer id
        /// changed, so the writer must be created again.
        /// </summary>
        internal StatusCode Update(DataSetWriterDataType configuration, string[] preferredLocales, NodeId[] roles)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));

            if (configuration.Name != null && configuration.Name != Name)
            {
                throw new InvalidOperationException("The name of a DataSetWriter cannot be changed.");
            }

            if (configuration.DataSetName != m_dataSet.Name || configuration.DataSetWriterId != DataSetWriterId)
            {
                return StatusCodes.BadRequestNotAllowed;
            }

            if (configuration.MessageSettings != null && MessageSettings != null)
            {
                StatusCode result = MessageSettings.Update(configuration.MessageSettings);

                if (StatusCode.IsBad(result))
                {
                    return result;
                }
            }
            else
            {
                MessageSettings = CreateMessageSettings(configuration.MessageSettings);
            }

            if (configuration.TransportSettings != null && TransportSettings != null)
            {
                StatusCode result = TransportSettings.Update(configuration.TransportSettings);

                if (StatusCode.IsBad(result))
                {
                    return result;
                }
            }
            else
            {
                TransportSettings = CreateTransportSettings(configuration.TransportSettings);
            }

            DataSetFieldContentMask = configuration.DataSetFieldContentMask;
            KeyFrameCount = configuration.KeyFrameCount;
            DataSetWriterProperties = configuration.DataSetWriterProperties?.ToArray();

            if (preferredLocales != null || roles != null)
            {
                m_preferredLocales = preferredLocales ?? m_preferredLocales;
                m_roles = roles ?? m_roles;
                RestartSubscription();
            }

            Status.SetEnabled(configuration.Enabled);
            return StatusCodes.Good;
        }

        /// <summary>
        /// Returns the configuration of the writer.
        /// </summary>
        internal DataSetWriterDataType ToDataType(bool includePersistOnlyData)
        {
            return new DataSetWriterDataType()
            {
                Name = Name,
                Enabled = !Status.IsDisabled,
                DataSetWriterId = DataSetWriterId,
                DataSetFieldContentMask = DataSetFieldContentMask,
                KeyFrameCount = KeyFrameCount,
                DataSetName = m_dataSet.Name,
                DataSetWriterProperties = (DataSetWriterProperties != null) ? new KeyValuePairCollection(DataSetWriterProperties) : null,
                MessageSettings = MessageSettings?.ToDataType(),
                TransportSettings = TransportSettings?.ToDataType()
            };
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Ends the subscription to the data set and the status handling.
        /// </summary>
        public void Dispose()
        {
            lock (m_lock)
            {
                m_disposed = true;
                m_source?.Dispose();
                m_source = null;
            }

            Status.Dispose();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Subscribes to the data set while the writer and its group are enabled and unsubscribes otherwise.
        /// </summary>
        private void UpdateSubscription()
        {
            lock (m_lock)
            {
                bool active = !m_disposed && !Status.IsDisabled && Status.IsParentEnabled;

                if (active && m_source == null)
                {
                    m_source = m_dataSet.Subscribe(KeyFrameCount, 0, m_preferredLocales, m_roles);
                }
                else if (!active && m_source != null)
                {
                    m_source.Dispose();
                    m_source = null;
                }
            }
        }

        private void RestartSubscription()
        {
            lock (m_lock)
            {
                m_source?.Dispose();
                m_source = null;
            }

            UpdateSubscription();
        }

        private static DataSetWriterMessageModel CreateMessageSettings(DataSetWriterMessageDataType settings)
        {
            return settings switch
            {
                JsonDataSetWriterMessageDataType v => new JsonDataSetWriterMessageModel(v),
                UadpDataSetWriterMessageDataType v => new UadpDataSetWriterMessageModel(v),
                _ => null
            };
        }

        private static DataSetWriterTransportModel CreateTransportSettings(DataSetWriterTransportDataType settings)
        {
            return settings switch
            {
                BrokerDataSetWriterTransportDataType v => new BrokerDataSetWriterTransportModel(v),
                _ => null
            };
        }
        #endregion

        #region Private Fields
        private readonly object m_lock = new object();
        private readonly IPublishedDataSet m_dataSet;
        private IWriterGroup m_writerGroup;
        private string[] m_preferredLocales;
        private NodeId[] m_roles;
        private IDataSetMessageSource m_source;
        private bool m_disposed;
        #endregion
    }
}
