#pragma warning disable 1591

using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditHistoryValueUpdateEventModel Class

    /// <summary>
    /// The Event model for the AuditHistoryValueUpdateEventType
    /// </summary>
	[UaTypeDefinition(NodeId = 3006, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryValueUpdateEventModel : AuditHistoryUpdateEventModel
    {
        #region Properties

        /// <summary>
        /// The NewValues field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataValue[] NewValues
        {
            get { return m_NewValues; }
            set { SetField<DataValue[]>(ref m_NewValues, value, "NewValues"); }
        }

        /// <summary>
        /// The OldValues field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public DataValue[] OldValues
        {
            get { return m_OldValues; }
            set { SetField<DataValue[]>(ref m_OldValues, value, "OldValues"); }
        }

        /// <summary>
        /// The PerformInsertReplace field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public PerformUpdateType PerformInsertReplace
        {
            get { return m_PerformInsertReplace; }
            set { SetField<PerformUpdateType>(ref m_PerformInsertReplace, value, "PerformInsertReplace"); }
        }

        /// <summary>
        /// The UpdatedNode field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public NodeId UpdatedNode
        {
            get { return m_UpdatedNode; }
            set { SetField<NodeId>(ref m_UpdatedNode, value, "UpdatedNode"); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public AuditHistoryValueUpdateEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the object with the specified values.
        /// </summary>
        public AuditHistoryValueUpdateEventModel(AuditHistoryValueUpdateEventModel template) : base(template)
        {
            // Shares the handle cache with the template by reference so each field name is
            // resolved once for the whole family of copies.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            if (template != null)
            {
                // Shallow copy: the array is new but each DataValue element is still the
                // template's object.
                NewValues = (template.NewValues == null)?null:(DataValue[])template.NewValues.Clone();
                // Replacing entries here leaves the template untouched; mutating an element would
                // affect both.
                OldValues = (template.OldValues == null)?null:(DataValue[])template.OldValues.Clone();
                PerformInsertReplace = template.PerformInsertReplace;
                // A null UpdatedNode stays null; the cast is applied after the conditional so
                // Clone is never called on null.
                UpdatedNode = (NodeId)((template.UpdatedNode == null)?null:template.UpdatedNode.Clone());
            }
        }
        #endregion

        #region Event Administration Methods
        /// <summary>
        /// Updates the specified event.
        /// </summary>
        /// <remarks>
        /// This method initializes the event (if needed) or refreshes it with the latest values.
        /// </remarks>
        public override void UpdateEvent(GenericEvent e)
        {
            // update fields defined by base class.
            base.UpdateEvent(e);

            // initialize field handles if first access.
            if (m_FieldHandles == null)
            {
                // Models made without a template start with no cache, so it is created on the
                // first update.
                m_FieldHandles = new FieldHandle();
            }

            // Update the value of the NewValues field.
            if (m_FieldHandles.NewValues == 0)
            {
                // A handle of zero means not yet created; afterwards the stored handle is reused
                // on every update.
                m_FieldHandles.NewValues = e.Manager.CreateFieldHandle("NewValues");
            }

            // Only subscribed fields are written into the event, so unused fields cost nothing per
            // event.
            if (e.Manager.IsSubscribed(m_FieldHandles.NewValues))
            {
                e.Set(m_FieldHandles.NewValues, new Variant(NewValues));
            }

            // Update the value of the OldValues field.
            if (m_FieldHandles.OldValues == 0)
            {
                m_FieldHandles.OldValues = e.Manager.CreateFieldHandle("OldValues");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.OldValues))
            {
                e.Set(m_FieldHandles.OldValues, new Variant(OldValues));
            }

            // Update the value of the PerformInsertReplace field.
            if (m_FieldHandles.PerformInsertReplace == 0)
            {
                m_FieldHandles.PerformInsertReplace = e.Manager.CreateFieldHandle("PerformInsertReplace");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.PerformInsertReplace))
            {
                // The PerformUpdateType enum is passed as its int value inside the Variant.
                e.Set(m_FieldHandles.PerformInsertReplace, (Variant)(int)(PerformInsertReplace));
            }

            // Update the value of the UpdatedNode field.
            if (m_FieldHandles.UpdatedNode == 0)
            {
                m_FieldHandles.UpdatedNode = e.Manager.CreateFieldHandle("UpdatedNode");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.UpdatedNode))
            {
                e.Set(m_FieldHandles.UpdatedNode, (Variant)UpdatedNode);
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Each handle starts at zero, which marks it as not yet requested from the manager.
        /// </summary>
        private class FieldHandle
        {
            public int NewValues;
            public int OldValues;
            public int PerformInsertReplace;
            public int UpdatedNode;
        }
        private DataValue[] m_NewValues;
        private DataValue[] m_OldValues;
        private PerformUpdateType m_PerformInsertReplace;
        private NodeId m_UpdatedNode;
        /// <summary>
        /// Shared by reference with every copy of the same template.
        /// </summary>
        private FieldHandle m_FieldHandles;
	#endregion
    }
	#endregion
}
#pragma warning restore 1591
