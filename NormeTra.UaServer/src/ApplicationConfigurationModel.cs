#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores an instance of the ApplicationConfigurationType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 25731, NamespaceUri = Namespaces.OpcUa)]
    public partial class ApplicationConfigurationModel : ServerConfigurationModel
    {
        #region Private Fields
        private bool m_Enabled;
        #endregion

        /// <summary>
        /// Initializes this <see cref="ApplicationConfigurationModel"/> instance with
        /// default values.
        /// </summary>
        public ApplicationConfigurationModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public ApplicationConfigurationModel(ApplicationConfigurationModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            // The base constructor has already copied these values; assigning them again through
            // the hiding properties leaves the same result.
            if (template != null)
            {
                this.ApplicationType = template.ApplicationType;
                this.ApplicationUri = (template.ApplicationUri != null) ? (string)template.ApplicationUri.Clone() : null;
                this.Enabled = template.Enabled;
                this.ProductUri = (template.ProductUri != null) ? (string)template.ProductUri.Clone() : null;
            }
        }

        #region Public Properties

        /// <summary>
        /// Stores the value of the ApplicationType property.
        ///
        /// Specifies the type of application the ApplicationConfigurationType corresponds to.
        /// Defaults to Server when no value is set.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new ApplicationType ApplicationType
        {
            get
            {
                // A base value that was never set reads as Server, so this property never returns
                // null even though the stored field is nullable.
                return base.ApplicationType.HasValue ? base.ApplicationType.Value : ApplicationType.Server;
            }

            set
            {
                // Writing goes through the base setter, so the value is stored in the same field
                // and change notification is raised once under the base name.
                base.ApplicationType = value;
            }
        }

        /// <summary>
        /// Stores the value of the ApplicationUri property.
        ///
        /// The application URI for the ApplicationConfigurationType.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new string ApplicationUri
        {
            get
            {
                return base.ApplicationUri;
            }

            set
            {
                base.ApplicationUri = value;
            }
        }

        /// <summary>
        /// Stores the value of the Enabled property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool Enabled
        {
            get
            {
                return this.m_Enabled;
            }

            set
            {
                this.SetField(ref this.m_Enabled, value, nameof(this.Enabled));
            }
        }

        /// <summary>
        /// Stores the value of the ProductUri property.
        ///
        /// The product URI for the ApplicationConfigurationType.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new string ProductUri
        {
            get
            {
                return base.ProductUri;
            }

            set
            {
                base.ProductUri = value;
            }
        }
        #endregion
    }
}
