#pragma warning disable 1591

using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditHistoryEventUpdateEventModel Class

    /// <summary>
    /// The Event model for the AuditHistoryEventUpdateEventType
    /// </summary>
	[UaTypeDefinition(NodeId = 2999, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditHistoryEventUpdateEventModel : AuditHistoryUpdateEventModel
    {
        #region Properties

        /// <summary>
        /// The Filter field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public EventFilter Filter
        {
            get { return m_Filter; }
            set { SetField<EventFilter>(ref m_Filter, value, "Filter"); }
        }

        /// <summary>
        /// The NewValues field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public HistoryEventFieldList[] NewValues
        {
            get { return m_NewValues; }
            set { SetField<HistoryEventFieldList[]>(ref m_NewValues, value, "NewValues"); }
        }

        /// <summary>
        /// The OldValues field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public HistoryEventFieldList[] OldValues
        {
            get { return m_OldValues; }
            set { SetField<HistoryEventFieldList[]>(ref m_OldValues, value, "OldValues"); }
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
        public AuditHistoryEventUpdateEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the object with the specified values.
        /// </summary>
        public AuditHistoryEventUpdateEventModel(AuditHistoryEventUpdateEventModel template) : base(template)
        {
            // The handle cache object is shared by reference with the template, so handles created
            // on either instance are seen by both and each name is resolved only once per template
            // chain.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            if (template != null)
            {
                // Filter is cloned so later edits on the template do not alter this event; a null
                // filter stays null.
                Filter = (template.Filter == null)?null:(EventFilter)template.Filter.Clone();
                // Array Clone copies only the array, so the HistoryEventFieldList elements
                // themselves stay shared with the template.
                NewValues = (template.NewValues == null)?null:(HistoryEventFieldList[])template.NewValues.Clone();
                // Same shallow copy as NewValues: replacing an element here leaves the template
                // alone, but mutating one is seen by both.
                OldValues = (template.OldValues == null)?null:(HistoryEventFieldList[])template.OldValues.Clone();
                PerformInsertReplace = template.PerformInsertReplace;
                // The cast sits outside the conditional so a null UpdatedNode yields null instead
                // of calling Clone.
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
                // Created lazily because a model built without a template has no handle cache yet.
                m_FieldHandles = new FieldHandle();
            }

            // Update the value of the Filter field.
            if (m_FieldHandles.Filter == 0)
            {
                // Zero marks a handle not yet created, so the manager lookup by name runs only on
                // first use.
                m_FieldHandles.Filter = e.Manager.CreateFieldHandle("Filter");
            }

            // Fields nobody subscribed to are skipped, so building the Variant costs nothing for
            // unused fields.
            if (e.Manager.IsSubscribed(m_FieldHandles.Filter))
            {
                e.Set(m_FieldHandles.Filter, new Variant(Filter));
            }

            // Update the value of the NewValues field.
            if (m_FieldHandles.NewValues == 0)
            {
                m_FieldHandles.NewValues = e.Manager.CreateFieldHandle("NewValues");
            }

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
                // The enum is sent as its int value, since a Variant carries the underlying number
                // rather than the enum type.
                e.Set(m_FieldHandles.PerformInsertReplace, (Variant)(int)(PerformInsertReplace));
            }

            // Update the value of the UpdatedNode field.
            if (m_FieldHandles.UpdatedNode == 0)
            {
                m_FieldHandles.UpdatedNode = e.Manager.CreateFieldHandle("UpdatedNode");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.UpdatedNode))
            {
                // Handle creation still runs for unsubscribed fields; only setting the value
                // depends on the subscription.
                e.Set(m_FieldHandles.UpdatedNode, (Variant)UpdatedNode);
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// One int per field, all starting at zero, which UpdateEvent reads as "handle not created
        /// yet".
        /// </summary>
        private class FieldHandle
        {
            public int Filter;
            public int NewValues;
            public int OldValues;
            public int PerformInsertReplace;
            public int UpdatedNode;
        }
        private EventFilter m_Filter;
        private HistoryEventFieldList[] m_NewValues;
        private HistoryEventFieldList[] m_OldValues;
        private PerformUpdateType m_PerformInsertReplace;
        private NodeId m_UpdatedNode;
        /// <summary>
        /// Shared with every model copied from the same template, see the constructor.
        /// </summary>
        private FieldHandle m_FieldHandles;
	#endregion
    }
	#endregion
}
#pragma warning restore 1591
