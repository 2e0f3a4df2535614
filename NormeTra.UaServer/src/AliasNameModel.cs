using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An Alias Name object.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.AliasNameType, NamespaceUri = Namespaces.OpcUa)]
    public class AliasNameModel : BaseObjectModel
    {
        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public AliasNameModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public AliasNameModel(AliasNameModel template, DummyArgument dummy = null)
        :
        base(template)
        {
        }
        #endregion
    }
}
