using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditHistoryDeleteEventModel Class
    #if (!OPCUA_EXCLUDE_AuditHistoryDeleteEventModel)
    /// <summary>
    /// The type model for the AuditHistoryDeleteEventType ObjectType.
    /// </summary>
    /// <exclude />
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 3012)]
    public class AuditHistoryDeleteEventModel : AuditHistoryUpdateEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryDeleteEventModel"/> class.
        /// </summary>
        public AuditHistoryDeleteEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryDeleteEventModel"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        public AuditHistoryDeleteEventModel(AuditHistoryDeleteEventModel template) : base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            
            if (template != null)
            {
                UpdatedNode = (NodeId)((template.UpdatedNode != null) ? template.UpdatedNode.Clone() : null);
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
            public int UpdatedNode;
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
        public NodeId UpdatedNode
        {
            get { return m_UpdatedNode; }

            set
            {
                SetField<NodeId>(ref m_UpdatedNode, value, "UpdatedNode");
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

            if (m_FieldHandles.UpdatedNode == 0)
            {
                m_FieldHandles.UpdatedNode = e.Manager.CreateFieldHandle("UpdatedNode");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.UpdatedNode))
            {
                e.Set(m_FieldHandles.UpdatedNode, UpdatedNode);
            }
        }
        #endregion

        #region Private Fields
        private NodeId m_UpdatedNode;
        private FieldHandle m_FieldHandles;
        #endregion
    }
    #endif
    #endregion
}
