using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region DataSetReaderTransportModel Class
    /// <summary>
    /// A class that represents the DataSetReaderTransportType.
    /// </summary>
    [UaTypeDefinition(NodeId = 15319, NamespaceUri = Namespaces.OpcUa)]
    public class DataSetReaderTransportModel : BaseObjectModel
    {
        #region Internal Methods
        /// <summary>
        /// Converts the object to a DataType.
        /// </summary>
        /// <returns>The equivalent DataType.</returns>
        internal virtual DataSetReaderTransportDataType ToDataType()
        {
            return null;
        }

        /// <summary>
        /// Updates the object from a DataType.
        /// </summary>
        internal virtual StatusCode Update(DataSetReaderTransportDataType transportSettings)
        {
            return StatusCodes.Good;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public DataSetReaderTransportModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public DataSetReaderTransportModel(DataSetReaderTransportModel template, DummyArgument dummy = null) : base(template, null)
        {
        }
        #endregion
    }
    #endregion
    #region DataSetWriterMessageModel Class
    /// <summary>
    /// A class that represents the DataSetWriterMessageType.
    /// </summary>
    [UaTypeDefinition(NodeId = 21096, NamespaceUri = Namespaces.OpcUa)]
    public class DataSetWriterMessageModel : BaseObjectModel
    {
        #region Internal Methods
        /// <summary>
        /// Converts the object to a DataType.
        /// </summary>
        /// <returns>The equivalent DataType.</returns>
        internal virtual DataSetWriterMessageDataType ToDataType()
        {
            return null;
        }

        /// <summary>
        /// Updates the object from a DataType.
        /// </summary>
        internal virtual StatusCode Update(DataSetWriterMessageDataType messageSettings)
        {
            return StatusCodes.Good;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public DataSetWriterMessageModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public DataSetWriterMessageModel(DataSetWriterMessageModel template, DummyArgument dummy = null) : base(template, null)
        {
        }
        #endregion
    }
    #endregion
    #region DataSetWriterTransportModel Class
    /// <summary>
    /// A class that represents the DataSetWriterTransportType.
    /// </summary>
    [UaTypeDefinition(NodeId = 15305, NamespaceUri = Namespaces.OpcUa)]
    public class DataSetWriterTransportModel : BaseObjectModel
    {
        #region Internal Methods
        /// <summary>
        /// Converts the object to a DataType.
        /// </summary>
        /// <returns>The equivalent DataType.</returns>
        internal virtual DataSetWriterTransportDataType ToDataType()
        {
            return null;
        }

        /// <summary>
        /// Updates the object from a DataType.
        /// </summary>
        internal virtual StatusCode Update(DataSetWriterTransportDataType transportSettings)
        {
            return StatusCodes.Good;
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public DataSetWriterTransportModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public DataSetWriterTransportModel(DataSetWriterTransportModel template, DummyArgument dummy = null) : base(template, null)
        {
        }
        #endregion
    }
    #endregion
    #region ExtensionFieldModel Class
    /// <summary>
    /// A class that represents the ExtensionFieldType.
    /// </summary>
    public class ExtensionFieldModel : BaseDataVariableModel
    {
        #region Public Properties
        /// <summary>
        /// The node id for the instance.
        /// </summary>
        [UaInstanceDeclaration(IsAttribute = true, AttributeId = Attributes.NodeId)]
        public NodeId NodeId { get; set; }
        #endregion

        /// <summary>
        /// Fixed at construction because it is the dictionary key. Changing it later would separate
        /// the model from its entry.
        /// </summary>
        public QualifiedName Key { get; }

        #region Constructors
        public ExtensionFieldModel(QualifiedName key, object value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Unwraps the Variant so Value always holds the plain object, matching fields added
        /// through TryAdd.
        /// </summary>
        public ExtensionFieldModel(QualifiedName key, Variant value)
            : this(key, value.Value)
        {
        }
        #endregion
    }
    #endregion
    #region ExtensionFieldsModel Class
    /// <summary>
    /// A class that represents the ExtensionFieldsType.
    /// </summary>
    [UaAutoNodeVersion()]
    [UaTypeDefinition(NodeId = 15489, NamespaceUri = Namespaces.OpcUa)]
    public class ExtensionFieldsModel : BaseObjectModel, System.Collections.Specialized.INotifyCollectionChanged, IEnumerable<ExtensionFieldModel>, IExtensionFieldsMethods, IMethodDispatcher
    {
        #region Private Members        
        /// <summary>
        /// Keyed by field name, so each QualifiedName appears at most once.
        /// </summary>
        private Dictionary<QualifiedName, ExtensionFieldModel> m_dictionary = new Dictionary<QualifiedName, ExtensionFieldModel>();
        #endregion

        public bool TryGetValue(QualifiedName key, out object value)
        {
            if (m_dictionary.TryGetValue(key, out var model))
            {
                // Yields the stored raw value, not the ExtensionFieldModel wrapper.
                value = model.Value;
                return true;
            }

            // A missing key gives null and false. The return value tells a missing key apart from
            // a stored null.
            value = null;
            return false;
        }
        
        public bool TryAdd(QualifiedName key, object value)
        {
            // A key that is already present returns false and leaves the existing entry and its
            // value unchanged.
            if (m_dictionary.ContainsKey(key))
            {
                return false;
            }

            var model =  new ExtensionFieldModel(key, value);
            model.NodeId = new NodeId(System.Guid.NewGuid(), 1);
            m_dictionary.Add(key, model);

            // The event fires after the entry is stored, so handlers can already find it. Handlers
            // run synchronously on the calling thread. If one throws, the entry stays added.
            CollectionChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Add, model));

            return true;
        }
        
        public bool Remove(QualifiedName key)
        {
            if(m_dictionary.TryGetValue(key, out var model))
            {
                // The entry is removed before the event fires, so handlers no longer see it in the
                // collection.
                m_dictionary.Remove(key);

                // The Remove notification carries the removed model but no index. Dictionary order
                // has no positions to report.
                CollectionChanged?.Invoke(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Remove, model));
                
                return true;
            }

            return false;
        }

        public event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

        public IEnumerator<ExtensionFieldModel> GetEnumerator()
        {
            // Dictionary order is not a stable insertion order. Adding or removing a field while
            // enumerating makes the enumerator throw InvalidOperationException.
            return m_dictionary.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return m_dictionary.Values.GetEnumerator();
        }

        StatusCode IExtensionFieldsMethods.AddExtensionField(
            RequestContext context,
            ExtensionFieldsModel model,
            QualifiedName FieldName,
            Variant FieldValue,
            out NodeId FieldId)
        {
            // A duplicate field name fails with BadAlreadyExists and keeps the stored value. No
            // CollectionChanged event is raised in that case.
            if(TryAdd(FieldName, FieldValue.Value))
            {
                // TryAdd reports only success or failure, so the new model is read back from the
                // dictionary to get its NodeId.
                var fieldModel = m_dictionary[FieldName];

                FieldId = fieldModel.NodeId;
                return StatusCodes.Good;
            }

            FieldId = NodeId.Null;

            return StatusCodes.BadAlreadyExists;
        }

        StatusCode IExtensionFieldsMethods.RemoveExtensionField(
            RequestContext context,
            ExtensionFieldsModel model,
            NodeId FieldId)
        {
            // A linear scan over all fields that takes the first one whose NodeId matches. The
            // cost grows with the number of fields.
            var matchingExtensionField = m_dictionary.Values.FirstOrDefault(f => f.NodeId == FieldId);

            if (matchingExtensionField != null)
            {
                // Removal goes through Remove rather than the dictionary directly, so
                // CollectionChanged listeners are notified.
                Remove(matchingExtensionField.Key);

                return StatusCodes.Good;
            }
            
            return StatusCodes.BadNotFound;
        }

        #region Constructors
        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public ExtensionFieldsModel() : this(null, null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public ExtensionFieldsModel(ExtensionFieldsModel template, DummyArgument dummy = null) : base(template, null)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the method callers of the node.
        /// </summary>
        /// <param name="context">The context for the method calls.</param>
        /// <param name="objectId">The node id for the object node.</param>
        /// <param name="methodId">The node id for the method node.</param>
        /// <returns>The callers; null if no callers defined.</returns>
        public virtual CallMethodEventHandler GetMethodDispatcher(
            RequestContext context, 
            NodeId objectId,
            NodeId methodId)
        {
            // The same dispatcher is returned for every object and method id. Choosing what to do
            // is left to DispatchMethod.
            return DispatchMethod;
        }


        /// <summary>
        /// Dispatches a list of function calls.
        /// </summary>
        /// <param name="context">The context that the method is being called.</param>
        /// <param name="methodHandle">The method called.</param>
        /// <param name="inputArguments">The input arguments.</param>
        /// <param name="inputArgumentResults">The validation results.</param>
        /// <param name="outputArguments">The output arguments.</param>
        /// <returns>The result of the call.</returns>
        public virtual StatusCode DispatchMethod(
            RequestContext context,
            MethodHandle methodHandle,
            IList<Variant> inputArguments,
            List<StatusCode> inputArgumentResults,
            List<Variant> outputArguments)
        {
            // A configured ExtensionFieldsMethods handler takes over both calls. When none is set,
            // this object's own explicit interface implementation serves them, and `this` is
            // passed as the model.
            var methods = ExtensionFieldsMethods ?? this;

            if (methods == null)
            {
                return StatusCodes.BadUserAccessDenied;
            }

            // Dispatch compares the method declaration id, so calls on any instance of this type
            // are routed the same way.
            if (methodHandle.MethodDeclarationId == MethodIds.ExtensionFieldsType_AddExtensionField)
            {
                StatusCode error = methods.AddExtensionField(
                    context,
                    this,
                    inputArguments[0].ToQualifiedName(),
                    inputArguments[1],
                    out NodeId FieldId);

                if (error.IsGood())
                {
                    // The FieldId output is written only on a good status. On failure the output
                    // list is left as the caller supplied it.
                    outputArguments[0] = new Variant(FieldId);
                }

                return error;
            }

            if (methodHandle.MethodDeclarationId == MethodIds.ExtensionFieldsType_RemoveExtensionField)
            {
                StatusCode error = methods.RemoveExtensionField(
                    context,
                    this,
                    inputArguments[0].ToNodeId());

                return error;
            }

            // Method ids other than the two handled above are answered with BadMethodInvalid.
            return StatusCodes.BadMethodInvalid;
        }
        #endregion 
        #region Public Properties
        /// <summary>
        /// Gets or sets the Methods implementation.
        /// </summary>
        /// <value>
        /// The extension fields methods.
        /// </value>
        public IExtensionFieldsMethods ExtensionFieldsMethods { get; set; }
        #endregion
    }
    #endregion
}
