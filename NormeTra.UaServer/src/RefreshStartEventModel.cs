#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region RefreshStartEventModel Class
    /// <summary>
    /// The model of an event marking the start of a refresh.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 2787)]
    public class RefreshStartEventModel : SystemEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public RefreshStartEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public RefreshStartEventModel(RefreshStartEventModel template) 
        :
            base(template)
        {
            // The cache is shared with the template; this type adds no fields.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
        }
        #endregion
        
        #region Event Field Handling
        /// <summary>
        /// Updates the fields of the event.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            // Every field of this event comes from the base levels.
            base.UpdateEvent(e);
            
            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }
            
        }
        #endregion
        
        #region FieldHandle Class
        private class FieldHandle
        {
        }
        #endregion

        #region Private Fields
        private FieldHandle m_FieldHandles;
        #endregion
    }
#endregion
}
