#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region EventQueueOverflowEventModel Class
    /// <summary>
    /// The model of an event raised when an event queue overflows.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 3035)]
    public class EventQueueOverflowEventModel : BaseEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public EventQueueOverflowEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public EventQueueOverflowEventModel(EventQueueOverflowEventModel template) 
        :
            base(template)
        {
            // A copy shares the template's handle cache by reference rather than cloning it, so
            // handles resolved for one instance serve its copies too.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
        }
        #endregion
        
        #region Event Field Handling
        /// <summary>
        /// Updates the fields of the event.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            // Base fields are written first; the handle cache below holds only this level's
            // fields, because each class in the chain keeps its own private cache.
            base.UpdateEvent(e);
            
            if (m_FieldHandles == null)
            {
                // The cache is created lazily on first update; this type adds no fields, so the
                // object only keeps the same shape as its sibling models.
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
