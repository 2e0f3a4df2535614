/*
 * Reports that a PubSub transport limit was exceeded, adding an Actual and a Maximum value, both
 * uint, to the PubSub status event. A template copy takes both numbers and reuses the template's
 * handle holder. UpdateEvent lets PubSubStatusEventModel set the connection, group and state
 * fields first. It then resolves and writes Actual and Maximum, each independently of the other.
 */
#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region PubSubTransportLimitsExceedEventModel Class
    /// <summary>
    /// The model of an event reporting that PubSub transport limits were exceeded.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 15548)]
    public class PubSubTransportLimitsExceedEventModel : PubSubStatusEventModel
    {
        #region Models
        /// <summary>
        /// The transport actual value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint Actual
        {
            get
            {
                return m_Actual;
            }

            set
            {
                SetField(ref m_Actual, value, "Actual");
            }
        }

        /// <summary>
        /// The transport maximum anticipated value.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint Maximum
        {
            get
            {
                return m_Maximum;
            }

            set
            {
                SetField(ref m_Maximum, value, "Maximum");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public PubSubTransportLimitsExceedEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public PubSubTransportLimitsExceedEventModel(PubSubTransportLimitsExceedEventModel template) 
        :
            base(template)
        {
            // The holder is shared by reference with the template, so handles resolved through
            // either instance are visible to both. If it is null, this instance builds one on its
            // first UpdateEvent.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            
            if (template != null)
            {
                // Both values are uint and are copied as they are. Nothing here relates Actual to
                // Maximum or checks one against the other.
                Actual = template.Actual;
                Maximum = template.Maximum;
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
            
            // A handle of 0 is unresolved. For example, the first UpdateEvent creates and stores
            // the Actual handle, and a second call sees the non-zero value and goes straight to
            // the subscription check.
            if (m_FieldHandles.Actual == 0)
            {
                m_FieldHandles.Actual = e.Manager.CreateFieldHandle("Actual");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.Actual))
            {
                // The value is set only if its handle is subscribed. Actual and Maximum are
                // checked separately, so an event may carry one of them without the other.
                e.Set(m_FieldHandles.Actual, Actual);
            }
            
            if (m_FieldHandles.Maximum == 0)
            {
                m_FieldHandles.Maximum = e.Manager.CreateFieldHandle("Maximum");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.Maximum))
            {
                e.Set(m_FieldHandles.Maximum, Maximum);
            }
            
        }
        #endregion
        
        #region FieldHandle Class
        private class FieldHandle
        {
            public int Actual;
            public int Maximum;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Both default to 0 until set directly or copied from a template.
        /// </summary>
        private uint m_Actual;
        private uint m_Maximum;
        private FieldHandle m_FieldHandles;
        #endregion
    }
#endregion
}
