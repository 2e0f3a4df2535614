/*
 * Extends the transition event with one extra field, IntermediateResult, held as an untyped
 * object. A copy made from a template takes the template's field values and its FieldHandle
 * holder. UpdateEvent first lets TransitionEventModel fill the inherited fields, then resolves and
 * writes its own.
 */
#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region ProgramTransitionEventModel Class
    /// <summary>
    /// The model of an event reporting a state transition of a program.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 2378)]
    public class ProgramTransitionEventModel : TransitionEventModel
    {
        #region Models
        /// <summary>
        /// The intermediate result of the program.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public object IntermediateResult
        {
            get
            {
                return m_IntermediateResult;
            }

            set
            {
                SetField(ref m_IntermediateResult, value, "IntermediateResult");
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public ProgramTransitionEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public ProgramTransitionEventModel(ProgramTransitionEventModel template) 
        :
            base(template)
        {
            // The holder object is shared rather than copied, so a handle that either instance
            // resolves later is seen by both. If the template has not yet run UpdateEvent, this is
            // null and the copy builds its own holder on first use.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            
            if (template != null)
            {
                IntermediateResult = template.IntermediateResult;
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
            
            // A handle of 0 means it has not been created yet. The first UpdateEvent creates it by
            // name, and every later call finds a non-zero value and reuses it.
            if (m_FieldHandles.IntermediateResult == 0)
            {
                m_FieldHandles.IntermediateResult = e.Manager.CreateFieldHandle("IntermediateResult");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.IntermediateResult))
            {
                // The value is wrapped in a Variant because its static type is object. It is
                // written only when the manager reports the handle as subscribed; otherwise the
                // field is left unset in this event.
                e.Set(m_FieldHandles.IntermediateResult, new Variant(IntermediateResult));
            }
            
        }
        #endregion
        
        #region FieldHandle Class
        private class FieldHandle
        {
            public int IntermediateResult;
        }
        #endregion

        #region Private Fields
        private object m_IntermediateResult;
        private FieldHandle m_FieldHandles;
        #endregion
    }
#endregion
}
