#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A choice state in a state machine.
    /// </summary>
    [UaTypeDefinition(NodeId = 15109, NamespaceUri = UaBase.Namespaces.OpcUa)]
    public class ChoiceStateModel : StateModel
    {
        #region Constructors

        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public ChoiceStateModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public ChoiceStateModel(ChoiceStateModel template, DummyArgument dummy = null) : base(template)
        {
        }

        #endregion

    }
}
