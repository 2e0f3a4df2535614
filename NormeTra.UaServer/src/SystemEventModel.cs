#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region SystemEventModel Class
    /// <summary>
    /// The model of a system event.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 2130)]
    public class SystemEventModel : BaseEventModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public SystemEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public SystemEventModel(SystemEventModel template) 
        :
            base(template)
        {
            // Both the handle cache and the base fields come from the template; with no template
            // the cache stays null until the first update.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
        }
        #endregion
        
        #region Event Field Handling
        /// <summary>
        /// Updates the fields of the event.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            // Base fields are written first; this type adds no fields of its own.
            base.UpdateEvent(e);
            
            if (m_FieldHandles == null)
            {
                // The cache is created lazily; it holds no handles because this level adds no
                // fields.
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
