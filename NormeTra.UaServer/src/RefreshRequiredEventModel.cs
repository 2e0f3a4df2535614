#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region RefreshRequiredEventModel Class
    /// <summary>
    /// The model of an event signalling that a refresh is required.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 2789)]
    public class RefreshRequiredEventModel : SystemEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public RefreshRequiredEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public RefreshRequiredEventModel(RefreshRequiredEventModel template) 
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
