using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The abstract base type for ConditionClasses.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.BaseConditionClassType, NamespaceUri = Namespaces.OpcUa)]
    public class BaseConditionClassModel : BaseObjectModel
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public BaseConditionClassModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public BaseConditionClassModel(BaseConditionClassModel template, DummyArgument dummy = null)
        :
        base(template)
        {
        }
        #endregion
    }
}
