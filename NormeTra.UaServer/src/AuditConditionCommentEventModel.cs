#pragma warning disable 1591

using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditConditionCommentEventModel Class

    /// <summary>
    /// The Event model for the AuditConditionCommentEventType
    /// </summary>
	[UaTypeDefinition(NodeId = 2829, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditConditionCommentEventModel : AuditConditionEventModel
    {
        #region Properties

        /// <summary>
        /// The Comment field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public LocalizedText Comment
        {
            get { return m_Comment; }
            set { SetField<LocalizedText>(ref m_Comment, value, "Comment"); }
        }

        /// <summary>
        /// The ConditionEventId field
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = "http://opcfoundation.org/UA/")]
        public byte[] ConditionEventId
        {
            get { return m_ConditionEventId; }
            set { SetField<byte[]>(ref m_ConditionEventId, value, "ConditionEventId"); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public AuditConditionCommentEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the object with the specified values.
        /// </summary>
        public AuditConditionCommentEventModel(AuditConditionCommentEventModel template) : base(template)
        {
            // Shares the handle cache with the template by reference, so each field name is
            // resolved only once across copies.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            if (template != null)
            {
                // Comment is cloned so later edits to the template's text do not change this
                // event; null stays null.
                Comment = (LocalizedText)((template.Comment == null)?null:template.Comment.Clone());
                // Cloning a byte array copies every byte, giving an independent event id.
                ConditionEventId = (template.ConditionEventId == null)?null:(byte[])template.ConditionEventId.Clone();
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
                // Created on first update when no template supplied a cache.
                m_FieldHandles = new FieldHandle();
            }

            // Update the value of the Comment field.
            if (m_FieldHandles.Comment == 0)
            {
                // A zero handle means not created yet; the name lookup runs once.
                m_FieldHandles.Comment = e.Manager.CreateFieldHandle("Comment");
            }

            // The comment is set only when some client subscribed to it.
            if (e.Manager.IsSubscribed(m_FieldHandles.Comment))
            {
                e.Set(m_FieldHandles.Comment, (Variant)Comment);
            }

            // Update the value of the ConditionEventId field.
            if (m_FieldHandles.ConditionEventId == 0)
            {
                m_FieldHandles.ConditionEventId = e.Manager.CreateFieldHandle("ConditionEventId");
            }

            if (e.Manager.IsSubscribed(m_FieldHandles.ConditionEventId))
            {
                e.Set(m_FieldHandles.ConditionEventId, (Variant)ConditionEventId);
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Handles start at zero, meaning not yet requested.
        /// </summary>
        private class FieldHandle
        {
            public int Comment;
            public int ConditionEventId;
        }
        private LocalizedText m_Comment;
        private byte[] m_ConditionEventId;
        private FieldHandle m_FieldHandles;
	#endregion
    }
	#endregion
}
#pragma warning restore 1591
