#region Using Directives

using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A state in a state machine.
    /// </summary>
    [UaTypeDefinition(NodeId = 2307, NamespaceUri = UaBase.Namespaces.OpcUa)]
    public class StateModel : BaseObjectModel
    {
        #region Private Fields

        private uint m_StateNumber;
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the instance with the default values.
        /// </summary>
        public StateModel() : this(null)
        {
        }

        /// <summary>
        /// Initializes the instance from a template.
        /// </summary>
        public StateModel(StateModel template, DummyArgument dummy = null) : base(template)
        {
            // Without a template StateNumber keeps the default 0.
            if (template != null)
            {
                this.StateNumber = template.StateNumber;
            }
        }

        #endregion

        #region Public Properties

        [UaInstanceDeclaration(NamespaceUri = UaBase.Namespaces.OpcUa)]
        public uint StateNumber
        {
            get 
            {
                return this.m_StateNumber;
            }

            set
            {
                // Goes through SetField, unlike a plain field assignment, so the change is
                // reported under the property name.
                this.SetField<uint>(ref this.m_StateNumber, value, nameof(StateNumber));
            }
        }
        #endregion
    }
}
