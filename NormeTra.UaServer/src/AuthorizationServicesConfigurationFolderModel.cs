using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A folder containing authorization services configurations.
    /// </summary>
    [UaTypeDefinition(NodeId = 23556U, NamespaceUri = "http://opcfoundation.org/UA/")]
    public  class AuthorizationServicesConfigurationFolderModel : FolderModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public AuthorizationServicesConfigurationFolderModel() :
            this(null)
        {
        }

        /// <summary>
        /// Clones the template.
        /// </summary>
        /// <param name="template">The copy template.</param>
        /// <param name="dummy">Dummy argument to disable call to old copy constructors still in V3</param>
        public AuthorizationServicesConfigurationFolderModel(AuthorizationServicesConfigurationFolderModel template, DummyArgument dummy = null) : 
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
