using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditUpdateEventModel Class
    #if (!OPCUA_EXCLUDE_AuditUpdateEventModel)
    /// <summary>
    /// The type model for the AuditUpdateEventType ObjectType.
    /// </summary>
    /// <exclude />
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 2099)]
    public class AuditUpdateEventModel : AuditEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditUpdateEventModel"/> class.
        /// </summary>
        public AuditUpdateEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditUpdateEventModel"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        public AuditUpdateEventModel(AuditUpdateEventModel template) : base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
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
        }
        #endregion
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
        }
        #endregion

        #region Private Fields
        private FieldHandle m_FieldHandles;
        #endregion
    }
    #endif
    #endregion
}
