using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// The base interface type from which other interfaces shall be inherited.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.BaseInterfaceType, NamespaceUri = Namespaces.OpcUa)]
    public class BaseInterfaceModel : BaseObjectModel
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public BaseInterfaceModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public BaseInterfaceModel(BaseInterfaceModel template, DummyArgument dummy = null)
        :
        base(template)
        {
        }
        #endregion
    }
}
