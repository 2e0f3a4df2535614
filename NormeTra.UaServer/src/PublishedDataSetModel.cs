using System;
using System.Collections.Generic;
using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region PublishedDataSetModel Class
    /// <summary>
    /// A published data set: its name, folder, metadata and source. Writers subscribe to it; each
    /// subscription monitors the source in the server's address space.
    /// </summary>
    [UaTypeDefinition(NodeId = ObjectTypes.PublishedDataSetType, NamespaceUri = Namespaces.OpcUa)]
    public abstract class PublishedDataSetModel : BaseObjectModel, IPublishedDataSet
    {
        #region Constructors
        /// <summary>
        /// Initializes the model from its configuration.
        /// </summary>
        internal PublishedDataSetModel(IPubSubVariableService variableService, PublishedDataSetDataType dataSet)
        {
            if (dataSet == null) throw new ArgumentNullException(nameof(dataSet));

            m_variableService = variableService;
            m_sources = new List<DataSetMessageSource>();
            Name = dataSet.Name;
            DataSetFolder = (dataSet.DataSetFolder != null) ? dataSet.DataSetFolder.ToArray() : new string[0];
            FullPath = DataSetFolder.Concat(new string[] { Name }).ToArray();
            DataSetMetaData = dataSet.DataSetMetaData;
            ExtensionFields = (dataSet.ExtensionFields != null) ? dataSet.ExtensionFields.ToArray() : null;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The name of the data set.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The node of the data set in the address space.
        /// </summary>
        public NodeId NodeId { get; set; }

        /// <summary>
        /// The folders the data set lies in, followed by its name.
        /// </summary>
        public string[] FullPath { get; }

        /// <summary>
        /// The folders the data set lies in.
        /// </summary>
        public string[] DataSetFolder { get; }

        /// <summary>
        /// The metadata (fields) of the data set.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public DataSetMetaDataType DataSetMetaData
        {
            get { return m_dataSetMetaData; }
            protected set { SetField(ref m_dataSetMetaData, value); }
        }

        /// <summary>
        /// The extension fields of the data set.
        /// </summary>
        public NormeTra.UaBase.KeyValuePair[] ExtensionFields { get; private set; }

        /// <summary>
        /// True while at least one writer is subscribed to the data set.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                lock (m_sources)
                {
                    return m_sources.Count > 0;
                }
            }
        }

        /// <summary>
        /// The service the subscriptions use to monitor the address space.
        /// </summary>
        internal IPubSubVariableService VariableService => m_variableService;
        #endregion

        #region Public Methods
        /// <summary>
        /// Applies a changed configuration; BadRequestNotAllowed when the source or metadata changed,
        /// so the data set must be created again.
        /// </summary>
        public StatusCode Update(PublishedDataSetDataType dataSet)
        {
            if (dataSet == null) throw new ArgumentNullException(nameof(dataSet));

            if (dataSet.Name != null && dataSet.Name != Name)
            {
                throw new InvalidOperationException("The name of a PublishedDataSet cannot be changed.");
            }

            if (!TypeUtils.IsEqual(dataSet.DataSetMetaData, DataSetMetaData) || !IsSameSource(dataSet.DataSetSource))
            {
                return StatusCodes.BadRequestNotAllowed;
            }

            ExtensionFields = (dataSet.ExtensionFields != null) ? dataSet.ExtensionFields.ToArray() : null;
            return StatusCodes.Good;
        }

        /// <summary>
        /// Ends all subscriptions to the data set.
        /// </summary>
        public void Release()
        {
            List<DataSetMessageSource> sources;

            lock (m_sources)
            {
                sources = new List<DataSetMessageSource>(m_sources);
                m_sources.Clear();
            }

            foreach (DataSetMessageSource source in sources)
            {
                source.Dispose();
            }
        }

        /// <summary>
        /// Returns the configuration of the data set.
        /// </summary>
        public PublishedDataSetDataType ToDataType()
        {
            return new PublishedDataSetDataType()
            {
                Name = Name,
                DataSetFolder = new StringCollection(DataSetFolder),
                DataSetMetaData = DataSetMetaData,
                ExtensionFields = (ExtensionFields != null) ? new KeyValuePairCollection(ExtensionFields) : null,
                DataSetSource = GetSource()
            };
        }

        /// <summary>
        /// Subscribes a writer to the data set; disposing the result ends the subscription.
        /// </summary>
        public IDataSetMessageSource Subscribe(uint keyFrameCount, uint startSequenceNumber, string[] preferredLocales, NodeId[] roles)
        {
            DataSetMessageSource source = new DataSetMessageSource(this);

            lock (m_sources)
            {
                m_sources.Add(source);
            }

            source.Monitor = StartMonitoring(source, preferredLocales, roles);
            return source;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// The source part of the configuration.
        /// </summary>
        protected abstract PublishedDataSetSourceDataType GetSource();

        /// <summary>
        /// True if the source of a new configuration equals the current one.
        /// </summary>
        protected virtual bool IsSameSource(PublishedDataSetSourceDataType source)
        {
            return TypeUtils.IsEqual(source, GetSource());
        }

        /// <summary>
        /// Starts monitoring the source for a subscription; the result stops it.
        /// </summary>
        internal abstract IDisposable StartMonitoring(DataSetMessageSource source, string[] preferredLocales, NodeId[] roles);

        internal void Unsubscribe(DataSetMessageSource source)
        {
            lock (m_sources)
            {
                m_sources.Remove(source);
            }
        }
        #endregion

        #region Private Fields
        private readonly IPubSubVariableService m_variableService;
        private readonly List<DataSetMessageSource> m_sources;
        private DataSetMetaDataType m_dataSetMetaData;
        #endregion
    }
    #endregion

    #region PublishedDataItemsModel Class
    /// <summary>
    /// A data set whose fields are variables of the address space.
    /// </summary>
    [UaTypeDefinition(NodeId = ObjectTypes.PublishedDataItemsType, NamespaceUri = Namespaces.OpcUa)]
    public class PublishedDataItemsModel : PublishedDataSetModel
    {
        /// <summary>
        /// Initializes the model from its configuration.
        /// </summary>
        internal PublishedDataItemsModel(IPubSubVariableService variableService, PublishedDataSetDataType dataSet, PublishedDataItemsDataType source)
            : base(variableService, dataSet)
        {
            m_publishedData = (source != null && source.PublishedData != null) ? source.PublishedData.ToArray() : new PublishedVariableDataType[0];
        }

        /// <summary>
        /// The published variables.
        /// </summary>
        public PublishedVariableDataType[] PublishedData => m_publishedData;

        /// <inheritdoc/>
        protected override PublishedDataSetSourceDataType GetSource()
        {
            return new PublishedDataItemsDataType() { PublishedData = new PublishedVariableDataTypeCollection(m_publishedData) };
        }

        /// <inheritdoc/>
        internal override IDisposable StartMonitoring(DataSetMessageSource source, string[] preferredLocales, NodeId[] roles)
        {
            if (VariableService == null)
            {
                return null;
            }

            source.SetFieldCount(m_publishedData.Length);
            return VariableService.MonitorDataItems(m_publishedData, preferredLocales, roles, source.OnDataChange);
        }

        private readonly PublishedVariableDataType[] m_publishedData;
    }
    #endregion

    #region PublishedEventsModel Class
    /// <summary>
    /// A data set whose messages are the events of a notifier.
    /// </summary>
    [UaTypeDefinition(NodeId = ObjectTypes.PublishedEventsType, NamespaceUri = Namespaces.OpcUa)]
    public class PublishedEventsModel : PublishedDataSetModel
    {
        /// <summary>
        /// Initializes the model from its configuration.
        /// </summary>
        internal PublishedEventsModel(IPubSubVariableService variableService, PublishedDataSetDataType dataSet, PublishedEventsDataType source)
            : base(variableService, dataSet)
        {
            if (source == null) throw new ArgumentNullException(nameof(source));

            EventNotifier = source.EventNotifier;
            SelectedFields = (source.SelectedFields != null) ? source.SelectedFields.ToArray() : new SimpleAttributeOperand[0];
            Filter = source.Filter;
        }

        /// <summary>
        /// The notifier whose events are published.
        /// </summary>
        public NodeId EventNotifier { get; }

        /// <summary>
        /// The event fields published.
        /// </summary>
        public SimpleAttributeOperand[] SelectedFields { get; }

        /// <summary>
        /// The filter the events must pass.
        /// </summary>
        public ContentFilter Filter { get; }

        /// <inheritdoc/>
        protected override PublishedDataSetSourceDataType GetSource()
        {
            return new PublishedEventsDataType()
            {
                EventNotifier = EventNotifier,
                SelectedFields = new SimpleAttributeOperandCollection(SelectedFields),
                Filter = Filter
            };
        }

        /// <inheritdoc/>
        internal override IDisposable StartMonitoring(DataSetMessageSource source, string[] preferredLocales, NodeId[] roles)
        {
            if (VariableService == null)
            {
                return null;
            }

            return VariableService.MonitorEvents(EventNotifier, Filter, SelectedFields, preferredLocales, roles, source.OnEvent);
        }
    }
    #endregion

    #region DataSetMessageSource Class
    /// <summary>
    /// A writer's subscription to a published data set: keeps the latest field values and the
    /// events not yet taken by the writer's transport.
    /// </summary>
    internal class DataSetMessageSource : IDataSetMessageSource
    {
        public DataSetMessageSource(PublishedDataSetModel dataSet)
        {
            m_dataSet = dataSet;
            m_fields = new DataValue[0];
            m_changed = new bool[0];
            m_events = new Queue<Variant[]>();
        }

        /// <summary>
        /// Stops the monitoring when the subscription ends.
        /// </summary>
        public IDisposable Monitor { get; set; }

        public void SetFieldCount(int count)
        {
            lock (m_lock)
            {
                m_fields = new DataValue[count];
                m_changed = new bool[count];
            }
        }

        /// <summary>
        /// Called with the new value of a published variable.
        /// </summary>
        public void OnDataChange(int index, DataValue value)
        {
            lock (m_lock)
            {
                if (index >= 0 && index < m_fields.Length)
                {
                    m_fields[index] = value;
                    m_changed[index] = true;
                }
            }
        }

        /// <summary>
        /// Called with the selected fields of an event of the notifier.
        /// </summary>
        public void OnEvent(Variant[] fields)
        {
            lock (m_lock)
            {
                m_events.Enqueue(fields);
            }
        }

        public void Dispose()
        {
            IDisposable monitor = Monitor;
            Monitor = null;

            if (monitor != null)
            {
                monitor.Dispose();
            }

            m_dataSet.Unsubscribe(this);
        }

        private readonly object m_lock = new object();
        private readonly PublishedDataSetModel m_dataSet;
        private readonly Queue<Variant[]> m_events;
        private DataValue[] m_fields;
        private bool[] m_changed;
    }
    #endregion
}
