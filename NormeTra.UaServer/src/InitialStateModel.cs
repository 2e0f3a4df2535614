#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// The initial state in a state machine.
    /// </summary>
    [UaTypeDefinition(NodeId = 2309, NamespaceUri = UaBase.Namespaces.OpcUa)]
    public class InitialStateModel : StateModel
    {
        #region Constructors

        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public InitialStateModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public InitialStateModel(InitialStateModel template, DummyArgument dummy = null) : base(template)
        {
        }

        #endregion

    }
}
