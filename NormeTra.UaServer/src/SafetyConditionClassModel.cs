using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// Condition class with no members of its own; it exists so instances get the
    /// SafetyConditionClassType type definition.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.SafetyConditionClassType, NamespaceUri = Namespaces.OpcUa)]
    public class SafetyConditionClassModel : BaseConditionClassModel
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public SafetyConditionClassModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public SafetyConditionClassModel(SafetyConditionClassModel template, DummyArgument dummy = null)
        :
        base(template)
        {
        }
        #endregion
    }
}
