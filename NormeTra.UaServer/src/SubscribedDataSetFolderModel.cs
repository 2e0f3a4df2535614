/*
 * Keeps a tree of subscribed data set folders: the root has a null Name, and each child folder
 * records the names on the path from the root down to itself. Adding or removing a standalone
 * subscribed data set must go through the root. The root searches the whole tree so that names
 * stay unique across all folders, creates any missing folders along the data set's folder path,
 * and after a removal prunes folders left empty. Each folder raises CollectionChanged for changes
 * to its own lists, and enumerating a folder yields its child folders before its data sets.
 * DispatchMethod routes the four folder methods to a handler object.
 */
#region Using Directives
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;
using System.Collections.Specialized;
using NormeTra.UaBase;
using NormeTra.UaSchema;
using NormeTra.UaServer;
#endregion

#pragma warning disable 1591

namespace NormeTra.UaServer
{
    #region SubscribedDataSetFolderModel Class

    [UaAutoNodeVersion]
    [UaTypeDefinition(NodeId = 23795u, NamespaceUri = "http://opcfoundation.org/UA/")]
    public partial class SubscribedDataSetFolderModel : FolderModel, INotifyCollectionChanged, IEnumerable<BaseObjectModel>, System.Collections.IEnumerable, IMethodDispatcher
    {
        /// <summary>
        /// Child folders in insertion order; lookups and pruning walk them in this order.
        /// </summary>
        private readonly List<SubscribedDataSetFolderModel> m_folders = new List<SubscribedDataSetFolderModel>();
        /// <summary>
        /// Data sets held directly in this folder, not in its descendants.
        /// </summary>
        private readonly List<StandaloneSubscribedDataSetModel> m_subscribedDataSets = new List<StandaloneSubscribedDataSetModel>();
        
        #region Public Properties
        [UaInstanceDeclaration(AttributeId = Attributes.NodeId, IsAttribute = true)]
        public NodeId NodeId { get; set; }


        public string Name { get; }
        
        /// <summary>
        /// Gets the variable service.
        /// </summary>
        /// <value>
        /// The variable service.
        /// </value>
        private protected IPubSubVariableService VariableService { get; }

        /// <summary>
        /// True when the folder holds neither child folders nor data sets;
        /// RemoveAtMostOneEmptyFolder uses it to decide which child to drop.
        /// </summary>
        private bool IsEmpty => m_folders.Count == 0 && m_subscribedDataSets.Count == 0;

        /// <summary>
        /// Only the folder built by the internal root constructor leaves Name null. Child folders
        /// get their name from AddDataSetFolder, which CreateDataSetFolderIfNotExists only calls
        /// with non-null names.
        /// </summary>
        public bool IsRoot => this.Name == null;

        /// <summary>
        /// Null for the root. For any other folder it is the parent's path followed by this
        /// folder's Name; for example, a folder B under A under the root holds [A, B].
        /// </summary>
        public string[] FullPath { get; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscribedDataSetFolderModel"/> class.
        /// </summary>
        /// <param name="variableService">The variable service.</param>
        /// <exception cref="ArgumentNullException">variableService</exception>
        internal SubscribedDataSetFolderModel(IPubSubVariableService variableService) : this()
        {
            // The root keeps the service and hands it to every child folder and data set it
            // creates.
            if (variableService == null)
            {
                throw new ArgumentNullException(nameof(variableService));
            }
            this.VariableService = variableService;
            FullPath = null;
            // A null Name is what marks this instance as the root for IsRoot, so
            // AddSubscribedDataSet and RemoveSubscribedDataSet accept calls only here.
            this.Name = null;
        }

        private SubscribedDataSetFolderModel(IPubSubVariableService variableService,
            string[] dataSetFolder, string name) : this()
        {
            Name = name;
            this.VariableService = variableService;
            // The root passes a null FullPath, which is treated as an empty prefix, so a
            // first-level folder named A gets the path [A].
            var list = (dataSetFolder != null) ? dataSetFolder.ToList() : null;
            if (list == null)
            {
                list = new List<string>();
            }
            list.Add(Name);
            FullPath = list.ToArray();
        }
        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        #endregion

        #region IEnumerable<BaseObjectModel> Members

        
        /// <returns>
        /// An enumerator that can be used to iterate through the collection.
        /// </returns>
        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        public System.Collections.Generic.IEnumerator<BaseObjectModel> GetEnumerator()
        {
            // Child folders come first, then data sets, so a consumer sees the subfolders before
            // the data sets of this folder.
            return m_folders.Concat<BaseObjectModel>(m_subscribedDataSets).GetEnumerator();
        }


        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_folders.Concat<BaseObjectModel>(m_subscribedDataSets).GetEnumerator();
        }
        #endregion

        #region Public Methods

        internal StandaloneSubscribedDataSetModel AddSubscribedDataSet(StandaloneSubscribedDataSetDataType dataSet)
        {
            // Rejected with InvalidOperationException unless called on the root. A null name fails
            // inside FindSubscribedDataSet with ArgumentNullException.
            if (!this.IsRoot)
            {
                throw new InvalidOperationException("AddSubscribedDataSet may only be called from the root node.");
            }
            // The search covers the whole tree, so a name may appear only once even across
            // different folders; a repeated name yields BadAlreadyExists.
            if (FindSubscribedDataSet(dataSet.Name) != null)
            {
                throw new StatusException(StatusCodes.BadAlreadyExists);
            }
            // Folders along DataSetFolder are created before the model is built. The model's
            // constructor throws StatusException for a missing or unknown SubscribedDataSet, and
            // any folders created here stay in the tree in that case.
            var folder = CreateDataSetFolderIfNotExists(dataSet.DataSetFolder);
            var result = new StandaloneSubscribedDataSetModel(this.VariableService, dataSet);
            // Calls the private overload on the target folder, so CollectionChanged is raised by
            // that folder rather than by the root.
            folder.AddSubscribedDataSet(result);
            return result;
        }


        private void AddSubscribedDataSet(StandaloneSubscribedDataSetModel dataSet)
        {
            m_subscribedDataSets.Add(dataSet);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, dataSet));
        }

        internal StatusCode RemoveSubscribedDataSet(string dataSetName)
        {
            if (!this.IsRoot)
            {
                throw new InvalidOperationException("RemoveSubscribedDataSet may only be called from the root node.");
            }

            if (dataSetName == null)
            {
                throw new ArgumentNullException(nameof(dataSetName));
            }

            // The out parameter yields the folder that actually holds the data set, which may lie
            // deep below the root.
            var dataSet = FindSubscribedDataSet(dataSetName, out SubscribedDataSetFolderModel folder);
            if (dataSet != null && folder.RemoveSubscribedDataSet(dataSet))
            {
                // Runs only after a successful removal; a name that is not found returns
                // BadNoMatch and leaves the folders untouched.
                RemoveAtMostOneEmptyFolder();
                return StatusCodes.Good;
            }
            return StatusCodes.BadNoMatch;
        }

        /// <summary>
        /// Prunes depth first: each child first prunes its own subtree, then the first child found
        /// empty is removed and the scan stops, so at most one direct child goes per level. For
        /// example, removing the only data set in A/B leaves B empty, so A drops B; A is then empty
        /// and the root drops A, clearing the whole chain in one call.
        /// </summary>
        private void RemoveAtMostOneEmptyFolder()
        {
            SubscribedDataSetFolderModel removed = null;
            foreach (var f in m_folders.ToList())
            {
                f.RemoveAtMostOneEmptyFolder();
                if (f.IsEmpty)
                {
                    removed = f;
                    break;
                }
            }
            if (removed != null)
            {
                m_folders.Remove(removed);
                // The Remove event is raised by this folder, the parent of the dropped child.
                CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, removed));
            }
        }

        private bool RemoveSubscribedDataSet(StandaloneSubscribedDataSetModel dataSet)
        {
            // Returns false without raising an event when the data set is not in this folder's own
            // list.
            if (m_subscribedDataSets.Remove(dataSet))
            {
                CollectionChanged?.Invoke(this,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, dataSet));
                return true;
            }

            return false;
        }


        public StandaloneSubscribedDataSetModel FindSubscribedDataSet(string dataSetName)
        {
            if (dataSetName == null)
            {
                throw new ArgumentNullException(nameof(dataSetName));
            }
            // Discards the containing folder, since this caller needs only the model.
            return FindSubscribedDataSet(dataSetName, out SubscribedDataSetFolderModel _);
        }

        /// <summary>
        /// Searches depth first: this folder's own data sets, then each child folder in order.
        /// Returns the first exact Name match and sets folder to the folder holding it, or returns
        /// null with folder set to null when nothing matches.
        /// </summary>
        private StandaloneSubscribedDataSetModel FindSubscribedDataSet(string dataSetName,
            out SubscribedDataSetFolderModel folder)
        {
            foreach (var o in m_subscribedDataSets)
            {
                if (o.Name == dataSetName)
                {
                    folder = this;
                    return o;
                }
            }
            foreach (var o in m_folders)
            {
                var result = o.FindSubscribedDataSet(dataSetName, out folder);
                if (result != null)
                {
                    return result;
                }
            }
            folder = null;
            return null;
        }

        /// <summary>
        /// Creates the data set folder for the path in this folder and its children.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The folder at the end of the path</returns>
        /// <exception cref="StatusException">path contains a null entry</exception>
        private SubscribedDataSetFolderModel CreateDataSetFolderIfNotExists(IEnumerable<string> path)
        {
            // A null or empty path ends the recursion and returns the current folder; at the root,
            // a data set with no DataSetFolder is placed directly in the root.
            if (path == null || !path.Any())
            {
                return this;
            }
            // At the first level the whole path is checked, so a null segment anywhere fails with
            // BadConfigurationError before any folder is created.
            if (path.Any((n) => n == null))
            {
                throw new StatusException(StatusCodes.BadConfigurationError);
            }

            SubscribedDataSetFolderModel next = null;
            // Looks for the first segment among the direct children by Name, adds it if absent,
            // then recurses with the remaining segments. For [A, B] at the root, this finds or
            // adds A, then finds or adds B under A, and returns B.
            string nextName = path.First();
            foreach (var subscribedDataSetFolderModel in this.m_folders)
            {
                if (subscribedDataSetFolderModel.Name == nextName)
                {
                    next = subscribedDataSetFolderModel;
                    break;
                }
            }

            if (next == null)
            {
                next = AddDataSetFolder(nextName);
            }

            return next.CreateDataSetFolderIfNotExists(path.Skip(1));
        }

        private SubscribedDataSetFolderModel AddDataSetFolder(string name)
        {
            // The new folder's FullPath is this folder's FullPath plus the name.
            var folder = new SubscribedDataSetFolderModel(this.VariableService, this.FullPath, name);
            m_folders.Add(folder);
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, folder));
            return folder;
        }
        #endregion
        

        #region Initializers
        /// <summary>
        /// Initializes a new instance of the <see cref="SubscribedDataSetFolderModel"/> class.
        /// </summary>
        public SubscribedDataSetFolderModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes an instance with the default values.
        /// </summary>
        /// <param name="template">The template.</param>
        /// <param name="dummy">A dummy argument to distinguish this constructor from the System.Object copy constructor. Can be safely set to <c>null</c></param>
        public SubscribedDataSetFolderModel(SubscribedDataSetFolderModel template, DummyArgument dummy = null) : base(template)
        {
        }
        #endregion

        #region IMethodDispatcher Members

        /// <summary>
        /// Gets the call method dispatcher for a method.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="objectId">The object id.</param>
        /// <param name="methodId">The method declaration id.</param>
        /// <returns>
        /// The dispatcher or NULL if the method is not supported.
        /// </returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(RequestContext context, NodeId objectId, NodeId methodId)
        {
            // The same dispatcher is returned for every method id; DispatchMethod decides which
            // methods are handled.
            return new CallMethodEventHandler(DispatchMethod);
        }

        /// <summary>
        /// Dispatches the method to the custom implementation.
        /// </summary>
        /// <param name="context">The request context.</param>
        /// <param name="methodHandle">The method handle.</param>
        /// <param name="inputArguments">Input arguments</param>
        /// <param name="inputArgumentResults">Resutls written int this list correspond with the input arguments</param>
        /// <param name="outputArguments">Output arguments</param>
        /// <returns>The result of the method call.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // A handler set on SubscribedDataSetFolderMethods takes precedence. Otherwise this
            // folder itself is used if it implements the interface, and with neither the call
            // fails with BadUserAccessDenied.
            ISubscribedDataSetFolderMethods methodHandler = this.SubscribedDataSetFolderMethods; 
            
            if (methodHandler == null)
            {
                methodHandler = this as ISubscribedDataSetFolderMethods;
            }
            
            if (methodHandler == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }
            
            // Each branch reads its single input from inputArguments[0]. On a good result it
            // writes its single output into outputArguments[0], which must already hold an entry
            // at that index.
            if (methodHandle.MethodDeclarationId == MethodIds.SubscribedDataSetFolderType_AddDataSetFolder)
            {
                // A null variant is passed on as a null folder name; any other value is converted
                // with ToString.
                var result = methodHandler.AddDataSetFolder(
                    context,
                    this,
                    (inputArguments[0].IsNull)?null:inputArguments[0].ToString(),
                    out var folderId);
                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(folderId);
                }
                return result;
            }
            if (methodHandle.MethodDeclarationId == MethodIds.SubscribedDataSetFolderType_AddSubscribedDataSet)
            {
                // A new empty StandaloneSubscribedDataSetDataType is supplied as the fallback
                // value when reading the argument.
                var result = methodHandler.AddSubscribedDataSet(
                    context,
                    this,
                    inputArguments[0].GetValue<StandaloneSubscribedDataSetDataType>(new StandaloneSubscribedDataSetDataType()),
                    out var subscribedDataSetId);
                if (result.IsGood())
                {
                    outputArguments[0] = new Variant(subscribedDataSetId);
                }
                return result;
            }
            if (methodHandle.MethodDeclarationId == MethodIds.SubscribedDataSetFolderType_RemoveDataSetFolder)
            {
                // Both remove methods take the target's NodeId and produce no output arguments.
                var result = methodHandler.RemoveDataSetFolder(
                    context,
                    this,
                    inputArguments[0].ToNodeId());
                result.IsGood();
                return result;
            }
            if (methodHandle.MethodDeclarationId == MethodIds.SubscribedDataSetFolderType_RemoveSubscribedDataSet)
            {
                var result = methodHandler.RemoveSubscribedDataSet(
                    context,
                    this,
                    inputArguments[0].ToNodeId());
                result.IsGood();
                return result;
            }
            
            // Any method id other than the four handled above returns BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }

        /// <summary>
        /// Set this method handler to override the DispatchMethod member.
        /// </summary>
        public ISubscribedDataSetFolderMethods SubscribedDataSetFolderMethods { get; set; }
        #endregion
    }
    #endregion
}    

#pragma warning restore 1591
