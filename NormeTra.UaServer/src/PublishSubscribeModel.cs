/*
 * Keeps the server-side PubSub model: a list of live connection models, a folder of published data
 * sets, and status and configuration objects. It applies batched configuration changes to them.
 * UpdateConfiguration takes a requested configuration plus an array of references; each reference
 * points by index into that configuration and carries flags for one element kind and one or more
 * operations. It runs match, remove, modify and add phases in that fixed order and fills one
 * result slot per reference. Successful batches are persisted through a save delegate, and on
 * activation a load delegate replays a stored configuration as adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Xml.Serialization;

using NormeTra.UaBase;
using KeyValuePair = NormeTra.UaBase.KeyValuePair;

#nullable disable
namespace NormeTra.UaServer
{
  /// <summary>
  /// Enumerating the model yields its connection models in insertion order. CollectionChanged fires
  /// only from AddConnection and RemoveConnection, never from Dispose or from template
  /// construction. The model also acts as the data set locator handed to every connection it
  /// creates.
  /// </summary>
  [UaTypeDefinition(NodeId = 14416, NamespaceUri = "http://opcfoundation.org/UA/")]
  [UaAutoNodeVersion]
  public class PublishSubscribeModel : PubSubKeyServiceModel, 
    IEnumerable<PubSubConnectionModel>, 
    IEnumerable, 
    INotifyCollectionChanged, 
    IDataSetLocator, 
    IActivatableModel,
    IDisposable,
    IMethodDispatcher
  {
    /// <summary>
    /// Live connection models. Lookups in this class scan the list with FirstOrDefault, so if two
    /// connections match by name or by IsMatch, the earlier one always wins.
    /// </summary>
    private readonly List<PubSubConnectionModel> m_connections;
    /// <summary>
    /// Passed unchanged to every PubSubConnectionModel created by AddConnection. Only the internal
    /// constructor sets it, and that constructor rejects null.
    /// </summary>
    private readonly MessageContext m_messageContext;
    /// <summary>
    /// Supplies a stored configuration to replay. It may be null; LoadConfiguration then does
    /// nothing beyond tracing.
    /// </summary>
    private readonly Func<PubSubConfiguration2DataType> m_loadConfiguration;
    /// <summary>
    /// Receives the full configuration, including persist-only data. It may be null, which makes
    /// SaveConfiguration return at once.
    /// </summary>
    private readonly Action<PubSubConfiguration2DataType> m_saveConfiguration;
    /// <summary>
    /// Backing fields for the properties whose setters go through the base SetField with the
    /// property name. The other properties in this class are plain auto-properties without that
    /// call.
    /// </summary>
    private KeyValuePair[] m_ConfigurationProperties;
    private uint? m_ConfigurationVersion;
    private ulong? m_DefaultDatagramPublisherId;
    private EndpointDescription[] m_DefaultSecurityKeyServices;
    private string[] m_SupportedTransportProfiles;

    /// <summary>
    /// ToDataType casts this array to KeyValuePairCollection when exporting, so null here becomes a
    /// null collection in the snapshot.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public KeyValuePair[] ConfigurationProperties
    {
      get
      {
        return this.m_ConfigurationProperties;
      }

      set
      {
        this.SetField<KeyValuePair[]>(ref this.m_ConfigurationProperties, value, "ConfigurationProperties");
      }
    }

    /// <summary>
    /// A null version is exported as 0 by ToDataType, through GetValueOrDefault.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public uint? ConfigurationVersion
    {
      get
      {
        return this.m_ConfigurationVersion;
      }

      set
      {
        this.SetField<uint?>(ref this.m_ConfigurationVersion, value, "ConfigurationVersion");
      }
    }

    /// <summary>
    /// The internal constructor does not assign it, and ToDataType always exports DataSetClasses as
    /// null. Only the template constructor copies it.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public FolderModel DataSetClasses { get; set; }

    /// <summary>
    /// Copied from a template only when the template has a value. ToDataType does not export it.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public ulong? DefaultDatagramPublisherId
    {
      get
      {
        return this.m_DefaultDatagramPublisherId;
      }

      set
      {
        this.SetField<ulong?>(ref this.m_DefaultDatagramPublisherId, value, "DefaultDatagramPublisherId");
      }
    }

    /// <summary>
    /// ToDataType always writes null for DefaultSecurityKeyServices, whatever this property holds.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public EndpointDescription[] DefaultSecurityKeyServices
    {
      get
      {
        return this.m_DefaultSecurityKeyServices;
      }

      set
      {
        this.SetField<EndpointDescription[]>(ref this.m_DefaultSecurityKeyServices, value, "DefaultSecurityKeyServices");
      }
    }

    /// <summary>
    /// Only the template constructor assigns it, and only when the template has one.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public PubSubDiagnosticsRootModel Diagnostics { get; set; }

    /// <summary>
    /// Root folder of published data sets. It may contain nested DataSetFolderModel instances,
    /// which CollectPublishedDataSets walks recursively. All data set adds, removes and finds in
    /// this class go through this folder.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public DataSetFolderModel PublishedDataSets { get; set; }

    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public PubSubCapabilitiesModel PubSubCapablities { get; set; }

    /// <summary>
    /// The internal constructor creates it with a back reference to this model and marks it
    /// Writable and UserWritable.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public PubSubConfigurationModel PubSubConfiguration { get; set; }

    /// <summary>
    /// The internal constructor starts it in the Operational state. Dispose disposes it before the
    /// connections.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public PubSubStatusModel Status { get; set; }

    /// <summary>
    /// Target of IDataSetLocator.FindSubscribedDataSet. The internal constructor does not assign
    /// it.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public SubscribedDataSetFolderModel SubscribedDataSets { get; set; }

    /// <summary>
    /// The internal constructor takes it from the connection provider. The template constructor
    /// clones the template's array instead.
    /// </summary>
    [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
    public string[] SupportedTransportProfiles
    {
      get
      {
        return this.m_SupportedTransportProfiles;
      }

      set
      {
        this.SetField<string[]>(ref this.m_SupportedTransportProfiles, value, "SupportedTransportProfiles");
      }
    }

    /// <summary>
    /// Builds the live model used by the server. The message context, variable service and
    /// connection provider must be non-null; the two persistence delegates are optional. No
    /// connection exists after construction. Connections appear later through AddConnection, which
    /// the add phase of UpdateConfiguration reaches.
    /// </summary>
    internal PublishSubscribeModel(
      MessageContext messageContext,
      IPubSubVariableService variableService,
      IPubSubConnectionProvider connectionProvider,
      Func<PubSubConfiguration2DataType> loadConfiguration,
      Action<PubSubConfiguration2DataType> saveConfiguration)
    {
      // Every dependency is checked before any field is assigned, so a null argument throws before
      // the object holds partial state.
      if (messageContext == null)
      {
        throw new ArgumentNullException(nameof (messageContext));
      }
      if (variableService == null)
      {
        throw new ArgumentNullException(nameof (variableService));
      }
      if (connectionProvider == null)
      {
        throw new ArgumentNullException(nameof (connectionProvider));
      }
      this.m_messageContext = messageContext;
      this.m_connections = new List<PubSubConnectionModel>();
      // The delegates are stored without checks. Null is handled at each use, by the
      // null-conditional invoke in LoadConfiguration and by the early return in SaveConfiguration.
      this.m_loadConfiguration = loadConfiguration;
      this.m_saveConfiguration = saveConfiguration;
      // The data set folder gets the same variable service that AddConnection later hands to each
      // connection.
      this.PublishedDataSets = new DataSetFolderModel(variableService);
      this.VariableService = variableService;
      this.ConnectionProvider = connectionProvider;
      this.SupportedTransportProfiles = connectionProvider.SupportedTransportProfiles;
      this.Status = new PubSubStatusModel() { State = PubSubState.Operational };
      // The configuration model receives this object, so work done through it can reach this
      // model's connections and data sets.
      this.PubSubConfiguration = new PubSubConfigurationModel(this)
      {
        Writable = true,
        UserWritable = true
      };

    }

    /// <summary>
    /// Only the internal constructor assigns these two. Models built from a template leave them
    /// null, and AddConnection passes them on to every new connection.
    /// </summary>
    private protected IPubSubVariableService VariableService { get; }

    protected IPubSubConnectionProvider ConnectionProvider { get; }

    /// <summary>
    /// Creates a connection model from the configuration, with this object as its data set locator,
    /// appends it and raises CollectionChanged with Add. There is no duplicate-name check here; the
    /// add phase checks through FindConnection before it calls. Exceptions from the connection
    /// constructor propagate, and the AddConnection phase handler turns a StatusException into a
    /// result code.
    /// </summary>
    internal PubSubConnectionModel AddConnection(
      PubSubConnectionDataType configuration)
    {
      PubSubConnectionModel pubSubConnectionModel = new PubSubConnectionModel(configuration, this.m_messageContext, this.ConnectionProvider, (IDataSetLocator)this, this.VariableService);
      this.m_connections.Add(pubSubConnectionModel);
      // The handler is copied into a local before the null check, so an unsubscribe between the
      // check and the call cannot leave a null delegate to invoke.
      NotifyCollectionChangedEventHandler collectionChanged = this.CollectionChanged;
      if (collectionChanged != null)
      {
        collectionChanged((object)this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (object)pubSubConnectionModel));
      }
      return pubSubConnectionModel;
    }

    /// <summary>
    /// Thin wrappers that route data set removal and creation by name through the folder. Both the
    /// remove phase and RemoveAndReaddPublishedDataSet use them.
    /// </summary>
    private StatusCode RemovePublishedDataSet(string dataSetName)
    {
      return this.PublishedDataSets.RemovePublishedDataSet(dataSetName);
    }

    private PublishedDataSetModel AddPublishedDataSet(PublishedDataSetDataType dataSet)
    {
      return this.PublishedDataSets.AddPublishedDataSet(dataSet);
    }

    /// <summary>
    /// Removes the first connection whose Name equals name. If none matches, FirstOrDefault yields
    /// null, List.Remove(null) returns false, and the method returns false without raising an
    /// event. On success the event fires before the model is disposed, so handlers still receive an
    /// undisposed connection.
    /// </summary>
    internal bool RemoveConnection(string name)
    {
      PubSubConnectionModel connectionModel = Enumerable.FirstOrDefault<PubSubConnectionModel>((IEnumerable<PubSubConnectionModel>)this.m_connections, (Func<PubSubConnectionModel, bool>)(c => c.Name == name));
      if (!this.m_connections.Remove(connectionModel))
      {
        return false;
      }
      NotifyCollectionChangedEventHandler collectionChanged = this.CollectionChanged;
      if (collectionChanged != null)
      {
        collectionChanged((object)this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, (object)connectionModel));
      }
      connectionModel.Dispose();
      return true;
    }

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    /// <summary>
    /// Returns the list's own enumerator, so adding or removing connections during enumeration
    /// makes List throw InvalidOperationException.
    /// </summary>
    public IEnumerator<PubSubConnectionModel> GetEnumerator()
    {
      return (IEnumerator<PubSubConnectionModel>)this.m_connections.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator() => (IEnumerator)this.m_connections.GetEnumerator();

    /// <summary>
    /// Builds an exportable snapshot. Published data sets are gathered depth-first from the folder
    /// tree into one flat collection. Connections are converted in list order, each with
    /// includePersistOnlyData passed through. Data set classes, security key services, push
    /// targets, security groups and subscribed data sets are written as null and Enabled as false,
    /// whatever the model holds. SaveConfiguration calls it with true.
    /// </summary>
    internal virtual PubSubConfiguration2DataType ToDataType(bool includePersistOnlyData)
    {
      PublishedDataSetDataTypeCollection dataTypeCollection = new PublishedDataSetDataTypeCollection();
      
      PublishSubscribeModel.CollectPublishedDataSets(dataTypeCollection, this.PublishedDataSets);

      return new PubSubConfiguration2DataType()
      {
        ConfigurationProperties = (KeyValuePairCollection)this.ConfigurationProperties,
        ConfigurationVersion = ConfigurationVersion.GetValueOrDefault(),
        Connections = new PubSubConnectionDataTypeCollection(Enumerable.Select<PubSubConnectionModel, PubSubConnectionDataType>((IEnumerable<PubSubConnectionModel>)this.m_connections, (Func<PubSubConnectionModel, PubSubConnectionDataType>)(c => c.ToDataType(includePersistOnlyData)))),
        DataSetClasses = null,
        DefaultSecurityKeyServices = null,
        Enabled = false,
        PublishedDataSets = dataTypeCollection,
        PubSubKeyPushTargets = null,
        SecurityGroups = null,
        SubscribedDataSets = null
      };
    }

    [Obsolete]
    public string BackupFileName { get; set; }

    [Obsolete]
    public void RestoreConfiguration()
    {
      this.LoadConfiguration();
    }

    /// <summary>
    /// Replays a stored configuration: every element in it becomes an add reference, and the batch
    /// runs through UpdateConfiguration. Nothing is removed first, so stored elements are added
    /// beside whatever the model already holds. A connection that already resolves comes back as
    /// BadBrowseNameDuplicated. Every exception is caught and traced as a warning, so a bad stored
    /// configuration never makes activation throw.
    /// </summary>
    private void LoadConfiguration()
    {
      try
      {
        if (TraceBase<TraceServerModuleInfo>.IncludeInfo)
        {
          TraceBase<TraceServerModuleInfo>.Info("Load PubSub configuration.");
        }
        // A missing delegate and a null result both end the load without a warning.
        PubSubConfiguration2DataType conf = this.m_loadConfiguration?.Invoke();
        if (conf == null)
        {
          return;
        }
        // The references are materialized into an array because UpdateConfiguration sizes its
        // result arrays from references.Length.
        PubSubConfigurationRefDataType[] references = Enumerable.ToArray<PubSubConfigurationRefDataType>(conf.GetReferences(PubSubConfigurationRefMask.ElementAdd));
        // Because the references describe only adds, a replay in which every reference succeeds
        // also reaches SaveConfiguration inside UpdateConfiguration and writes the configuration
        // back.
        PubSubConfigurationChangeResult result = this.UpdateConfiguration(conf, true, references: references, preferredLocales: (string[])null, roles: (NodeId[])null);
        // A null result counts as success. A warning is traced only when the returned object's
        // top-level Result is not good.
        if (result != null && !result.Result.IsGood())
        {
          TraceBase<TraceServerModuleInfo>.Warning($"PubSub persistence file could not be applied. '{result.Result.ToString()}'");
        }
        else
        {
          if (!TraceBase<TraceServerModuleInfo>.IncludeInfo)
            return;
          TraceBase<TraceServerModuleInfo>.Info("Applied PubSub configuration.");
        }
      }
      catch (Exception ex)
      {
        TraceBase<TraceServerModuleInfo>.Warning(ex, "Exception while loading the PubSub configuration.");
      }
    }

    [Obsolete]
    public void BackupConfiguration()
    {
      this.SaveConfiguration();
    }

    /// <summary>
    /// Exports with includePersistOnlyData set to true and hands the snapshot to the save delegate.
    /// There is no exception handling here, so a throwing delegate propagates into
    /// UpdateConfiguration or DeactivateModel.
    /// </summary>
    private void SaveConfiguration()
    {
      if (this.m_saveConfiguration == null)
      {
        return;
      }
      PubSubConfiguration2DataType conf = this.ToDataType(true);
      this.m_saveConfiguration(conf);
    }

    /// <summary>
    /// Unpacks a file-typed argument. The Variant body must hold an ExtensionObject whose body is
    /// either the current configuration type, forwarded as is, or the older
    /// PubSubConfigurationDataType, which is converted. Any other body throws StatusException with
    /// BadTypeMismatch. Unlike the overload below, this one rejects null references up front.
    /// </summary>
    public PubSubConfigurationChangeResult UpdateConfiguration(
      UABinaryFileDataType file,
      bool requireCompleteUpdate,
      PubSubConfigurationRefDataType[] configurationReferences,
      string[] preferredLocales,
      NodeId[] roles)
    {
      if (configurationReferences == null)
      {
        throw new ArgumentNullException(nameof (configurationReferences));
      }

      var body = file.Body.Value as ExtensionObject;
      if (body != null)
      {
        PubSubConfiguration2DataType conf = body.Body as PubSubConfiguration2DataType;
        if (conf != null)
        {
          return this.UpdateConfiguration(conf, requireCompleteUpdate, configurationReferences, preferredLocales, roles);
        }

        // The conversion takes over only the published data sets and the connections, the two
        // collections the phases index into. Properties, version and other sections are left
        // empty.
        var oldConf = body.Body as PubSubConfigurationDataType;
        if (oldConf != null)
        {
          conf = new PubSubConfiguration2DataType
          {
            PublishedDataSets = oldConf.PublishedDataSets,
            Connections = oldConf.Connections,
          };
          return this.UpdateConfiguration(conf, requireCompleteUpdate, configurationReferences, preferredLocales, roles);
        }
      }

      throw new StatusException(StatusCodes.BadTypeMismatch, "The body of the file is not of the type PubSubConfiguration2DataType");

    }

    /// <summary>
    /// Applies the references in four phases with a fixed order: match, remove, modify, add. Each
    /// phase scans all references once per element kind, so the kind and the phase decide the order
    /// of work, not the position in the array. Results go into arrays indexed like references. A
    /// reference whose flags fit no phase leaves its slots at their default values.
    /// </summary>
    public PubSubConfigurationChangeResult UpdateConfiguration(
      PubSubConfiguration2DataType conf,
      bool requireCompleteUpdate,
      PubSubConfigurationRefDataType[] references,
      string[] preferredLocales,
      NodeId[] roles)
    {
      // references must be non-null. Its length sets the size of all three result arrays, so slot
      // i always describes references[i].
      int length = references.Length;
      PubSubConfigurationChangeResult ret = new PubSubConfigurationChangeResult()
      {
        ReferencesResults = new StatusCode[length],
        ConfigurationObjects = new NodeId[length],
        ConfigurationValues = new PubSubConfigurationValueDataType[length]
      };
      // Matching runs first because it writes the names of matched live elements back into conf.
      // The later phases look elements up by name, so they then resolve to those existing models.
      this.MatchElements(conf, references, length, ret);
      bool elementsRemoved = this.RemoveElements(conf, references, length, ret);
      // The bitwise | instead of || makes both ModifyElements and AddElements run even when an
      // earlier phase already reported a change. For example, when a removal succeeds,
      // elementsRemoved is true; with || the modify and add phases would be skipped.
      bool changesApplied = elementsRemoved | this.ModifyElements(conf, references, length, preferredLocales, roles, ret) | this.AddElements(conf, references, length, preferredLocales, roles, ret);
      ret.ChangesApplied = changesApplied;
      // Persistence happens only when something changed and every result slot is good. One failing
      // reference in a batch therefore prevents saving, while the successful changes of that batch
      // stay applied to the live model.
      if (ret.ChangesApplied && Enumerable.All<StatusCode>((IEnumerable<StatusCode>)ret.ReferencesResults, (Func<StatusCode, bool>)(s => s.IsGood())))
      {
        this.SaveConfiguration();
      }
      return ret;
    }

    /// <summary>
    /// Resolves a reader reference in three steps: the connection by ConnectionIndex, the reader
    /// group by GroupIndex, then the reader at ElementIndex. Each index is checked against the
    /// request's collections. The live reader is found by the requested reader's name, so a name
    /// missing from the live group gives BadNoMatch, while an out-of-range index gives
    /// BadInvalidArgument. Codes from the group lookup pass through unchanged.
    /// </summary>
    private DataSetReaderModel FindReader(
      PubSubConfigurationDataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code)
    {
      ReaderGroupDataType group1;
      ReaderGroupModel readerGroupModel = this.FindReaderGroup(conf, r, out code, out group1);
      if (readerGroupModel == null)
      {
        return (DataSetReaderModel) null;
      }
      // Example: ElementIndex 3 with three requested readers, whose valid indexes are 0 to 2,
      // gives BadInvalidArgument.
      if ((int) r.ElementIndex >= group1.DataSetReaders.Count)
      {
        code = StatusCodes.BadInvalidArgument;
        return (DataSetReaderModel) null;
      }
      DataSetReaderDataType readerDataType = group1.DataSetReaders[(int) r.ElementIndex];
      DataSetReaderModel reader = readerGroupModel.FindReader(readerDataType.Name);
      if (reader == null)
      {
        code = StatusCodes.BadNoMatch;
        return (DataSetReaderModel) null;
      }
      code = StatusCodes.Good;
      return reader;
    }

    /// <summary>
    /// Same three-step resolution as FindReader, over writer groups and writers, with the same
    /// result codes.
    /// </summary>
    private DataSetWriterModel FindWriter(
      PubSubConfigurationDataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code)
    {
      WriterGroupDataType group;
      WriterGroupModel writerGroupModel = this.FindWriterGroup(conf, r, out code, out group);
      if (writerGroupModel == null)
      {
        return (DataSetWriterModel) null;
      }
      if ((int) r.ElementIndex >= group.DataSetWriters.Count)
      {
        code = StatusCodes.BadInvalidArgument;
        return (DataSetWriterModel) null;
      }
      DataSetWriterDataType writerDataType = group.DataSetWriters[(int) r.ElementIndex];
      DataSetWriterModel writer = writerGroupModel.FindWriter(writerDataType.Name);
      if (writer == null)
      {
        code = StatusCodes.BadNoMatch;
        return (DataSetWriterModel) null;
      }
      code = StatusCodes.Good;
      return writer;
    }

    /// <summary>
    /// Resolves the connection first, then takes the writer group at GroupIndex in the requested
    /// connection and finds the live group by that group's name. Whenever the index is valid, the
    /// requested group is returned through group, even if no live group matches; the code is then
    /// BadNotFound and the return value null. On a failed connection lookup or a bad index, group
    /// is null.
    /// </summary>
    private WriterGroupModel FindWriterGroup(
      PubSubConfigurationDataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out WriterGroupDataType group)
    {
      PubSubConnectionDataType connectionDataType;
      PubSubConnectionModel pubSubConnectionModel = this.FindConnection(conf, r, out code, out connectionDataType);
      if (pubSubConnectionModel == null)
      {
        group = (WriterGroupDataType) null;
        return (WriterGroupModel) null;
      }
      if ((int) r.GroupIndex >= connectionDataType.WriterGroups.Count)
      {
        group = (WriterGroupDataType) null;
        code = StatusCodes.BadInvalidArgument;
        return (WriterGroupModel) null;
      }
      group = connectionDataType.WriterGroups[(int) r.GroupIndex];
      WriterGroupModel writerGroupModel = pubSubConnectionModel.FindWriterGroup(((PubSubGroupDataType) group).Name);
      if (writerGroupModel == null)
      {
        code = StatusCodes.BadNotFound;
      }
      return writerGroupModel;
    }

    /// <summary>
    /// Mirror of FindWriterGroup for reader groups, with the same codes and the same rule for when
    /// group is set.
    /// </summary>
    private ReaderGroupModel FindReaderGroup(
      PubSubConfigurationDataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out ReaderGroupDataType group)
    {
      PubSubConnectionDataType connectionDataType;
      PubSubConnectionModel pubSubConnectionModel = this.FindConnection(conf, r, out code, out connectionDataType);
      if (pubSubConnectionModel == null)
      {
        group = (ReaderGroupDataType) null;
        return (ReaderGroupModel) null;
      }
      if ((int) r.GroupIndex >= connectionDataType.ReaderGroups.Count)
      {
        group = (ReaderGroupDataType) null;
        code = StatusCodes.BadInvalidArgument;
        return (ReaderGroupModel) null;
      }
      group = connectionDataType.ReaderGroups[(int) r.GroupIndex];
      ReaderGroupModel readerGroupModel = pubSubConnectionModel.FindReaderGroup(((PubSubGroupDataType) group).Name);
      if (readerGroupModel == null)
      {
        code = StatusCodes.BadNotFound;
      }
      return readerGroupModel;
    }

    /// <summary>
    /// Takes the requested connection at ConnectionIndex and finds its live counterpart. If the
    /// requested connection has no name and the reference carries ElementMatch, the search compares
    /// content through IsMatch. Otherwise it compares names, so a null name without ElementMatch
    /// finds only a live connection whose Name is also null. If nothing matches, it returns null
    /// with BadNotFound.
    /// </summary>
    private PubSubConnectionModel FindConnection(
      PubSubConfigurationDataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out PubSubConnectionDataType con)
    {
      if ((int) r.ConnectionIndex >= conf.Connections.Count)
      {
        code = StatusCodes.BadInvalidArgument;
        con = (PubSubConnectionDataType) null;
        return (PubSubConnectionModel) null;
      }
      // con is set before the search, so after a failed match callers still receive the requested
      // connection. Only an out-of-range index yields null.
      PubSubConnectionDataType cn = con = conf.Connections[(int) r.ConnectionIndex];
      PubSubConnectionModel pubSubConnectionModel;
      if (cn.Name == null && r.ConfigurationMask.HasFlag((Enum) PubSubConfigurationRefMask.ElementMatch))
      {
        pubSubConnectionModel = Enumerable.FirstOrDefault<PubSubConnectionModel>((IEnumerable<PubSubConnectionModel>)this.m_connections, (Func<PubSubConnectionModel, bool>)(c => c.IsMatch(cn)));
      }
      else
      {
        pubSubConnectionModel = Enumerable.FirstOrDefault<PubSubConnectionModel>((IEnumerable<PubSubConnectionModel>)this.m_connections, (Func<PubSubConnectionModel, bool>)(c => c.Name == cn.Name));
      }
      if (pubSubConnectionModel == null)
      {
        code = StatusCodes.BadNotFound;
      }
      else
      {
        code = StatusCodes.Good;
      }
      return pubSubConnectionModel;
    }

    /// <summary>
    /// Unlike FindConnection, this always matches by content through IsMatch, never by name. On
    /// success it reports the live connection's NodeId, name and PublisherId, and MatchElements
    /// then copies that name back into the request. A bad index gives BadInvalidArgument; no match
    /// gives BadNoMatch.
    /// </summary>
    private void MatchConnection(
      PubSubConfigurationDataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId,
      out PubSubConfigurationValueDataType value)
    {
      if ((int) r.ConnectionIndex >= conf.Connections.Count)
      {
        code = StatusCodes.BadInvalidArgument;
        nodeId = (NodeId) null;
        value = (PubSubConfigurationValueDataType) null;
      }
      else
      {
        PubSubConnectionDataType configuration = conf.Connections[(int) r.ConnectionIndex];
        PubSubConnectionModel pubSubConnectionModel = Enumerable.FirstOrDefault<PubSubConnectionModel>((IEnumerable<PubSubConnectionModel>)this.m_connections, (Func<PubSubConnectionModel, bool>)(c => c.IsMatch(configuration)));
        if (pubSubConnectionModel == null)
        {
          value = (PubSubConfigurationValueDataType) null;
          nodeId = (NodeId) null;
          code = StatusCodes.BadNoMatch;
        }
        else
        {
          nodeId = pubSubConnectionModel.NodeId;
          code = StatusCodes.Good;
          value = new PubSubConfigurationValueDataType()
          {
            ConfigurationElement = r,
            Name = pubSubConnectionModel.Name,
            Identifier = new Variant(pubSubConnectionModel.PublisherId)
          };
        }
      }
    }

    /// <summary>
    /// Locates the writer group through the request's indexes and removes the writer named at
    /// ElementIndex. The state returned by the group's RemoveWriter is dropped here; only
    /// RemoveAndReaddWriter passes it on. The result is the group-lookup code, BadInvalidArgument,
    /// BadNoMatch or Good.
    /// </summary>
    private StatusCode RemoveWriter(PubSubConfiguration2DataType conf, PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      WriterGroupDataType group;
      WriterGroupModel writerGroupModel = this.FindWriterGroup((PubSubConfigurationDataType) conf, r, out code, out group);
      if (writerGroupModel == null)
      {
        return code;
      }
      if ((int) r.ElementIndex >= group.DataSetWriters.Count)
      {
        return StatusCodes.BadInvalidArgument;
      }
      DataSetWriterDataType writerDataType = group.DataSetWriters[(int) r.ElementIndex];
      object state;
      return !writerGroupModel.RemoveWriter(writerDataType.Name, out state) ? StatusCodes.BadNoMatch : StatusCodes.Good;
    }

    /// <summary>
    /// Adds the requested writer to a live writer group, which must already exist; that is why
    /// AddElements adds writer groups in an earlier loop. When the created writer's name or
    /// DataSetWriterId differs from the request, value reports the assigned pair. Example: a
    /// request with name W1 and DataSetWriterId 5 that gets id 7 yields a value carrying W1 and 7.
    /// </summary>
    private void AddWriter(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      string[] preferredLocales,
      NodeId[] roles,
      out StatusCode code,
      out NodeId nodeId,
      out PubSubConfigurationValueDataType value)
    {
      nodeId = NodeId.Null;
      value = (PubSubConfigurationValueDataType) null;
      WriterGroupDataType group;
      WriterGroupModel writerGroupModel = this.FindWriterGroup((PubSubConfigurationDataType) conf, r, out code, out group);
      if (writerGroupModel == null)
      {
        return;
      }
      if ((int) r.ElementIndex >= group.DataSetWriters.Count)
      {
        code = StatusCodes.BadInvalidArgument;
        return;
      }
      DataSetWriterDataType configuration = group.DataSetWriters[(int) r.ElementIndex];
      // null is passed as the prior state, unlike the re-add path. If the group's AddWriter
      // returns null, the code it set is what the caller sees.
      DataSetWriterModel dataSetWriterModel = writerGroupModel.AddWriter(configuration, preferredLocales, roles, (object) null, out code);
      if (dataSetWriterModel != null)
      {
        code = StatusCodes.Good;
        nodeId = dataSetWriterModel.NodeId;
        if (configuration.Name != dataSetWriterModel.Name || configuration.DataSetWriterId != dataSetWriterModel.DataSetWriterId)
        {
          value = new PubSubConfigurationValueDataType()
          {
            ConfigurationElement = r,
            Name = dataSetWriterModel.Name,
            Identifier = (Variant) dataSetWriterModel.DataSetWriterId
          };
        }
      }
    }

    /// <summary>
    /// Same as RemoveWriter, except that the reader group's RemoveReader returns only a bool and
    /// there is no state to carry.
    /// </summary>
    private StatusCode RemoveReader(PubSubConfiguration2DataType conf, PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      ReaderGroupDataType group;
      ReaderGroupModel readerGroupModel = this.FindReaderGroup((PubSubConfigurationDataType) conf, r, out code, out group);
      if (readerGroupModel == null)
      {
        return code;
      }
      if ((int) r.ElementIndex >= group.DataSetReaders.Count)
      {
        return StatusCodes.BadInvalidArgument;
      }
      DataSetReaderDataType readerDataType = group.DataSetReaders[(int) r.ElementIndex];
      return !readerGroupModel.RemoveReader(readerDataType.Name) ? StatusCodes.BadNoMatch : StatusCodes.Good;
    }

    /// <summary>
    /// Reader counterpart of AddWriter. The identifier compared and reported is the reader's
    /// DataSetWriterId, the only numeric id this code reads from a reader.
    /// </summary>
    private void AddReader(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      string[] preferredLocales,
      NodeId[] roles,
      out StatusCode code,
      out NodeId nodeId,
      out PubSubConfigurationValueDataType value)
    {
      nodeId = NodeId.Null;
      value = (PubSubConfigurationValueDataType) null;
      ReaderGroupDataType group;
      ReaderGroupModel readerGroupModel = this.FindReaderGroup((PubSubConfigurationDataType) conf, r, out code, out group);
      if (readerGroupModel == null)
      {
        return;
      }
      if ((int) r.ElementIndex >= group.DataSetReaders.Count)
      {
        code = StatusCodes.BadInvalidArgument;
        return;
      }
      DataSetReaderDataType configuration = group.DataSetReaders[(int) r.ElementIndex];
      DataSetReaderModel dataSetReaderModel = readerGroupModel.AddReader(configuration, preferredLocales, roles, out code);
      if (dataSetReaderModel != null)
      {
        code = StatusCodes.Good;
        nodeId = dataSetReaderModel.NodeId;
        if (configuration.Name != dataSetReaderModel.Name || configuration.DataSetWriterId != dataSetReaderModel.DataSetWriterId)
        {
          value = new PubSubConfigurationValueDataType()
          {
            ConfigurationElement = r,
            Name = dataSetReaderModel.Name,
            Identifier = (Variant) dataSetReaderModel.DataSetWriterId
          };
        }
      }
    }

    /// <summary>
    /// Finds the live reader, reads its requested configuration directly through the three indexes
    /// and applies it with Update. When no reader is found, nodeId is NodeId.Null and the code is
    /// the one FindReader set.
    /// </summary>
    private void ModifyReader(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      string[] preferredLocales,
      NodeId[] roles,
      out StatusCode code,
      out NodeId nodeId)
    {
      DataSetReaderModel reader = this.FindReader((PubSubConfigurationDataType) conf, r, out code);
      if (reader != null)
      {
        // These indexes need no checks here: a non-null reader from FindReader means each of them
        // lies within its collection.
        DataSetReaderDataType configuration = ((PubSubConfigurationDataType) conf).Connections[(int) r.ConnectionIndex].ReaderGroups[(int) r.GroupIndex].DataSetReaders[(int) r.ElementIndex];
        nodeId = reader.NodeId;
        code = reader.Update(configuration, preferredLocales, roles);
        // When Update returns BadRequestNotAllowed, the reader cannot be changed in place, so it is removed
        // and added again. The NodeId reported then belongs to the new reader.
        if (code == StatusCodes.BadRequestNotAllowed)
        {
          ReaderGroupDataType group;
          StatusCode groupCode;
          // The code from this second group lookup is not examined; FindReader has just resolved
          // the same group. If removal fails, RemoveAndReaddReader throws
          // InvalidOperationException out of the whole update.
          this.RemoveAndReaddReader(this.FindReaderGroup((PubSubConfigurationDataType) conf, r, out groupCode, out group), configuration, preferredLocales, roles, out code, out nodeId);
        }
      }
      else
      {
        nodeId = NodeId.Null;
      }
    }

    /// <summary>
    /// Best effort: a reference that does not resolve is skipped without error, and the modify loop
    /// reports its code later.
    /// </summary>
    private void EnterConfiguringStateReader(PubSubConfiguration2DataType conf, PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      this.FindReader((PubSubConfigurationDataType) conf, r, out code)?.EnterConfiguringState();
    }

    private void LeaveConfiguringStateReader(PubSubConfiguration2DataType conf, PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      this.FindReader((PubSubConfigurationDataType) conf, r, out code)?.LeaveConfiguringState();
    }

    /// <summary>
    /// Replaces a reader by removing it by name and adding it again from configuration. A failed
    /// removal throws InvalidOperationException, which nothing in this class catches. A
    /// StatusException during the add becomes the result code. If AddReader returns null without
    /// throwing, its own code stands and nodeId stays null. Unlike the writer variant, no state is
    /// carried over.
    /// </summary>
    private void RemoveAndReaddReader(
      ReaderGroupModel group,
      DataSetReaderDataType configuration,
      string[] preferredRoles,
      NodeId[] roles,
      out StatusCode code,
      out NodeId nodeId)
    {
      nodeId = (NodeId) null;
      if (!group.RemoveReader(configuration.Name))
      {
        throw new InvalidOperationException("Cannot remove reader " + configuration.Name);
      }
      try
      {
        DataSetReaderModel dataSetReaderModel = group.AddReader(configuration, preferredRoles, roles, out code);
        if (dataSetReaderModel != null)
        {
          code = StatusCodes.Good;
          nodeId = dataSetReaderModel.NodeId;
        }
      }
      catch (StatusException ex)
      {
        code = new StatusCode((Exception) ex);
      }
    }

    /// <summary>
    /// Writer counterpart of ModifyReader: an in-place Update first, with RemoveAndReaddWriter as
    /// the fallback. The requested writer is read through indexes that FindWriter has already
    /// checked.
    /// </summary>
    private void ModifyWriter(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      string[] preferredLocales,
      NodeId[] roles,
      out StatusCode code,
      out NodeId nodeId)
    {
      DataSetWriterModel writer = this.FindWriter((PubSubConfigurationDataType) conf, r, out code);
      if (writer != null)
      {
        DataSetWriterDataType configuration = ((PubSubConfigurationDataType) conf).Connections[(int) r.ConnectionIndex].WriterGroups[(int) r.GroupIndex].DataSetWriters[(int) r.ElementIndex];
        nodeId = writer.NodeId;
        code = writer.Update(configuration, preferredLocales, roles);
        // Same rule as for readers: when Update returns BadRequestNotAllowed, the writer is removed and
        // added again, and the new NodeId is reported.
        if (code == StatusCodes.BadRequestNotAllowed)
        {
          WriterGroupDataType group;
          StatusCode groupCode;
          this.RemoveAndReaddWriter(this.FindWriterGroup((PubSubConfigurationDataType) conf, r, out groupCode, out group), configuration, preferredLocales, roles, out code, out nodeId);
        }
      }
      else
      {
        nodeId = NodeId.Null;
      }
    }

    /// <summary>
    /// As with readers, a reference that does not resolve is skipped without error.
    /// </summary>
    private void EnterConfiguringStateWriter(PubSubConfiguration2DataType conf, PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      this.FindWriter((PubSubConfigurationDataType) conf, r, out code)?.EnterConfiguringState();
    }

    private void LeaveConfiguringStateWriter(PubSubConfiguration2DataType conf, PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      this.FindWriter((PubSubConfigurationDataType) conf, r, out code)?.LeaveConfiguringState();
    }

    /// <summary>
    /// Works like RemoveAndReaddReader, except that the state object returned by the group's
    /// RemoveWriter is passed to AddWriter, so the new writer is created with the old one's state.
    /// ModifyElementsInternal also uses it to rebuild writers whose published data set changed.
    /// </summary>
    private void RemoveAndReaddWriter(
      WriterGroupModel group,
      DataSetWriterDataType configuration,
      string[] preferredLocales,
      NodeId[] roles,
      out StatusCode code,
      out NodeId nodeId)
    {
      nodeId = (NodeId) null;
      object state;
      if (!group.RemoveWriter(configuration.Name, out state))
      {
        throw new InvalidOperationException("Cannot remove writer " + configuration.Name);
      }
      try
      {
        DataSetWriterModel dataSetWriterModel = group.AddWriter(configuration, preferredLocales, roles, state, out code);
        if (dataSetWriterModel != null)
        {
          code = StatusCodes.Good;
          nodeId = dataSetWriterModel.NodeId;
        }
      }
      catch (StatusException ex)
      {
        code = new StatusCode((Exception) ex);
      }
    }

    /// <summary>
    /// Finds the live connection, checks GroupIndex against the requested connection's writer
    /// groups, and removes the group by the requested group's name. RemoveElements runs writer
    /// removals before group removals, so writers named in the same batch are already gone.
    /// </summary>
    private StatusCode RemoveWriterGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      PubSubConnectionDataType connectionDataType;
      PubSubConnectionModel pubSubConnectionModel = this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out connectionDataType);
      if (pubSubConnectionModel == null)
      {
        return code;
      }
      if ((int) r.GroupIndex >= connectionDataType.WriterGroups.Count)
      {
        return StatusCodes.BadInvalidArgument;
      }
      WriterGroupDataType writerGroupDataType = connectionDataType.WriterGroups[(int) r.GroupIndex];
      return !pubSubConnectionModel.RemoveWriterGroup(((PubSubGroupDataType) writerGroupDataType).Name) ? StatusCodes.BadNoMatch : StatusCodes.Good;
    }

    /// <summary>
    /// Adds the requested writer group to the live connection that FindConnection resolves. That
    /// connection must already exist, so AddElements adds connections before groups. When the
    /// created group's name or WriterGroupId differs from the request, value reports the assigned
    /// pair; when both match, value stays null.
    /// </summary>
    private void AddWriterGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId,
      out PubSubConfigurationValueDataType value)
    {
      nodeId = NodeId.Null;
      value = (PubSubConfigurationValueDataType) null;
      PubSubConnectionDataType connectionDataType;
      PubSubConnectionModel pubSubConnectionModel = this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out connectionDataType);
      if (pubSubConnectionModel == null)
      {
        return;
      }
      if ((int) r.GroupIndex >= connectionDataType.WriterGroups.Count)
      {
        code = StatusCodes.BadInvalidArgument;
      }
      else
      {
        WriterGroupDataType configuration = connectionDataType.WriterGroups[(int) r.GroupIndex];
        WriterGroupModel writerGroupModel = pubSubConnectionModel.AddWriterGroup(configuration, out code);
        if (writerGroupModel == null)
        {
          return;
        }
        code = StatusCodes.Good;
        nodeId = writerGroupModel.NodeId;
        if (((PubSubGroupDataType) configuration).Name == writerGroupModel.Name && configuration.WriterGroupId == writerGroupModel.WriterGroupId)
        {
          return;
        }
        value = new PubSubConfigurationValueDataType()
        {
          ConfigurationElement = r,
          Name = writerGroupModel.Name,
          Identifier = (Variant) writerGroupModel.WriterGroupId
        };
      }
    }

    /// <summary>
    /// Passes the requested group, obtained from FindWriterGroup, to Update and returns its code.
    /// Unlike readers, writers and data sets, groups have no remove-and-readd fallback.
    /// </summary>
    private void ModifyWriterGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId)
    {
      WriterGroupDataType group;
      WriterGroupModel writerGroupModel = this.FindWriterGroup((PubSubConfigurationDataType) conf, r, out code, out group);
      if (writerGroupModel != null)
      {
        code = writerGroupModel.Update(group);
        nodeId = writerGroupModel.NodeId;
      }
      else
      {
        nodeId = NodeId.Null;
      }
    }

    private void EnterConfiguringStateWriterGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      WriterGroupDataType group;
      this.FindWriterGroup((PubSubConfigurationDataType) conf, r, out code, out group)?.EnterConfiguringState();
    }

    private void LeaveConfiguringStateWriterGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      WriterGroupDataType group;
      this.FindWriterGroup((PubSubConfigurationDataType) conf, r, out code, out group)?.LeaveConfiguringState();
    }

    /// <summary>
    /// Any failure of the connection lookup, including a bad ConnectionIndex, is reported here as
    /// BadNotFound, replacing FindConnection's code. The group is matched by content through the
    /// connection's MatchWriterGroup. On success, value reports the live name and WriterGroupId,
    /// and MatchElements writes that name into the request.
    /// </summary>
    private void MatchWriterGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId,
      out PubSubConfigurationValueDataType value)
    {
      PubSubConnectionDataType connectionDataType;
      PubSubConnectionModel pubSubConnectionModel = this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out connectionDataType);
      if (pubSubConnectionModel == null)
      {
        code = StatusCodes.BadNotFound;
        nodeId = NodeId.Null;
        value = (PubSubConfigurationValueDataType) null;
      }
      else if ((int) r.GroupIndex >= connectionDataType.WriterGroups.Count)
      {
        code = StatusCodes.BadInvalidArgument;
        nodeId = NodeId.Null;
        value = (PubSubConfigurationValueDataType) null;
      }
      else
      {
        WriterGroupDataType configuration = connectionDataType.WriterGroups[(int) r.GroupIndex];
        WriterGroupModel writerGroupModel = pubSubConnectionModel.MatchWriterGroup(configuration);
        if (writerGroupModel == null)
        {
          code = StatusCodes.BadNoMatch;
          nodeId = NodeId.Null;
          value = (PubSubConfigurationValueDataType) null;
        }
        else
        {
          code = StatusCodes.Good;
          nodeId = writerGroupModel.NodeId;
          value = new PubSubConfigurationValueDataType()
          {
            ConfigurationElement = r,
            Name = writerGroupModel.Name,
            Identifier = (Variant) writerGroupModel.WriterGroupId
          };
        }
      }
    }

    /// <summary>
    /// Reader-group mirror of RemoveWriterGroup: index check, then removal by the requested group's
    /// name.
    /// </summary>
    private StatusCode RemoveReaderGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      PubSubConnectionDataType connectionDataType;
      PubSubConnectionModel pubSubConnectionModel = this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out connectionDataType);
      if (pubSubConnectionModel == null)
      {
        return code;
      }
      if ((int) r.GroupIndex >= connectionDataType.ReaderGroups.Count)
      {
        return StatusCodes.BadInvalidArgument;
      }
      ReaderGroupDataType readerGroupDataType = connectionDataType.ReaderGroups[(int) r.GroupIndex];
      return !pubSubConnectionModel.RemoveReaderGroup(((PubSubGroupDataType) readerGroupDataType).Name) ? StatusCodes.BadNoMatch : StatusCodes.Good;
    }

    /// <summary>
    /// Like AddWriterGroup, but only the name is compared and reported, because no group id is read
    /// for reader groups here.
    /// </summary>
    private void AddReaderGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId,
      out PubSubConfigurationValueDataType value)
    {
      nodeId = NodeId.Null;
      value = (PubSubConfigurationValueDataType) null;
      PubSubConnectionDataType connectionDataType;
      PubSubConnectionModel pubSubConnectionModel = this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out connectionDataType);
      if (pubSubConnectionModel == null)
      {
        return;
      }
      if ((int) r.GroupIndex >= connectionDataType.ReaderGroups.Count)
      {
        code = StatusCodes.BadInvalidArgument;
      }
      else
      {
        ReaderGroupDataType configuration = connectionDataType.ReaderGroups[(int) r.GroupIndex];
        ReaderGroupModel readerGroupModel = pubSubConnectionModel.AddReaderGroup(configuration, out code);
        if (readerGroupModel == null)
        {
          return;
        }
        code = StatusCodes.Good;
        nodeId = readerGroupModel.NodeId;
        if (((PubSubGroupDataType) configuration).Name == readerGroupModel.Name)
        {
          return;
        }
        value = new PubSubConfigurationValueDataType()
        {
          ConfigurationElement = r,
          Name = readerGroupModel.Name
        };
      }
    }

    /// <summary>
    /// Reader-group mirror of ModifyWriterGroup, again without a remove-and-readd fallback.
    /// </summary>
    private void ModifyReaderGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId)
    {
      ReaderGroupDataType group;
      ReaderGroupModel readerGroupModel = this.FindReaderGroup((PubSubConfigurationDataType) conf, r, out code, out group);
      if (readerGroupModel != null)
      {
        code = readerGroupModel.Update(group);
        nodeId = readerGroupModel.NodeId;
      }
      else
      {
        nodeId = NodeId.Null;
      }
    }

    private void EnterConfiguringStateReaderGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      ReaderGroupDataType group;
      this.FindReaderGroup((PubSubConfigurationDataType) conf, r, out code, out group)?.EnterConfiguringState();
    }

    private void LeaveConfiguringStateReaderGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      ReaderGroupDataType group;
      this.FindReaderGroup((PubSubConfigurationDataType) conf, r, out code, out group)?.LeaveConfiguringState();
    }

    /// <summary>
    /// Same as MatchWriterGroup, but value carries only the name, and connection-lookup failures
    /// also become BadNotFound.
    /// </summary>
    private void MatchReaderGroup(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId,
      out PubSubConfigurationValueDataType value)
    {
      PubSubConnectionDataType connectionDataType;
      PubSubConnectionModel pubSubConnectionModel = this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out connectionDataType);
      if (pubSubConnectionModel == null)
      {
        code = StatusCodes.BadNotFound;
        nodeId = NodeId.Null;
        value = (PubSubConfigurationValueDataType) null;
      }
      else if ((int) r.GroupIndex >= connectionDataType.ReaderGroups.Count)
      {
        code = StatusCodes.BadInvalidArgument;
        nodeId = NodeId.Null;
        value = (PubSubConfigurationValueDataType) null;
      }
      else
      {
        ReaderGroupDataType configuration = connectionDataType.ReaderGroups[(int) r.GroupIndex];
        ReaderGroupModel readerGroupModel = pubSubConnectionModel.MatchReaderGroup(configuration);
        if (readerGroupModel == null)
        {
          code = StatusCodes.BadNoMatch;
          nodeId = NodeId.Null;
          value = (PubSubConfigurationValueDataType) null;
        }
        else
        {
          code = StatusCodes.Good;
          nodeId = readerGroupModel.NodeId;
          value = new PubSubConfigurationValueDataType()
          {
            ConfigurationElement = r,
            Name = readerGroupModel.Name
          };
        }
      }
    }

    /// <summary>
    /// After checking ConnectionIndex, removes by the requested connection's name only, without
    /// IsMatch. Example: a request connection named C1 removes the first live connection named C1,
    /// while a request with a null name removes only a live connection whose Name is null.
    /// </summary>
    private StatusCode RemoveConnection(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      if ((int) r.ConnectionIndex >= conf.Connections.Count)
      {
        return StatusCodes.BadInvalidArgument;
      }
      PubSubConnectionDataType connection = conf.Connections[(int) r.ConnectionIndex];
      return !this.RemoveConnection(connection.Name) ? StatusCodes.BadNoMatch : StatusCodes.Good;
    }

    /// <summary>
    /// Refuses the add with BadBrowseNameDuplicated when FindConnection already resolves the
    /// request to a live connection. Otherwise it creates the model, and a StatusException from
    /// creation becomes the result code. When the model's name differs from the requested one,
    /// value reports the assigned name.
    /// </summary>
    private void AddConnection(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId,
      out PubSubConfigurationValueDataType value)
    {
      nodeId = NodeId.Null;
      value = (PubSubConfigurationValueDataType) null;
      if ((int) r.ConnectionIndex >= conf.Connections.Count)
      {
        code = StatusCodes.BadInvalidArgument;
      }
      else
      {
        PubSubConnectionDataType connection = conf.Connections[(int) r.ConnectionIndex];
        // With a null requested name and ElementMatch, this duplicate check compares by content
        // through IsMatch instead of by name.
        if (this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out PubSubConnectionDataType _) != null)
        {
          code = StatusCodes.BadBrowseNameDuplicated;
        }
        else
        {
          try
          {
            PubSubConnectionModel connectionModel = this.AddConnection(connection);
            if (connectionModel == null)
            {
              return;
            }
            code = StatusCodes.Good;
            nodeId = connectionModel.NodeId;
            if (connection.Name == connectionModel.Name)
            {
              return;
            }
            value = new PubSubConfigurationValueDataType()
            {
              ConfigurationElement = r,
              Name = connectionModel.Name
            };
          }
          catch (StatusException ex)
          {
            code = ex.StatusCode;
          }
        }
      }
    }

    /// <summary>
    /// Applies the requested connection through the live model's Update. There is no
    /// remove-and-readd fallback for connections.
    /// </summary>
    private void ModifyConnection(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId)
    {
      PubSubConnectionDataType connection;
      PubSubConnectionModel pubSubConnectionModel = this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out connection);
      if (pubSubConnectionModel != null)
      {
        code = pubSubConnectionModel.Update(connection);
        nodeId = pubSubConnectionModel.NodeId;
      }
      else
      {
        nodeId = NodeId.Null;
      }
    }

    private void EnterConfiguringStateConnection(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      PubSubConnectionDataType con;
      this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out con)?.EnterConfiguringState();
    }

    private void LeaveConfiguringStateConnection(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      StatusCode code;
      PubSubConnectionDataType con;
      this.FindConnection((PubSubConfigurationDataType) conf, r, out code, out con)?.LeaveConfiguringState();
    }

    /// <summary>
    /// Published data sets are indexed by ElementIndex alone, ignoring ConnectionIndex and
    /// GroupIndex, and are removed by name through the folder.
    /// </summary>
    private StatusCode RemovePublishedDataSet(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType r)
    {
      if ((int) r.ElementIndex >= conf.PublishedDataSets.Count)
      {
        return StatusCodes.BadInvalidArgument;
      }
      PublishedDataSetDataType publishedDataSetDataType = conf.PublishedDataSets[(int) r.ElementIndex];
      return this.RemovePublishedDataSet(publishedDataSetDataType.Name);
    }

    /// <summary>
    /// An out-of-range ElementIndex or an empty or null name gives BadInvalidArgument. A null
    /// return from the folder is reported as BadBrowseNameDuplicated, and a StatusException as its
    /// own code. value always stays null here, so data set adds never fill ConfigurationValues.
    /// </summary>
    private void AddPublishedDataSet(
      PubSubConfigurationDataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId,
      out PubSubConfigurationValueDataType value)
    {
      nodeId = NodeId.Null;
      value = (PubSubConfigurationValueDataType) null;
      if ((int) r.ElementIndex >= conf.PublishedDataSets.Count)
      {
        code = StatusCodes.BadInvalidArgument;
      }
      else
      {
        PublishedDataSetDataType dataSet = conf.PublishedDataSets[(int) r.ElementIndex];
        if (string.IsNullOrEmpty(dataSet.Name))
        {
          code = StatusCodes.BadInvalidArgument;
        }
        else
        {
          PublishedDataSetModel publishedDataSetModel;
          try
          {
            publishedDataSetModel = this.AddPublishedDataSet(dataSet);
          }
          catch (StatusException ex)
          {
            code = ex.StatusCode;
            return;
          }
          if (publishedDataSetModel != null)
          {
            code = StatusCodes.Good;
            nodeId = publishedDataSetModel.NodeId;
          }
          else
            code = StatusCodes.BadBrowseNameDuplicated;
        }
      }
    }

    /// <summary>
    /// Finds the live data set by the requested name and applies Update. name returns the live
    /// name, which ModifyElementsInternal collects so that writers publishing that data set can be
    /// rebuilt afterwards.
    /// </summary>
    private void ModifyPublishedDataSet(
      PubSubConfigurationDataType conf,
      PubSubConfigurationRefDataType r,
      out StatusCode code,
      out NodeId nodeId,
      out string name)
    {
      name = (string) null;
      nodeId = NodeId.Null;
      if ((int) r.ElementIndex >= conf.PublishedDataSets.Count)
      {
        code = StatusCodes.BadInvalidArgument;
      }
      else
      {
        PublishedDataSetDataType dataSet = conf.PublishedDataSets[(int) r.ElementIndex];
        PublishedDataSetModel publishedDataSet = this.PublishedDataSets.FindPublishedDataSet(dataSet.Name);
        if (publishedDataSet != null)
        {
          nodeId = publishedDataSet.NodeId;
          name = publishedDataSet.Name;
          StatusCode statusCode = publishedDataSet.Update(dataSet);
          // BadRequestNotAllowed means the data set cannot be updated in place. The old model is released
          // before it is removed, and a new one is built from the request; its NodeId replaces the
          // one set above.
          if (!(statusCode == StatusCodes.BadRequestNotAllowed))
          {
            code = statusCode;
          }
          else
          {
            publishedDataSet.Release();
            this.RemoveAndReaddPublishedDataSet(dataSet, out code, out nodeId);
          }
        }
        else
          code = StatusCodes.BadNoMatch;
      }
    }

    /// <summary>
    /// Throws InvalidOperationException when the name cannot be removed. A null result from the add
    /// maps to the generic Bad code, and a StatusException to its own code.
    /// </summary>
    private void RemoveAndReaddPublishedDataSet(
      PublishedDataSetDataType dataSet,
      out StatusCode code,
      out NodeId nodeId)
    {
      nodeId = (NodeId) null;
      if (this.RemovePublishedDataSet(dataSet.Name) != StatusCodes.Good)
      {
        throw new InvalidOperationException("Cannot remove PublishedDataSet " + dataSet.Name);
      }
      try
      {
        PublishedDataSetModel publishedDataSetModel = this.AddPublishedDataSet(dataSet);
        if (publishedDataSetModel != null)
        {
          code = StatusCodes.Good;
          nodeId = publishedDataSetModel.NodeId;
        }
        else
        {
          code = StatusCodes.Bad;
        }
      }
      catch (StatusException ex)
      {
        code = ex.StatusCode;
      }
    }

    /// <summary>
    /// Depth-first walk. A nested folder is entered recursively and its data sets are appended in
    /// place, so the result is flat and keeps folder order. Objects that are neither folders nor
    /// data sets are skipped. The collection is appended to through its List base type.
    /// </summary>
    private static void CollectPublishedDataSets(
      PublishedDataSetDataTypeCollection publishedDataSets,
      DataSetFolderModel folder)
    {
      foreach (BaseObjectModel baseObjectModel in folder)
      {
        DataSetFolderModel folder1 = baseObjectModel as DataSetFolderModel;
        if (folder1 != null)
        {
          PublishSubscribeModel.CollectPublishedDataSets(publishedDataSets, folder1);
        }
        else
        {
          PublishedDataSetModel publishedDataSetModel = baseObjectModel as PublishedDataSetModel;
          if (publishedDataSetModel != null)
          {
            PublishedDataSetDataType publishedDataSetDataType = publishedDataSetModel.ToDataType();
            ((List<PublishedDataSetDataType>) publishedDataSets).Add(publishedDataSetDataType);
          }
        }
      }
    }

    /// <summary>
    /// AddConnection gives each connection this object as its locator, so name lookups made through
    /// IDataSetLocator end in these two delegations to the folders.
    /// </summary>
    IPublishedDataSet IDataSetLocator.FindPublishedDataSet(string name)
    {
      return (IPublishedDataSet)this.PublishedDataSets.FindPublishedDataSet(name);
    }

    ISubscribedDataSet IDataSetLocator.FindSubscribedDataSet(string name)
    {
      return (ISubscribedDataSet) this.SubscribedDataSets.FindSubscribedDataSet(name);
    }

    /// <summary>
    /// Activation replays the stored configuration. Deactivation writes the current one through the
    /// same save path that a fully successful UpdateConfiguration uses.
    /// </summary>
    void IActivatableModel.ActivateModel(RequestContext context)
    {
      this.LoadConfiguration();
    }

    void IActivatableModel.DeactivateModel()
    {
      this.SaveConfiguration();
    }

    /// <summary>
    /// Disposes the status object and every connection, then empties the list. CollectionChanged is
    /// not raised, and the published data set folder is left as it is.
    /// </summary>
    public void Dispose()
    {
      this.Status.Dispose();

      foreach (var c in m_connections)
      {
        c.Dispose();
      }

      this.m_connections.Clear();
    }

    /// <summary>
    /// Pairs a live writer group with a snapshot of one of its writers, so that writers can be
    /// collected first and rebuilt afterwards.
    /// </summary>
    private struct WriterGroupModelDataSetWriterDataTypePair
    {
      public WriterGroupModel WriterGroup { get; set; }

      public DataSetWriterDataType DataSetWriter { get; set; }
    }

    /// <summary>
    /// Handles only references that carry ElementMatch, in the order connections, reader groups,
    /// writer groups. Connections come first because the group matches find the live connection by
    /// the requested name, which a successful connection match has just filled in. Each success
    /// writes the live element's name into the request, which changes the caller's conf object.
    /// </summary>
    private bool MatchElements(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType[] references,
      int count,
      PubSubConfigurationChangeResult ret)
    {
      bool changed = false;

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceConnection) && this.IsOp(r, PubSubConfigurationRefMask.ElementMatch))
        {
          StatusCode code;
          NodeId nodeId;
          PubSubConfigurationValueDataType value;
          this.MatchConnection(conf, r, out code, out nodeId, out value);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationObjects[i] = nodeId;
          ret.ConfigurationValues[i] = value;

          if (code.IsGood())
          {
            // Example: a request connection with a null name matches the live connection Conn1 by
            // content. Writing Conn1 here lets the group references under it find that connection
            // by name.
            conf.Connections[(int) r.ConnectionIndex].Name = value.Name;
            changed = true;
          }
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReaderGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementMatch))
        {
          StatusCode code;
          NodeId nodeId;
          PubSubConfigurationValueDataType value;
          this.MatchReaderGroup(conf, r, out code, out nodeId, out value);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationObjects[i] = nodeId;
          ret.ConfigurationValues[i] = value;

          if (code.IsGood())
          {
            conf.Connections[(int) r.ConnectionIndex].ReaderGroups[(int) r.GroupIndex].Name = value.Name;
            changed = true;
          }
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriterGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementMatch))
        {
          StatusCode code;
          NodeId nodeId;
          PubSubConfigurationValueDataType value;
          this.MatchWriterGroup(conf, r, out code, out nodeId, out value);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationObjects[i] = nodeId;
          ret.ConfigurationValues[i] = value;

          if (code.IsGood())
          {
            conf.Connections[(int) r.ConnectionIndex].WriterGroups[(int) r.GroupIndex].Name = value.Name;
            changed = true;
          }
        }
      }

      return changed;
    }

    /// <summary>
    /// Removes children before parents: writers, readers, writer groups, reader groups,
    /// connections, then published data sets. Only ReferencesResults is written; NodeIds and values
    /// stay at their defaults for removals. It returns true as soon as any single removal
    /// succeeded.
    /// </summary>
    private bool RemoveElements(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType[] references,
      int count,
      PubSubConfigurationChangeResult ret)
    {
      var changed = false;

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriter) && this.IsOp(r, PubSubConfigurationRefMask.ElementRemove))
        {
          var removeCode = this.RemoveWriter(conf, r);
          ret.ReferencesResults[i] = removeCode;
          changed |= removeCode.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReader) && this.IsOp(r, PubSubConfigurationRefMask.ElementRemove))
        {
          var removeCode = this.RemoveReader(conf, r);
          ret.ReferencesResults[i] = removeCode;
          changed |= removeCode.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriterGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementRemove))
        {
          var removeCode = this.RemoveWriterGroup(conf, r);
          ret.ReferencesResults[i] = removeCode;
          changed |= removeCode.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReaderGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementRemove))
        {
          var removeCode = this.RemoveReaderGroup(conf, r);
          ret.ReferencesResults[i] = removeCode;
          changed |= removeCode.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceConnection) && this.IsOp(r, PubSubConfigurationRefMask.ElementRemove))
        {
          var removeCode = this.RemoveConnection(conf, r);
          ret.ReferencesResults[i] = removeCode;
          changed |= removeCode.IsGood();
        }
      }

      // Published data sets are removed last, after every writer removal in the batch has run.
      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferencePubDataset) && this.IsOp(r, PubSubConfigurationRefMask.ElementRemove))
        {
          var removeCode = this.RemovePublishedDataSet(conf, r);
          ret.ReferencesResults[i] = removeCode;
          changed |= removeCode.IsGood();
        }
      }

        return changed;
    }

    /// <summary>
    /// Brackets the modifications with EnterConfiguringState and LeaveConfiguringState, so the
    /// referenced live elements are in their configuring state while they are updated. Leave runs
    /// the element kinds in the reverse order of Enter.
    /// </summary>
    private bool ModifyElements(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType[] references,
      int count,
      string[] preferredLocales,
      NodeId[] roles,
      PubSubConfigurationChangeResult ret)
    {
      this.EnterConfiguringState(conf, references, count);
      var changed = this.ModifyElementsInternal(conf, references, count, preferredLocales, roles, ret);
      this.LeaveConfiguringState(conf, references, count);
      return changed;
    }

    /// <summary>
    /// Modifies in the order published data sets, connections, reader groups, writer groups,
    /// readers, writers, recording a code and a NodeId per reference. Names of successfully
    /// modified data sets go into a set, so a data set referenced twice is counted once.
    /// </summary>
    private bool ModifyElementsInternal(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType[] references,
      int count,
      string[] preferredLocales,
      NodeId[] roles,
      PubSubConfigurationChangeResult ret)
    {
      bool changed = false;
      var changedDataSetNames = new HashSet<string>();

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferencePubDataset) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          StatusCode code;
          NodeId nodeId;
          string changedDataSetName;
          this.ModifyPublishedDataSet(conf, r, out code, out nodeId, out changedDataSetName);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();

          if (code.IsGood())
          {
            changedDataSetNames.Add(changedDataSetName);
          }
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceConnection) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          StatusCode code;
          NodeId nodeId;
          this.ModifyConnection(conf, r, out code, out nodeId);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReaderGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          StatusCode code;
          NodeId nodeId;
          this.ModifyReaderGroup(conf, r, out code, out nodeId);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriterGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          StatusCode code;
          NodeId nodeId;
          this.ModifyWriterGroup(conf, r, out code, out nodeId);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReader) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          StatusCode code;
          NodeId nodeId;
          this.ModifyReader(conf, r, preferredLocales, roles, out code, out nodeId);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriter) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          StatusCode code;
          NodeId nodeId;
          this.ModifyWriter(conf, r, preferredLocales, roles, out code, out nodeId);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      // Writers that publish a modified data set are rebuilt from their own current configuration.
      // Example: modifying DS1 rebuilds every writer whose PublishedDataSetName is DS1, across all
      // connections. The pairs are collected into a list first, so removal does not happen during
      // the enumeration of connections and groups. The outcomes of these rebuilds are not recorded
      // in the change result.
      if (changedDataSetNames.Count != 0)
      {
        var writers = new List<WriterGroupModelDataSetWriterDataTypePair>();

        foreach (var c in m_connections)
        {
          foreach (var wg in c.WriterGroups)
          {
            foreach (var w in wg)
            {
              if (changedDataSetNames.Contains(w.PublishedDataSetName))
              {
                writers.Add(new WriterGroupModelDataSetWriterDataTypePair
                {
                  WriterGroup = wg,
                  DataSetWriter = w.ToDataType(false)
                });
              }
            }
          }
        }

        foreach (var p in writers)
        {
          StatusCode code;
          NodeId nodeId;
          this.RemoveAndReaddWriter(p.WriterGroup, p.DataSetWriter, preferredLocales, roles, out code, out nodeId);
        }
      }

      return changed;
    }

    /// <summary>
    /// Enters parents before children: connections, reader groups, writer groups, readers, writers.
    /// Only references with ElementModify take part, and references that do not resolve are
    /// skipped.
    /// </summary>
    private void EnterConfiguringState(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType[] references,
      int count)
    {
      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceConnection) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.EnterConfiguringStateConnection(conf, r);
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReaderGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.EnterConfiguringStateReaderGroup(conf, r);
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriterGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.EnterConfiguringStateWriterGroup(conf, r);
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReader) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.EnterConfiguringStateReader(conf, r);
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriter) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.EnterConfiguringStateWriter(conf, r);
        }
      }
    }

    /// <summary>
    /// Exact reverse of EnterConfiguringState, so children leave before their parents.
    /// </summary>
    private void LeaveConfiguringState(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType[] references,
      int count)
    {
      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriter) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.LeaveConfiguringStateWriter(conf, r);
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReader) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.LeaveConfiguringStateReader(conf, r);
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriterGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.LeaveConfiguringStateWriterGroup(conf, r);
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReaderGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.LeaveConfiguringStateReaderGroup(conf, r);
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceConnection) && this.IsOp(r, PubSubConfigurationRefMask.ElementModify))
        {
          this.LeaveConfiguringStateConnection(conf, r);
        }
      }
    }

    /// <summary>
    /// Adds parents before children: published data sets, connections, reader groups, writer
    /// groups, readers, writers. Each child lookup searches the live model, so a group and its new
    /// connection can arrive in the same batch. Each reference records its code, its NodeId and any
    /// assigned name or id.
    /// </summary>
    private bool AddElements(
      PubSubConfiguration2DataType conf,
      PubSubConfigurationRefDataType[] references,
      int count,
      string[] preferredLocales,
      NodeId[] roles,
      PubSubConfigurationChangeResult ret)
    {
      var changed = false;

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferencePubDataset) && this.IsOp(r, PubSubConfigurationRefMask.ElementAdd))
        {
          StatusCode code;
          NodeId nodeId;
          PubSubConfigurationValueDataType value;
          this.AddPublishedDataSet(conf, r, out code, out nodeId, out value);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationValues[i] = value;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceConnection) && this.IsOp(r, PubSubConfigurationRefMask.ElementAdd))
        {
          StatusCode code;
          NodeId nodeId;
          PubSubConfigurationValueDataType value;
          this.AddConnection(conf, r, out code, out nodeId, out value);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationValues[i] = value;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReaderGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementAdd))
        {
          StatusCode code;
          NodeId nodeId;
          PubSubConfigurationValueDataType value;
          this.AddReaderGroup(conf, r, out code, out nodeId, out value);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationValues[i] = value;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriterGroup) && this.IsOp(r, PubSubConfigurationRefMask.ElementAdd))
        {
          StatusCode code;
          NodeId nodeId;
          PubSubConfigurationValueDataType value;
          this.AddWriterGroup(conf, r, out code, out nodeId, out value);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationValues[i] = value;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceReader) && this.IsOp(r, PubSubConfigurationRefMask.ElementAdd))
        {
          StatusCode code;
          NodeId nodeId;
          PubSubConfigurationValueDataType value;
          this.AddReader(conf, r, preferredLocales, roles, out code, out nodeId, out value);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationValues[i] = value;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      for (int i = 0; i < count; ++i)
      {
        var r = references[i];

        if (this.IsRef(r, PubSubConfigurationRefMask.ReferenceWriter) && this.IsOp(r, PubSubConfigurationRefMask.ElementAdd))
        {
          StatusCode code;
          NodeId nodeId;
          PubSubConfigurationValueDataType value;
          this.AddWriter(conf, r, preferredLocales, roles, out code, out nodeId, out value);
          ret.ReferencesResults[i] = code;
          ret.ConfigurationValues[i] = value;
          ret.ConfigurationObjects[i] = nodeId;
          changed |= code.IsGood();
        }
      }

      return changed;
    }

    /// <summary>
    /// Exact comparison: the bits kept by the constant mask must equal val, so a reference that
    /// passes names exactly that one element kind. Example: a reference whose kept bits equal
    /// ReferenceWriter passes for ReferenceWriter and fails for ReferenceReader.
    /// </summary>
    private bool IsRef(
      PubSubConfigurationRefDataType r,
      PubSubConfigurationRefMask val)
    {
      return ((uint) r.ConfigurationMask & 8176U) == (uint) val;
    }

    /// <summary>
    /// Flag test: true when all of val's bits are set. One reference may therefore carry several
    /// operations and take part in several phases, with the later phase overwriting its result
    /// slots.
    /// </summary>
    private bool IsOp(PubSubConfigurationRefDataType r, PubSubConfigurationRefMask val)
    {
      return r.ConfigurationMask.HasFlag((Enum) val);
    }

    /// <summary>
    /// Parameterless construction goes through the template constructor with a null template.
    /// </summary>
    public PublishSubscribeModel()
      : this((PublishSubscribeModel) null)
    {
    }

    /// <summary>
    /// Copies a template model. Arrays are cloned as shallow copies, nested models are rebuilt
    /// through their copy constructors, and nullable values are copied when set. Connections are
    /// not copied, so the list starts empty. VariableService, ConnectionProvider, the message
    /// context and the persistence delegates are not set here, so LoadConfiguration and
    /// SaveConfiguration do nothing for such a model.
    /// </summary>
    public PublishSubscribeModel(
      PublishSubscribeModel template,
      DummyArgument dummy = null)
      : base((PubSubKeyServiceModel) template)
    {
      this.m_connections = new List<PubSubConnectionModel>();
      if (template == null)
      {
        // Without a template, only the data set folder and a status object in its default state
        // are created; the other properties stay null.
        this.PublishedDataSets = new DataSetFolderModel();
        this.Status = new PubSubStatusModel();
      }
      else
      {
        if (template.ConfigurationProperties != null)
        {
          this.ConfigurationProperties = (KeyValuePair[]) template.ConfigurationProperties.Clone();
        }
        if (template.ConfigurationVersion.HasValue)
        {
          this.ConfigurationVersion = template.ConfigurationVersion;
        }
        if (template.DataSetClasses != null)
        {
          this.DataSetClasses = new FolderModel(template.DataSetClasses);
        }
        if (template.DefaultDatagramPublisherId.HasValue)
        {
          this.DefaultDatagramPublisherId = template.DefaultDatagramPublisherId;
        }
        if (template.DefaultSecurityKeyServices != null)
        {
          this.DefaultSecurityKeyServices = (EndpointDescription[]) template.DefaultSecurityKeyServices.Clone();
        }
        if (template.Diagnostics != null)
        {
          this.Diagnostics = new PubSubDiagnosticsRootModel(template.Diagnostics);
        }
        // PublishedDataSets and Status are always rebuilt from the template. The other nested
        // models are copied only when non-null.
        this.PublishedDataSets = new DataSetFolderModel(template.PublishedDataSets);
        if (template.PubSubCapablities != null)
        {
          this.PubSubCapablities = new PubSubCapabilitiesModel(template.PubSubCapablities);
        }
        if (template.PubSubConfiguration != null)
        {
          this.PubSubConfiguration = new PubSubConfigurationModel(template.PubSubConfiguration);
        }
        this.Status = new PubSubStatusModel(template.Status);
        if (template.SubscribedDataSets != null)
        {
          this.SubscribedDataSets = new SubscribedDataSetFolderModel(template.SubscribedDataSets);
        }
        this.SupportedTransportProfiles = template.SupportedTransportProfiles == null ? (string[]) null : (string[]) template.SupportedTransportProfiles.Clone();
      }
    }

    /// <summary>
    /// Every object and method id on this node gets the same dispatcher; DispatchMethod decides by
    /// the method declaration id.
    /// </summary>
    public override CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
    {
      return DispatchMethod;
    }

    /// <summary>
    /// Chooses the handler: the base class's PubSubKeyServiceMethods if it implements
    /// IPublishSubscribeMethods, otherwise this object if it does. With neither, the call fails
    /// with BadUserAccessDenied before any method id is checked. Three method ids are handled here,
    /// and every other id goes to the base dispatcher.
    /// </summary>
    public override StatusCode DispatchMethod(
      RequestContext context,
      MethodHandle methodHandle,
      IList<Variant> inputArguments,
      List<StatusCode> inputArgumentResults,
      List<Variant> outputArguments)
    {
      IPublishSubscribeMethods publishSubscribeMethods = this.PubSubKeyServiceMethods as IPublishSubscribeMethods;
      if (publishSubscribeMethods == null)
        publishSubscribeMethods = this as IPublishSubscribeMethods;
      if (publishSubscribeMethods == null)
        return StatusCodes.BadUserAccessDenied;
      if (methodHandle.MethodDeclarationId == MethodIds.PublishSubscribeType_AddConnection)
      {
        NodeId connection;

        // A new empty PubSubConnectionDataType is given to GetValue as the fallback value. The new
        // connection's NodeId is written to the first output only when the status is good.
        StatusCode statusCode = publishSubscribeMethods.AddConnection(context, this, inputArguments[0].GetValue<PubSubConnectionDataType>(new PubSubConnectionDataType()), out connection);

        if (statusCode.IsGood())
        {
          outputArguments[0] = new Variant(connection);
        }

        return statusCode;
      }
      if (methodHandle.MethodDeclarationId == MethodIds.PublishSubscribeType_RemoveConnection)
      {
        // The single input is converted to the NodeId of the connection to remove, and the
        // handler's code is returned unchanged.
        StatusCode code = publishSubscribeMethods.RemoveConnection(context, this, inputArguments[0].ToNodeId());
        return code;
      }
      if (methodHandle.MethodDeclarationId == MethodIds.PublishSubscribeType_SetSecurityKeys)
      {
        // Seven inputs are read by position. Null variants in the first two become null strings
        // instead of going through ToString.
        StatusCode code = publishSubscribeMethods.SetSecurityKeys(context, this, inputArguments[0].IsNull ? (string) null : inputArguments[0].ToString(), inputArguments[1].IsNull ? (string) null : inputArguments[1].ToString(), inputArguments[2].ToUInt32(), inputArguments[3].ToByteString(), inputArguments[4].ToByteStringArray(), inputArguments[5].ToDouble(), inputArguments[6].ToDouble());
        return code;
      }
      // Any method id not matched above is handed to the base class dispatcher with all arguments.
      return base.DispatchMethod(context, methodHandle, inputArguments, inputArgumentResults, outputArguments);
    }
  }
}
