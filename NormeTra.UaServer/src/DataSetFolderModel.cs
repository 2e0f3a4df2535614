using System;
using System.Collections.Generic;
using NormeTra.UaBase;
using System.Collections;
using System.Collections.Specialized;
using System.Linq;


#pragma warning disable 1591

namespace NormeTra.UaServer
{
	#region DataSetFolderModel Class

#if (!OPCUA_EXCLUDE_DataSetFolderModel)


	/// <summary>
	/// A folder containing DataSets.
	/// </summary>
	[UaTypeDefinition(NodeId = 14477, NamespaceUri = "http://opcfoundation.org/UA/")]
	[UaAutoNodeVersion]

	 public class DataSetFolderModel : FolderModel, INotifyCollectionChanged, IEnumerable<BaseObjectModel>, IMethodDispatcher
	{
		#region Public Properties

		/// <summary>
		/// A unique UA identifier of the instance, i.e. ns=2;g=36bb9b0f-1a71-4109-b96a-e39d391dc2b3
		/// </summary>
		[UaInstanceDeclaration(AttributeId = Attributes.NodeId, IsAttribute = true)]
		public new NodeId NodeId { get; set; }
		
		/// <summary>
		/// Name of the DataSetFolder. Corresponds to BrowseName.
		/// </summary>
		public string Name { get; }
		#endregion

		#region Event Callbacks

		/// <summary>
		/// A notification when the children collection changes (folders of variables in this case).
		/// </summary>
		public event NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Enumerator for the folder children
		/// Returns one BaseObjectModel per child
		/// </summary>
		public IEnumerator<BaseObjectModel> GetEnumerator()
		{
			return m_folders.Concat((IEnumerable<BaseObjectModel>)m_publishedDataSets).GetEnumerator();
		}

		/// <inheritdoc />
		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_folders.Concat((IEnumerable<BaseObjectModel>)m_publishedDataSets).GetEnumerator();
		}
		#endregion

		#region Custom Methods

		/// <summary>
		/// Creates a DataSetFolderModel for the PubSub root folder.
		/// </summary>
		internal DataSetFolderModel(IPubSubVariableService variableService) : this()
		{
			if (variableService == null) throw new ArgumentNullException(nameof(variableService));

			VariableService = variableService;
			FullPath = null;
			Name = null;
		}

		/// <summary>
		/// Creates a node model for a sub-folder below the PubSub root folder.
		/// </summary>
		DataSetFolderModel(IPubSubVariableService variableService, string[] dataSetFolder, string name) : this()
		{
			Name = name;
			VariableService = variableService;

			var newFullPath = dataSetFolder?.ToList() ?? new List<string>();
			newFullPath.Add(Name);
			FullPath = newFullPath.ToArray();
		}

		/// <summary>
		/// Adds a published data set object to this or a nested folder.
		/// Must be called on the root node only and does this recursively in the folder structure.
		/// </summary>
		internal PublishedDataSetModel AddPublishedDataSet(PublishedDataSetDataType dataSet)
		{
			if (!IsRoot)
			{
				throw new InvalidOperationException("AddPublishedDataSet may only be called from the root node.");
			}
			if (FindPublishedDataSet(dataSet.Name) != null)
			{
				throw new StatusException(StatusCodes.BadBrowseNameDuplicated);
			}

			var folder = CreateDataSetFolderIfNotExists(dataSet.DataSetFolder);
			var result = CreatePublishedDataSet(dataSet, VariableService);
			folder.AddPublishedDataSet(result);
			return result;
		}

		/// <summary>
		/// Add a data set for the given data set folder in the namespace tree.
		/// </summary>
		void AddPublishedDataSet(PublishedDataSetModel dataSet)
		{
			m_publishedDataSets.Add(dataSet);
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, dataSet));
		}

		/// <summary>
		/// Removes the published data set from the namespace tree.
		/// May only be called from the root node.
		/// </summary>
		internal StatusCode RemovePublishedDataSet(string dataSetName)
		{
			if (!IsRoot)
			{
				throw new InvalidOperationException("RemovePublishedDataSet may only be called from the root node.");
			}

			if (dataSetName == null) { throw new ArgumentNullException(nameof(dataSetName)); }

			var dataSet = FindPublishedDataSet(dataSetName, out var parent);
			if (dataSet != null)
			{
				if (dataSet.IsConnected)
				{
					return StatusCodes.BadConfigurationError;
				}

				if (parent.RemovePublishedDataSet(dataSet))
				{
					RemoveAtMostOneEmptyFolder();
					return StatusCodes.Good;
				}
			}

			return StatusCodes.BadNoMatch;
		}

		bool RemovePublishedDataSet(PublishedDataSetModel dataSet)
		{
			if (m_publishedDataSets.Remove(dataSet))
			{
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, dataSet));
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes at most one empty folder from the tree starting at root node.
		/// An empty subtree (not only an empty folder) is detected and removed at the top level.
		/// </summary>
		/// <remarks>
		/// This algorithm will remove at most one empty folder, because it only
		/// iterates once over the folders. So it may not remove empty folder on lower levels
		/// but in this case A n empty sub-tree will always be detected and removed at its top level. 
		/// This algorithm will remove at most 1 folder, because it only iterates one level over the folders and then removes
		/// substree from the top level.
		/// So a subtree will be removed completely but not always all existing empty folders will be detected.
		/// </remarks>
		void RemoveAtMostOneEmptyFolder()
		{
			DataSetFolderModel emptyFolder = null;
			foreach (var folder in m_folders.ToList())
			{
				folder.RemoveAtMostOneEmptyFolder();
				if (folder.IsEmpty)
				{
					emptyFolder = folder;
					break;
				}
			}

			if (emptyFolder != null)
			{
				m_folders.Remove(emptyFolder);
				CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, emptyFolder));
			}
		}


		/// <summary>
		/// Finds the data set in the namespace tree.
		/// </summary>
		public PublishedDataSetModel FindPublishedDataSet(string dataSetName)
		{
			if (dataSetName == null) { throw new ArgumentNullException(nameof(dataSetName)); }

			return FindPublishedDataSet(dataSetName, out var _);
		}

		PublishedDataSetModel FindPublishedDataSet(string dataSetName, out DataSetFolderModel folder)
		{
			foreach (var dataSet in m_publishedDataSets)
			{
				if (dataSet.Name == dataSetName)
				{
					folder = this;
					return dataSet;
				}
			}

			foreach (var subFolder in m_folders)
			{
				var result = subFolder.FindPublishedDataSet(dataSetName, out folder);
				if (result != null)
				{
					return result;
				}
			}

			folder = null;
			return null;
		}

		/// <summary>
		/// Create the data set folders for the given path if not existing.
		/// </summary>
		private DataSetFolderModel CreateDataSetFolderIfNotExists(IEnumerable<string> path)
		{
			if (path == null || !path.Any())
			{
				return this;
			}

			if (path.Any(n => n == null))
			{
				throw new StatusException(StatusCodes.BadConfigurationError);
			}

			DataSetFolderModel result = null;
			var name = path.First();
			foreach (var folder in m_folders)
			{
				if (folder.Name == name)
				{
					result = folder;
					break;
				}
			}

			if (result == null)
			{
				result = AddDataSetFolder(name);
			}

			return result.CreateDataSetFolderIfNotExists(path.Skip(1));
		}

		/// <summary>
		/// Add a DataSetFolderModel instance to the list.
		/// </summary>
		DataSetFolderModel AddDataSetFolder(string name)
		{
			var result = new DataSetFolderModel(VariableService, FullPath, name);
			m_folders.Add(result);
			CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, result));
			return result;
		}

		private static PublishedDataSetModel CreatePublishedDataSet(PublishedDataSetDataType dataSet, IPubSubVariableService variableService)
		{
			switch (dataSet.DataSetSource)
			{
				case  PublishedDataItemsDataType source:
					return new PublishedDataItemsModel(variableService, dataSet, source);
				case PublishedEventsDataType source:
					return new PublishedEventsModel(variableService, dataSet,  source);
				case null:
					throw new System.InvalidOperationException("Data set source is null");
				default:
					throw new System.InvalidOperationException($"Unknown data set source type {dataSet.DataSetSource.GetType()}");
			}
		}
		#endregion

		#region Private Properties

		/// <summary>
		/// Access to the PubSub runtime data structures
		/// </summary>
		private protected IPubSubVariableService VariableService { get; }

		/// <summary>
		/// True if folder has no content
		/// </summary>
		private bool IsEmpty => m_folders.Count == 0 && m_publishedDataSets.Count == 0;

		/// <summary>
		/// True if no top level node name is assigned.
		/// </summary>
		public bool IsRoot => Name == null;

		/// <summary>
		/// The full path the this folder, consisting of folder names. PublishedDataSet objects are owned
		/// by exactly one folder, there is no cross-referencing on folders.
		/// </summary>
		public string[] FullPath { get; }

		/// <summary>
		/// The child data set folders. May be empty.
		/// </summary>
		private readonly List<DataSetFolderModel> m_folders = new List<DataSetFolderModel>();

		/// <summary>
		/// The children PublishedDataSetModel objects.
		/// </summary>
		private readonly List<PublishedDataSetModel> m_publishedDataSets = new List<PublishedDataSetModel>();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes an empty instance.
		/// </summary>
		 public DataSetFolderModel() : this(null, null)
		{
		}

		/// <summary>
		/// Changes the <see cref="DataSetFolderModel"/> to use the specified type definition.
		/// </summary>
		 public DataSetFolderModel(DataSetFolderModel template, DummyArgument dummy = null) : base(template, null)
		{
		}
		#endregion

		#region Event Callbacks
		/// <summary>
		/// Gets the method dispatcher for the specified object and method.
		/// </summary>
		public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
		{
            return DispatchMethod;
        }

        /// <summary>
        /// Dispatches a method call to the appropriate object.
        /// </summary>
        public virtual StatusCode DispatchMethod(
			RequestContext context,
			MethodHandle methodHandle,
			IList<Variant> inputArguments,
			List<StatusCode> inputArgumentResults,
			List<Variant> outputArguments)
		{
            var methods = this.DataSetFolderMethods; if (methods == null) { methods = this as IDataSetFolderMethods; } if (methods == null) { return StatusCodes.BadUserAccessDenied; }

			if (methodHandle.MethodDeclarationId == MethodIds.DataSetFolderType_AddDataSetFolder)
			{
				var statusCode = methods.AddDataSetFolder(context, this, inputArguments[0].IsNull?null:inputArguments[0].ToString(), out NodeId addedFolderId);

				if (statusCode.IsGood())
				{
					outputArguments[0] = new Variant(addedFolderId);
				}

				return statusCode;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.DataSetFolderType_AddPublishedDataItems)
			{
				var statusCode = methods.AddPublishedDataItems(context, this, inputArguments[0].IsNull?null:inputArguments[0].ToString(), inputArguments[1].ToStringArray(), inputArguments[2].GetValue<DataSetFieldFlags[]>((DataSetFieldFlags[])null), inputArguments[3].GetValue<PublishedVariableDataType[]>((PublishedVariableDataType[])null), out NodeId designatedDataSetId, out ConfigurationVersionDataType dataSetConfigurationVersion, out StatusCode[] updateResults);

				if (statusCode.IsGood())
				{
					outputArguments[0] = new Variant(designatedDataSetId);
					outputArguments[1] = new Variant(dataSetConfigurationVersion);
					outputArguments[2] = new Variant(updateResults);
				}

				return statusCode;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.DataSetFolderType_AddPublishedDataItemsTemplate)
			{
				var statusCode = methods.AddPublishedDataItemsTemplate(context, this, inputArguments[0].IsNull?null:inputArguments[0].ToString(), inputArguments[1].GetValue<DataSetMetaDataType>(new DataSetMetaDataType()), inputArguments[2].GetValue<PublishedVariableDataType[]>((PublishedVariableDataType[])null), out NodeId designatedDataSetId, out StatusCode[] updateResults);

				if (statusCode.IsGood())
				{
					outputArguments[0] = new Variant(designatedDataSetId);
					outputArguments[1] = new Variant(updateResults);
				}

				return statusCode;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.DataSetFolderType_AddPublishedEvents)
			{
				var statusCode = methods.AddPublishedEvents(context, this, inputArguments[0].IsNull?null:inputArguments[0].ToString(), inputArguments[1].ToNodeId(), inputArguments[2].ToStringArray(), inputArguments[3].GetValue<DataSetFieldFlags[]>((DataSetFieldFlags[])null), inputArguments[4].GetValue<SimpleAttributeOperand[]>((SimpleAttributeOperand[])null), inputArguments[5].GetValue<ContentFilter>(new ContentFilter()), out ConfigurationVersionDataType configurationVersion, out NodeId designatedDataSetId);

				if (statusCode.IsGood())
				{
					outputArguments[0] = new Variant(configurationVersion);
					outputArguments[1] = new Variant(designatedDataSetId);
				}

				return statusCode;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.DataSetFolderType_AddPublishedEventsTemplate)
			{
				var statusCode = methods.AddPublishedEventsTemplate(context, this, inputArguments[0].IsNull?null:inputArguments[0].ToString(), inputArguments[1].GetValue<DataSetMetaDataType>(new DataSetMetaDataType()), inputArguments[2].ToNodeId(), inputArguments[3].GetValue<SimpleAttributeOperand[]>((SimpleAttributeOperand[])null), inputArguments[4].GetValue<ContentFilter>(new ContentFilter()), out NodeId designatedDataSetId);

				if (statusCode.IsGood())
				{
					outputArguments[0] = new Variant(designatedDataSetId);
				}

				return statusCode;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.DataSetFolderType_RemoveDataSetFolder)
			{
				var statusCode = methods.RemoveDataSetFolder(context, this, inputArguments[0].ToNodeId());
				statusCode.IsGood();
				return statusCode;
			}

			if (methodHandle.MethodDeclarationId == MethodIds.DataSetFolderType_RemovePublishedDataSet)
			{
				var statusCode = methods.RemovePublishedDataSet(context, this, inputArguments[0].ToNodeId());
				statusCode.IsGood();
				return statusCode;
			}

			return StatusCodes.BadMethodInvalid;
		}
            
		#endregion

		#region Public Properties

        /// <summary>
        /// A table of methods that are exposed by the type.
        /// </summary>
        public IDataSetFolderMethods DataSetFolderMethods { get; set; }


        #endregion

	}

#endif
	#endregion
#pragma warning restore 1591
}
