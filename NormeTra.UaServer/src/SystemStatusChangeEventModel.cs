/*
 * Reports a change of system status by adding a SystemState field, of type ServerState, to the
 * system event. A template copy takes SystemState by value and reuses the template's handle
 * holder. UpdateEvent lets SystemEventModel run first, then creates the SystemState handle on
 * first use and sets the value only when it is subscribed.
 */
#region Using Directives

using System;

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region SystemStatusChangeEventModel Class
    /// <summary>
    /// The model of an event reporting a change of the system status.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 11446)]
    public class SystemStatusChangeEventModel : SystemEventModel
    {
        #region Models
        /// <summary>
        /// The current state of the system.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public ServerState SystemState
        {
            get
            {
                return m_SystemState;
            }

            set
            {
                SetField(ref m_SystemState, value, "SystemState");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public SystemStatusChangeEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public SystemStatusChangeEventModel(SystemStatusChangeEventModel template) 
        :
            base(template)
        {
            // The holder is shared with the template by reference rather than copied. A handle
            // resolved through either instance is seen by both, and a null means a holder is made
            // on this instance's first UpdateEvent.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            
            if (template != null)
            {
                SystemState = template.SystemState;
            }
        }
        #endregion
        
        #region Event Field Handling
        /// <summary>
        /// Updates the fields of the event.
        /// </summary>
        public override void UpdateEvent(GenericEvent e)
        {
            base.UpdateEvent(e);
            
            if (m_FieldHandles == null)
            {
                m_FieldHandles = new FieldHandle();
            }
            
            // A handle of 0 means it has not been created yet. The first call stores the handle
            // for SystemState, and later calls reuse it without another lookup.
            if (m_FieldHandles.SystemState == 0)
            {
                m_FieldHandles.SystemState = e.Manager.CreateFieldHandle("SystemState");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.SystemState))
            {
                // The enum is cast to Int32, so the event field receives the integer value of the
                // ServerState rather than the enum type. It is written only if the handle is
                // subscribed.
                e.Set(m_FieldHandles.SystemState, (Int32)SystemState);
            }
            
        }
        #endregion
        
        #region FieldHandle Class
        private class FieldHandle
        {
            public int SystemState;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Defaults to the ServerState value 0 until set or copied from a template.
        /// </summary>
        private ServerState m_SystemState;
        private FieldHandle m_FieldHandles;
        #endregion
    }
#endregion
}
