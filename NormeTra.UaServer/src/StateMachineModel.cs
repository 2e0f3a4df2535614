#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// Stores an instance of the StateMachineType ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 2299, NamespaceUri = Namespaces.OpcUa)]
    public partial class StateMachineModel : BaseObjectModel
    {
        /// <summary>
        /// Initializes this <see cref="StateMachineModel"/> instance with
        /// default values.
        /// </summary>
        public StateMachineModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public StateMachineModel(StateMachineModel template, DummyArgument dummy = null)
        :
            base(template)
        {
            // A null template yields a default instance whose CurrentState is a new variable
            // rather than null.
            if (template == null)
            {
                this.CurrentState = new StateVariableModel();
                return;
            }

            // CurrentState is always rebuilt from the template's, so the copy never shares it;
            // LastTransition stays null when the template has none.
            this.CurrentState = new StateVariableModel(template.CurrentState);
            if (template.LastTransition != null)
            {
                this.LastTransition = new TransitionVariableModel(template.LastTransition);
            }
        }
        #region Public Properties

        /// <summary>
        /// Stores the value of the CurrentState property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public StateVariableModel CurrentState
        {
            get; set;
        }
        /// <summary>
        /// Stores the value of the LastTransition property.
        /// </summary>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public TransitionVariableModel LastTransition
        {
            get; set;
        }
        #endregion
    }
}
