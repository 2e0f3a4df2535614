#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A transition between two states in a state machine.
    /// </summary>
    [UaTypeDefinition(NodeId = 2310, NamespaceUri = UaBase.Namespaces.OpcUa)]
    public class TransitionModel : BaseObjectModel
    {
        #region Private Fields

        private uint m_TransitionNumber;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public TransitionModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public TransitionModel(TransitionModel template, DummyArgument dummy = null) : base(template)
        {
            if (template != null)
            {
                // Without a template TransitionNumber keeps the default 0.
                this.TransitionNumber = template.TransitionNumber;
            }
        }

        #endregion

        #region Public Properties

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public uint TransitionNumber
        {
            get 
            {
                return this.m_TransitionNumber;
            }

            set
            {
                this.SetField<uint>(ref this.m_TransitionNumber, value, nameof(TransitionNumber));
            }
        }
        #endregion
    }
}
