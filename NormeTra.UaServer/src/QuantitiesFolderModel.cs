using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Provides access to the quantities.
    /// </summary>
    [UaTypeDefinition(NodeId = 32502U, NamespaceUri = "http://opcfoundation.org/UA/")]
    public  class QuantitiesFolderModel : FolderModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public QuantitiesFolderModel() :
            this(null)
        {
        }

        /// <summary>
        /// Clones the template.
        /// </summary>
        /// <param name="template">The copy template.</param>
        /// <param name="dummy">Dummy argument to disable call to old copy constructors still in V3</param>
        public QuantitiesFolderModel(QuantitiesFolderModel template, DummyArgument dummy = null) : 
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
