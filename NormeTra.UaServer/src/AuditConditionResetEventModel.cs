#pragma warning disable 1591

using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    #region AuditConditionResetEventModel Class

    /// <summary>
    /// The Event model for the AuditConditionResetEventType
    /// </summary>
	[UaTypeDefinition(NodeId = 15013, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class AuditConditionResetEventModel : AuditConditionEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the object with default values.
        /// </summary>
        public AuditConditionResetEventModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the object with the specified values.
        /// </summary>
        public AuditConditionResetEventModel(AuditConditionResetEventModel template) : base(template)
        {
            // Adds no fields; the cache is shared with the template only to follow the pattern of
            // the other models.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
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
                // Created only to match the pattern; it holds no handles.
                m_FieldHandles = new FieldHandle();
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Empty because this type adds no event fields beyond those of its base class.
        /// </summary>
        private class FieldHandle
        {
        }
        private FieldHandle m_FieldHandles;
	#endregion
    }
	#endregion
}
#pragma warning restore 1591
