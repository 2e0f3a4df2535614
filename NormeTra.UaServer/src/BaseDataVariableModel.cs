#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaServer
{
    #region BaseDataVariableModel Class
    /// <summary>
    /// The model of a data variable.
    /// </summary>
    [UaTypeDefinition(NamespaceUri = Namespaces.OpcUa, NodeId = 63)]
    public class BaseDataVariableModel : BaseVariableModel
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDataVariableModel"/> class.
        /// </summary>
        public BaseDataVariableModel()
        :
            this(null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDataVariableModel"/> class.
        /// </summary>
        public BaseDataVariableModel(
            BaseDataVariableModel template, DummyArgument dummy = null)
        :
            base(template)
        {
        }
        #endregion
    }
    #endregion
}
