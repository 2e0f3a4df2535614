#region Using Directives
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Collections.Generic;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer;
#endregion

#pragma warning disable 1591

namespace NormeTra.UaServer
{
    #region StandaloneSubscribedDataSetModel Class

    [UaTypeDefinition(NodeId = 23828u, NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class StandaloneSubscribedDataSetModel: BaseObjectModel, ISubscribedDataSet
    {
        /// <summary>
        /// Wraps the inner data set's sink so that disposing it marks the owning standalone data
        /// set as no longer connected. Calls that arrive after disposal are dropped instead of
        /// being forwarded.
        /// </summary>
        private class Sink : IDataSetMessageSink
        {
            public Sink(StandaloneSubscribedDataSetModel model, IDataSetMessageSink innerSink)
            {
                m_poster = SynchronizationContextPoster.Create();
                m_model = model;
                m_innerSink = innerSink;
            }
            
            public void Dispose()
            {
                m_innerSink.Dispose();
                m_innerSink.Dispose();

                // The flag is set before the reset is posted, so OnNext, OnError, OnStart and
                // OnStop calls that arrive from here on never reach the disposed inner sink.
                m_disposed = true;
                m_poster.Post((m) => { 
                    ((StandaloneSubscribedDataSetModel)m).IsConnected = false; 
                }, m_model);
                m_poster.Dispose();
            }
            
            public void OnError(StatusCode error)
            {
                if (!m_disposed)m_innerSink.OnError(error);
            }
            
            public void OnNext(IList<DataSetMessage> messages)
            {
                if (!m_disposed)m_innerSink.OnNext(messages);
            }
            
            public void OnStart()
            {
                if (!m_disposed)m_innerSink.OnStart();
            }

            public void OnStop()
            {
                if (!m_disposed) m_innerSink.OnStop();
            }

            private readonly SynchronizationContextPoster m_poster;
            private readonly StandaloneSubscribedDataSetModel m_model;
            private readonly IDataSetMessageSink m_innerSink;
            private bool m_disposed;
        }

        #region Public Properties
        [UaInstanceDeclaration(AttributeId = Attributes.NodeId, BrowseName = "SubscribedDataSet")]
            public NodeId NodeId { get; set; }
        

        public string Name { get; }
        
        
        /// <summary>
        /// Gets the variable service.
        /// </summary>
        /// <value>
        /// The variable service.
        /// </value>
        private protected IPubSubVariableService VariableService { get; }

        public string[] DataSetFolder { get; }

        /// <summary>
        /// Folder names followed by this data set's name. For example, folder {"A","B"} and name
        /// "X" give A, B, X, and a null folder gives just X. A new list is built on every call.
        /// </summary>
        public IEnumerable<string> FullPath
        {
            get
            {
                string[] ts = DataSetFolder;
                string item;
                List<string> list = ((ts != null) ? ts.ToList() : null) ?? new List<string>();
                item = this.Name;
                list.Add(item);
                return list;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="StandaloneSubscribedDataSetModel"/> class.
        /// </summary>
        /// <param name="variableService">The variable service.</param>
        /// <param name="configuration">The configuration.</param>
        /// <exception cref="StatusException">
        /// DataSetReader does not contain a SubscribedDataSet
        /// or
        /// Unknown SubscribedDataType {x}
        /// </exception>
        internal StandaloneSubscribedDataSetModel(IPubSubVariableService variableService, StandaloneSubscribedDataSetDataType configuration)
        {
            this.VariableService = variableService;
            var ts = configuration.DataSetFolder;
            List<string> folderList = (ts != null) ? ts.ToList() : null;

            (DataSetFolder) = (folderList != null) ? folderList.ToArray() : null;
            DataSetMetaData = configuration.DataSetMetaData;
            Name = configuration.Name;
            // CreateSubscribedDataSet throws for a null or unrecognised subscribed data set, so
            // construction fails rather than leaving SubscribedDataSet unset.
            SubscribedDataSet = CreateSubscribedDataSet(configuration.SubscribedDataSet, configuration.DataSetMetaData, variableService);
        }

        /// <summary>
        /// Maps the configuration subtype to its model: mirror configurations get a mirror model
        /// and target variable configurations get a target-variables model. The null test comes
        /// after both type tests because `as` on null yields null and both tests fall through.
        /// </summary>
        private static SubscribedDataSetModel CreateSubscribedDataSet(SubscribedDataSetDataType subscribedDataSet,
            DataSetMetaDataType metaData, IPubSubVariableService variableService)
        {
            var mirror = subscribedDataSet as SubscribedDataSetMirrorDataType;
            if (mirror != null)
            {
                return new SubscribedDataSetMirrorModel(mirror, metaData);
            }

            var targetVariables = subscribedDataSet as TargetVariablesDataType;
            if (targetVariables != null)
            {
                return new TargetVariablesModel(variableService, targetVariables, metaData);
            }

            if (subscribedDataSet == null)
            {
                throw new StatusException(StatusCodes.BadConfigurationError,
                    "DataSetReader does not contain a SubscribedDataSet");
            }

            // Unknown subscribed data set type
            throw new StatusException(StatusCodes.BadConfigurationError,
                $"Unknown SubscribedDataType {subscribedDataSet.GetType()}.");
        }

        /// <summary>
        /// Gets a sink that forwards messages to the inner <see cref="SubscribedDataSetModel"/>
        /// and marks this instance as connected.
        /// </summary>
        /// <param name="preferredLocales">Preferred locales from a subscription.</param>
        /// <param name="roles">Security roles of the subscription.</param>
        /// <returns>The sink</returns>
        /// <exception cref="InvalidOperationException">This instance is already connected.</exception>
        internal IDataSetMessageSink GetSink(string[] preferredLocales, NodeId[] roles)
        {
            // Only one sink may exist at a time. A second call before the first sink is disposed
            // throws. IsConnected is set before the inner sink is requested.
            if (this.IsConnected)
            {
                throw new InvalidOperationException("The StandaloneSubscribedDataSet " + this.Name + " is already connected.");
            }

            this.IsConnected = true;
            
            var innerSink = SubscribedDataSet.GetSink(preferredLocales, roles);
            return new Sink(this, innerSink);
        }

        /// <summary>
        /// Routes to the internal GetSink, so callers that go through ISubscribedDataSet get the
        /// same connected check.
        /// </summary>
        IDataSetMessageSink ISubscribedDataSet.GetSink(string[] preferredLocales, NodeId[] roles)
        {
            return GetSink(preferredLocales, roles);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StandaloneSubscribedDataSetModel"/> class.
        /// </summary>
        public StandaloneSubscribedDataSetModel() : this(null)
        {
        }
        
        /// <summary>
        /// Initializes an instance with the default values.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="dummy">A dummy argument to distinguish this constructor from the System.Object copy constructor. Can be safely set to <c>null</c></param>
        public StandaloneSubscribedDataSetModel(StandaloneSubscribedDataSetModel template, DummyArgument dummy = null) : base(template)
        {
            // Without a template, a default SubscribedDataSetModel is created so that
            // SubscribedDataSet is never null after this constructor.
            if (template == null)
            {
                this.SubscribedDataSet = new SubscribedDataSetModel();
                return;
            }
            // The metadata is cloned so the copy and the template do not share one metadata
            // object. The connected flag is copied as it is.
            this.DataSetMetaData = (template.DataSetMetaData != null) ? (template.DataSetMetaData.Clone() as DataSetMetaDataType) : null;
            this.IsConnected = template.IsConnected;
            this.SubscribedDataSet = new SubscribedDataSetModel(template.SubscribedDataSet);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets or sets the data set meta data that describes the variables of the data set.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataSetMetaDataType DataSetMetaData
        {
            get
            {
                return m_DataSetMetaData;
            }
            
            set
            {
                SetField<DataSetMetaDataType>(ref m_DataSetMetaData, value, "DataSetMetaData");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is connected.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is connected; otherwise, <c>false</c>.
        /// </value>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public bool IsConnected
        {
            get
            {
                return m_IsConnected;
            }
            
            set
            {
                SetField<bool>(ref m_IsConnected, value, "IsConnected");
            }
        }

        /// <summary>
        /// Gets or sets the subscribed data set.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public SubscribedDataSetModel SubscribedDataSet { get; set; }
        #endregion

        #region Private Fields
        private DataSetMetaDataType m_DataSetMetaData;
        private bool m_IsConnected;
        #endregion
    }
    #endregion
}    

#pragma warning restore 1591
