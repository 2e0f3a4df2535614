/*
 * Models a transition event whose FromState, ToState and Transition are child variable models
 * rather than plain values. Each constructor leaves all three non-null, either copied from a
 * template or newly created. UpdateEvent calls the base first and then handles each child in turn.
 * For each child it sets the top-level field from its Value and a separate nested Id field, each
 * with its own lazily created handle and its own subscription check.
 */
#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region TransitionEventModel Class
    /// <summary>
    /// The model of an event reporting a state transition.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 2311)]
    public class TransitionEventModel : BaseEventModel
    {
        #region Models
        /// <summary>
        /// The state before the transition.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public StateVariableModel FromState { get; set; }

        /// <summary>
        /// The state after the transition.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public StateVariableModel ToState { get; set; }

        /// <summary>
        /// The transition that occurred.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TransitionVariableModel Transition { get; set; }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes the event instance.
        /// </summary>
        public TransitionEventModel()
        :
            this(null)
        {
        }
        
        /// <summary>
        /// Initializes the event instance from a template.
        /// </summary>
        public TransitionEventModel(TransitionEventModel template) 
        :
            base(template)
        {
            // The template's holder is shared by reference, so handles resolved by either instance
            // serve both. A null here means the holder is built on this instance's first
            // UpdateEvent.
            m_FieldHandles = (template != null)?template.m_FieldHandles:null;
            
            if (template != null)
            {
                // Each child is a new model built from the template's child, so the copy does not
                // hold the same child objects as the template.
                FromState = new StateVariableModel(template.FromState);
                ToState = new StateVariableModel(template.ToState);
                Transition = new TransitionVariableModel(template.Transition);
            }
            else
            {
                // Without a template, fresh children are created so that the three properties are
                // non-null after construction. UpdateEvent reads Value and Id from each one, so a
                // caller must not set any of them to null through the public setters before it
                // runs.
                FromState = new StateVariableModel();
                ToState = new StateVariableModel();
                Transition = new TransitionVariableModel();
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
            
            // 0 means the handle for the top-level field has not been created. It is created once
            // by name and reused afterwards.
            if (m_FieldHandles.FromState == 0)
            {
                m_FieldHandles.FromState = e.Manager.CreateFieldHandle("FromState");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.FromState))
            {
                // The top-level field receives the Value of the FromState variable model.
                e.Set(m_FieldHandles.FromState, FromState.Value);
            }
            
            if (m_FieldHandles.FromState_Id == 0)
            {
                
                // ToPath combines the parent and child names into a path for the Id child under
                // FromState. That path gets its own handle, separate from the FromState field.
                m_FieldHandles.FromState_Id = e.Manager.CreateFieldHandle(e.ToPath(
                    "FromState",
                    "Id"));
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.FromState_Id))
            {
                // Id is wrapped in a Variant and written only when the nested Id handle is
                // subscribed, independently of the top-level FromState field.
                e.Set(m_FieldHandles.FromState_Id, new Variant(FromState.Id));
            } 
            // ToState follows the same pattern: a top-level field from its Value and a nested Id
            // field, each with its own handle.
            if (m_FieldHandles.ToState == 0)
            {
                m_FieldHandles.ToState = e.Manager.CreateFieldHandle("ToState");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.ToState))
            {
                e.Set(m_FieldHandles.ToState, ToState.Value);
            }
            
            if (m_FieldHandles.ToState_Id == 0)
            {
                
                m_FieldHandles.ToState_Id = e.Manager.CreateFieldHandle(e.ToPath(
                    "ToState",
                    "Id"));
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.ToState_Id))
            {
                e.Set(m_FieldHandles.ToState_Id, new Variant(ToState.Id));
            } 
            // Transition is handled the same way as the two states, with a Value field and a
            // nested Id field.
            if (m_FieldHandles.Transition == 0)
            {
                m_FieldHandles.Transition = e.Manager.CreateFieldHandle("Transition");
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.Transition))
            {
                e.Set(m_FieldHandles.Transition, Transition.Value);
            }
            
            if (m_FieldHandles.Transition_Id == 0)
            {
                
                m_FieldHandles.Transition_Id = e.Manager.CreateFieldHandle(e.ToPath(
                    "Transition",
                    "Id"));
            }
                        
            if (e.Manager.IsSubscribed(m_FieldHandles.Transition_Id))
            {
                e.Set(m_FieldHandles.Transition_Id, new Variant(Transition.Id));
            } 
        }
        #endregion
        
        #region FieldHandle Class
        /// <summary>
        /// Holds six handles, one for each top-level field and one for each nested Id path. All six
        /// start at 0 and are created on the first UpdateEvent.
        /// </summary>
        private class FieldHandle
        {
            public int FromState;
            public int FromState_Id;
            public int ToState;
            public int ToState_Id;
            public int Transition;
            public int Transition_Id;
        }
        #endregion

        #region Private Fields
        private FieldHandle m_FieldHandles;
        #endregion
    }
#endregion
}
