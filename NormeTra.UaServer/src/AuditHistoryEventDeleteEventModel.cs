using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditHistoryEventDeleteEventModel Class
    #if (!OPCUA_EXCLUDE_AuditHistoryEventDeleteEventModel)
    /// <summary>
    /// The type model for the AuditHistoryEventDeleteEventType ObjectType.
    /// </summary>
    /// <exclude />
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 3022)]
    public class AuditHistoryEventDeleteEventModel : AuditHistoryDeleteEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryEventDeleteEventModel"/> class.
        /// </summary>
        public AuditHistoryEventDeleteEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryEventDeleteEventModel"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        public AuditHistoryEventDeleteEventModel(AuditHistoryEventDeleteEventModel template) : base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            
            if (template != null)
            {
                EventIds = (byte[][])((template.EventIds != null) ? template.EventIds.Clone() : null);
                OldValues = (HistoryEventFieldList)(((object)template.OldValues != null) ? template.OldValues.Clone() : null);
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
            public int EventIds;
            public int OldValues;
            #endregion
        }
        #endregion
        #endregion

        #region Public Properties

        /// <summary>
        /// A field containing the byte[][] value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public byte[][] EventIds
        {
            get { return m_EventIds; }

            set
            {
                SetField<byte[][]>(ref m_EventIds, value, "EventIds");
            }
        }

        /// <summary>
        /// A field containing the HistoryEventFieldList value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public HistoryEventFieldList OldValues
        {
            get { return m_OldValues; }

            set
            {
                SetField<HistoryEventFieldList>(ref m_OldValues, value, "OldValues");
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

            if (m_FieldHandles.EventIds == 0)
            {
                m_FieldHandles.EventIds = e.Manager.CreateFieldHandle("EventIds");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.EventIds))
            {
                e.Set(m_FieldHandles.EventIds, new Variant(EventIds));
            }

            if (m_FieldHandles.OldValues == 0)
            {
                m_FieldHandles.OldValues = e.Manager.CreateFieldHandle("OldValues");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.OldValues))
            {
                e.Set(m_FieldHandles.OldValues, new Variant((IEncodeable)OldValues));
            }
        }
        #endregion

        #region Private Fields
        private byte[][] m_EventIds;
        private HistoryEventFieldList m_OldValues;
        private FieldHandle m_FieldHandles;
        #endregion
    }
    #endif
    #endregion
}
