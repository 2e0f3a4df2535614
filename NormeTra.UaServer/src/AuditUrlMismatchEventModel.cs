using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditUrlMismatchEventModel Class
    #if (!OPCUA_EXCLUDE_AuditUrlMismatchEventModel)
    /// <summary>
    /// The type model for the AuditUrlMismatchEventType ObjectType.
    /// </summary>
    /// <exclude />
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 2748)]
    public class AuditUrlMismatchEventModel : AuditCreateSessionEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditUrlMismatchEventModel"/> class.
        /// </summary>
        public AuditUrlMismatchEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditUrlMismatchEventModel"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        public AuditUrlMismatchEventModel(AuditUrlMismatchEventModel template) : base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            
            if (template != null)
            {
                EndpointUrl = (string)((template.EndpointUrl != null) ? template.EndpointUrl.Clone() : null);
            }
        }
        #endregion

        #region Nested Types

        #region FieldHandle Class
        /// <exclude />
        private class FieldHandle
        {
            #region Constructors
            public FieldHandle()
            {
            }
            #endregion

            #region Public Fields
            public int EndpointUrl;
            #endregion
        }
        #endregion
        #endregion

        #region Public Properties

        /// <summary>
        /// A field containing the string value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public string EndpointUrl
        {
            get { return m_EndpointUrl; }

            set
            {
                SetField<string>(ref m_EndpointUrl, value, "EndpointUrl");
            }
        }
        #endregion

        #region Public Methods
        /// <exclude />
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);

            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }

            if (m_FieldHandles.EndpointUrl == 0)
            {
                m_FieldHandles.EndpointUrl = e.Manager.CreateFieldHandle("EndpointUrl");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.EndpointUrl))
            {
                e.Set(m_FieldHandles.EndpointUrl, EndpointUrl);
            }
        }
        #endregion

        #region Private Fields
        private string m_EndpointUrl;
        private FieldHandle m_FieldHandles;
        #endregion
    }
    #endif
    #endregion
}
