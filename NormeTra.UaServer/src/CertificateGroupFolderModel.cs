using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// A folder containing application certificate groups.
    /// </summary>
    [UaTypeDefinition(NodeId = 13813U, NamespaceUri = "http://opcfoundation.org/UA/")]
    public  class CertificateGroupFolderModel : FolderModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public CertificateGroupFolderModel() :
            this(null)
        {
        }

        /// <summary>
        /// Clones the template.
        /// </summary>
        /// <param name="template">The copy template.</param>
        /// <param name="dummy">Dummy argument to disable call to old copy constructors still in V3</param>
        public CertificateGroupFolderModel(CertificateGroupFolderModel template, DummyArgument dummy = null) : 
            base((FolderModel)template)
        {
            // Without a template the mandatory DefaultApplicationGroup is still created, while the
            // optional HTTPS and UserToken groups stay null.
            if (template == null)
            {
                this.DefaultApplicationGroup = new CertificateGroupModel();
                return;
            }

            // DefaultApplicationGroup is copied unconditionally, so the template is expected to
            // carry it; each group is a new CertificateGroupModel, so the clone never shares group
            // instances with the template.
            this.DefaultApplicationGroup  = new CertificateGroupModel(template.DefaultApplicationGroup);

            // The optional groups are cloned only when the template has them, so a missing group
            // stays missing in the copy.
            if (template.DefaultHttpsGroup != null)
            {
                this.DefaultHttpsGroup = new CertificateGroupModel(template.DefaultHttpsGroup);
            }

            if (template.DefaultUserTokenGroup != null)
            {
                this.DefaultUserTokenGroup = new CertificateGroupModel(template.DefaultUserTokenGroup);
            }
        }
        #endregion

        #region ObjectState Properties

        /// <summary>
        /// The default group for application certificates.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  CertificateGroupModel DefaultApplicationGroup { get; set;}


        /// <summary>
        /// The default group for HTTPS certificates.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  CertificateGroupModel DefaultHttpsGroup { get; set;}


        /// <summary>
        /// The default group for UserToken certificates.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public  CertificateGroupModel DefaultUserTokenGroup { get; set;}
        #endregion


        #region BaseObjectState Overloaded Methods
        #endregion

        #region Method Dispatcher
        #endregion
    }
}
