/*
 * Models a two-state variable whose Id is a bool, with true and false state texts and transition
 * times. It can be built as a copy of a template variable.
 */
namespace NormeTra.UaServer
{
    /// <summary>
    /// The debugger shows the boolean Id and the current Value together.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("{Id}; {Value}")]
    [NormeTra.UaBase.UaTypeDefinitionAttribute(NodeId=8995u, NamespaceUri="http://opcfoundation.org/UA/")]
    public class TwoStateVariableModel : StateVariableModel
    {
        public TwoStateVariableModel()
        :
            this(null, null)
        {
            // Intentionally left blank.
        }

        public TwoStateVariableModel(TwoStateVariableModel template, NormeTra.UaBase.DummyArgument dummy = null)
        :
            base(template, null)
        {
            if (template != null)
            {
                // Nullable times are copied only when set, so an unset template time leaves the
                // new field at its default null.
                if (template.EffectiveTransitionTime.HasValue) { EffectiveTransitionTime = template.EffectiveTransitionTime; }
                // State texts are cloned so the copy and the template hold separate LocalizedText
                // objects.
                if (template.FalseState != null) { FalseState = template.FalseState.Clone() as NormeTra.UaBase.LocalizedText; }
                // Id is copied unconditionally, and through the bool property an unset template Id
                // copies as false.
                Id = template.Id;
                if (template.TransitionTime.HasValue) { TransitionTime = template.TransitionTime; }
                if (template.TrueState != null) { TrueState = template.TrueState.Clone() as NormeTra.UaBase.LocalizedText; }
            }
        }

        #region Public Properties

        [NormeTra.UaBase.UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
        public System.DateTime? EffectiveTransitionTime { get { return m_EffectiveTransitionTime; } set { SetField(ref m_EffectiveTransitionTime, value, "EffectiveTransitionTime"); } }

        [NormeTra.UaBase.UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
        public NormeTra.UaBase.LocalizedText FalseState { get { return m_FalseState; } set { SetField(ref m_FalseState, value, "FalseState"); } }

        /// <summary>
        /// Hides the base Id with a bool view in which a null base Id reads as false.
        /// </summary>
        [NormeTra.UaBase.UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
        public new bool Id { get { return (bool)(base.Id ?? false); } set { base.Id = value; } }
    
        [NormeTra.UaBase.UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
        public System.DateTime? TransitionTime { get { return m_TransitionTime; } set { SetField(ref m_TransitionTime, value, "TransitionTime"); } }

        [NormeTra.UaBase.UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
        public NormeTra.UaBase.LocalizedText TrueState { get { return m_TrueState; } set { SetField(ref m_TrueState, value, "TrueState"); } }
        #endregion
        #region Private Fields
        /// <summary>
        /// Backing fields for the properties that write through SetField, which is given each
        /// property's name.
        /// </summary>
        private System.DateTime? m_EffectiveTransitionTime;
        private NormeTra.UaBase.LocalizedText m_FalseState;
        private System.DateTime? m_TransitionTime;
        private NormeTra.UaBase.LocalizedText m_TrueState;
        #endregion
    }
}
