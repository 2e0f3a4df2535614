#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region DeviceFailureEventModel Class
    /// <summary>
    /// The model of an event reporting a device failure.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 2131)]
    public class DeviceFailureEventModel : SystemEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public DeviceFailureEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public DeviceFailureEventModel(DeviceFailureEventModel template) 
        :
            base(template)
        {
            // The cache is shared with the template; it is separate from the private cache in
            // SystemEventModel.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
        }
        #endregion
        
        #region Event Field Handling
        /// <summary>
        /// Updates the fields of the event.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            // SystemEventModel and the levels above it write their fields before this type's own
            // fields.
            base.UpdateEvent(e);
            
            if (m_FieldHandles == null)
            {
                // This cache stays empty because this type adds no fields.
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
