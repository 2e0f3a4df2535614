using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditHistoryAnnotationUpdateEventModel Class
    #if (!OPCUA_EXCLUDE_AuditHistoryAnnotationUpdateEventModel)
    /// <summary>
    /// The type model for the AuditHistoryAnnotationUpdateEventType ObjectType.
    /// </summary>
    /// <exclude />
    [UaTypeDefinition(NamespaceUri = "http://opcfoundation.org/UA/", NodeId = 19095)]
    public class AuditHistoryAnnotationUpdateEventModel : AuditHistoryUpdateEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryAnnotationUpdateEventModel"/> class.
        /// </summary>
        public AuditHistoryAnnotationUpdateEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AuditHistoryAnnotationUpdateEventModel"/> class.
        /// </summary>
        /// <param name="template">The template.</param>
        public AuditHistoryAnnotationUpdateEventModel(AuditHistoryAnnotationUpdateEventModel template) : base(template)
        {
            m_FieldHandles = (template != null) ? template.m_FieldHandles : null;
            
            if (template != null)
            {
                NewValues = (Annotation[])((template.NewValues != null) ? template.NewValues.Clone() : null);
                OldValues = (Annotation[])((template.OldValues != null) ? template.OldValues.Clone() : null);
                PerformInsertReplace = template.PerformInsertReplace;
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
            public int NewValues;
            public int OldValues;
            public int PerformInsertReplace;
            #endregion
        }
        #endregion
        #endregion

        #region Public Properties

        /// <summary>
        /// A field containing the Annotation[] value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Annotation[] NewValues
        {
            get { return m_NewValues; }

            set
            {
                SetField<Annotation[]>(ref m_NewValues, value, "NewValues");
            }
        }

        /// <summary>
        /// A field containing the Annotation[] value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public Annotation[] OldValues
        {
            get { return m_OldValues; }

            set
            {
                SetField<Annotation[]>(ref m_OldValues, value, "OldValues");
            }
        }

        /// <summary>
        /// A field containing the PerformUpdateType value.
        /// </summary>
        /// <exclude />
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PerformUpdateType PerformInsertReplace
        {
            get { return m_PerformInsertReplace; }

            set
            {
                SetField<PerformUpdateType>(ref m_PerformInsertReplace, value, "PerformInsertReplace");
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

            if (m_FieldHandles.NewValues == 0)
            {
                m_FieldHandles.NewValues = e.Manager.CreateFieldHandle("NewValues");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.NewValues))
            {
                e.Set(m_FieldHandles.NewValues, new Variant(NewValues));
            }

            if (m_FieldHandles.OldValues == 0)
            {
                m_FieldHandles.OldValues = e.Manager.CreateFieldHandle("OldValues");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.OldValues))
            {
                e.Set(m_FieldHandles.OldValues, new Variant(OldValues));
            }

            if (m_FieldHandles.PerformInsertReplace == 0)
            {
                m_FieldHandles.PerformInsertReplace = e.Manager.CreateFieldHandle("PerformInsertReplace");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.PerformInsertReplace))
            {
                e.Set(m_FieldHandles.PerformInsertReplace, (int)PerformInsertReplace);
            }
        }
        #endregion

        #region Private Fields
        private Annotation[] m_NewValues;
        private Annotation[] m_OldValues;
        private PerformUpdateType m_PerformInsertReplace;
        private FieldHandle m_FieldHandles;
        #endregion
    }
    #endif
    #endregion
}
