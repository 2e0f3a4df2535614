using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditHistoryUpdateEventModel Class
    #if (!OPCUA_EXCLUDE_AuditHistoryUpdateEventModel)
    /// <summary>
    /// The type model for the AuditHistoryUpdateEventType ObjectType.
    /// </summary>
    /// <exclude />
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 2104)]
    public class AuditHistoryUpdateEventModel : AuditUpdateEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryUpdateEventModel"/> class.
        /// </summary>
        public AuditHistoryUpdateEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryUpdateEventModel"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        public AuditHistoryUpdateEventModel(AuditHistoryUpdateEventModel template) : base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            
            if (template != null)
            {
                ParameterDataTypeId = (NodeId)((template.ParameterDataTypeId != null) ? template.ParameterDataTypeId.Clone() : null);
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
            public int ParameterDataTypeId;
            #endregion
        }
        #endregion
        #endregion

        #region Public Properties

        /// <summary>
        /// A field containing the NodeId value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId ParameterDataTypeId
        {
            get { return m_ParameterDataTypeId; }

            set
            {
                SetField<NodeId>(ref m_ParameterDataTypeId, value, "ParameterDataTypeId");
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

            if (m_FieldHandles.ParameterDataTypeId == 0)
            {
                m_FieldHandles.ParameterDataTypeId = e.Manager.CreateFieldHandle("ParameterDataTypeId");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.ParameterDataTypeId))
            {
                e.Set(m_FieldHandles.ParameterDataTypeId, ParameterDataTypeId);
            }
        }
        #endregion

        #region Private Fields
        private NodeId m_ParameterDataTypeId;
        private FieldHandle m_FieldHandles;
        #endregion
    }
    #endif
    #endregion
}
