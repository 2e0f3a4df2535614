#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores an instance of the FiniteStateMachineType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 2771, NamespaceUri = Namespaces.OpcUa)]
    public partial class FiniteStateMachineModel : StateMachineModel
    {
        #region Private Fields
        private NodeId[] m_AvailableStates;
        private NodeId[] m_AvailableTransitions;
        #endregion

        /// <summary>
        /// Initializes this <see cref="FiniteStateMachineModel"/> instance with
        /// default values.
        /// </summary>
        public FiniteStateMachineModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public FiniteStateMachineModel(FiniteStateMachineModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            // Runs after the base constructor, so the plain StateVariableModel it created is
            // replaced by a FiniteStateVariableModel; without this the CurrentState getter's cast
            // would throw.
            if (template == null)
            {
                this.CurrentState = new FiniteStateVariableModel();
                return;
            }

            if (template.AvailableStates != null)
            {
                this.AvailableStates = (NodeId[])template.AvailableStates.Clone();
            }

            if (template.AvailableTransitions != null)
            {
                this.AvailableTransitions = (NodeId[])template.AvailableTransitions.Clone();
            }

            // Replaces the state variable the base constructor built from the template, so the
            // finite CurrentState cast succeeds.
            this.CurrentState = new FiniteStateVariableModel(template.CurrentState);
            // Likewise replaces the base constructor's plain transition with a finite one, so the
            // LastTransition cast does not fail.
            if (template.LastTransition != null)
            {
                this.LastTransition = new FiniteTransitionVariableModel(template.LastTransition);
            }
        }

        #region Public Properties

        /// <summary>
        /// Stores the value of the AvailableStates property.
        ///
        /// Contains the NodeIds of the states available for this FiniteStateMachineType.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public NodeId[] AvailableStates
        {
            get
            {
                return this.m_AvailableStates;
            }

            set
            {
                this.SetField(ref this.m_AvailableStates, value, nameof(this.AvailableStates));
            }
        }

        /// <summary>
        /// Stores the value of the AvailableTransitions property.
        ///
        /// Contains the NodeIds of the transitions available for this FiniteStateMachineType.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public NodeId[] AvailableTransitions
        {
            get
            {
                return this.m_AvailableTransitions;
            }

            set
            {
                this.SetField(ref this.m_AvailableTransitions, value, nameof(this.AvailableTransitions));
            }
        }

        /// <summary>
        /// Stores the value of the CurrentState property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new FiniteStateVariableModel CurrentState
        {
            get
            {
                // The cast throws InvalidCastException if a plain StateVariableModel was assigned
                // through the base property.
                return (FiniteStateVariableModel)base.CurrentState;
            }

            set
            {
                base.CurrentState = value;
            }
        }
        /// <summary>
        /// Stores the value of the LastTransition property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public new FiniteTransitionVariableModel LastTransition
        {
            get
            {
                // The cast throws InvalidCastException if the base property holds a plain
                // TransitionVariableModel; a null value casts to null.
                return (FiniteTransitionVariableModel)base.LastTransition;
            }

            set
            {
                base.LastTransition = value;
            }
        }
        #endregion
    }
}
