using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Provides access to the dictionaries.
    /// </summary>
    [UaTypeDefinition(NodeId = 17591U, NamespaceUri = "http://opcfoundation.org/UA/")]
    public  class DictionaryFolderModel : FolderModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public DictionaryFolderModel() :
            this(null)
        {
        }

        /// <summary>
        /// Clones the template.
        /// </summary>
        /// <param name="template">The copy template.</param>
        /// <param name="dummy">Dummy argument to disable call to old copy constructors still in V3</param>
        public DictionaryFolderModel(DictionaryFolderModel template, DummyArgument dummy = null) : 
            base((FolderModel)template)
        {
        }
        #endregion

        #region BaseObjectState Overloaded Methods
        #endregion

        #region Method Dispatcher
        #endregion
    }
}
