/*
 * Adds an Error status code to the PubSub status event. Copying from a template takes Error and
 * reuses the template's handle holder. UpdateEvent runs PubSubStatusEventModel's UpdateEvent
 * first, so the connection, group and state fields are handled before Error.
 */
#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region PubSubCommunicationFailureEventModel Class
    /// <summary>
    /// The model of an event reporting a PubSub communication failure.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 15563)]
    public class PubSubCommunicationFailureEventModel : PubSubStatusEventModel
    {
        #region Models
        /// <summary>
        /// The error that caused the failure.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public StatusCode Error
        {
            get
            {
                return m_Error;
            }

            set
            {
                SetField(ref m_Error, value, "Error");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public PubSubCommunicationFailureEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public PubSubCommunicationFailureEventModel(PubSubCommunicationFailureEventModel template) 
        :
            base(template)
        {
            // The template's holder is shared by reference, so handles created through either
            // instance are seen by both. When it is null, a holder is built lazily in UpdateEvent.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            
            if (template != null)
            {
                Error = template.Error;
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
            
            // A handle of 0 means Error has not been resolved yet; it is created once by name and
            // then reused on every later call.
            if (m_FieldHandles.Error == 0)
            {
                m_FieldHandles.Error = e.Manager.CreateFieldHandle("Error");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.Error))
            {
                // Error is set as its StatusCode value, and only when the manager reports its
                // handle as subscribed.
                e.Set(m_FieldHandles.Error, Error);
            }
            
        }
        #endregion
        
        #region FieldHandle Class
        private class FieldHandle
        {
            public int Error;
        }
        #endregion

        #region Private Fields
        private StatusCode m_Error;
        private FieldHandle m_FieldHandles;
        #endregion
    }
#endregion
}
