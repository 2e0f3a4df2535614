#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region BaseVariableModel Class
    /// <summary>
    /// The model of a variable; its Value is mapped to the Value attribute of the node.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 62)]
    public class BaseVariableModel : ModelControllerBase
    {
        #region Models
        /// <summary>
        /// The value of the variable.
        /// </summary>
        [UaInstanceDeclaration(IsValue = true, NamespaceUri = Namespaces.OpcUa)]
        public object Value
        {
            get { return m_Value; }
            set { SetField(ref m_Value, value, "Value"); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseVariableModel"/> class.
        /// </summary>
        public BaseVariableModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseVariableModel"/> class, copying the value of a template.
        /// </summary>
        public BaseVariableModel(
            BaseVariableModel template, DummyArgument dummy = null)
        {
            if (template != null)
            {
                m_Value = template.Value;
            }
        }
        #endregion

        #region Private Fields
        private object m_Value;
        #endregion
    }
    #endregion
}
