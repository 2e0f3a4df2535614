/*
 * Models an OPC UA namespaces object with no members of its own; both constructors only pass the
 * template, or null, on to the base class.
 */
#region Using Directives
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A description for the <see cref="NamespacesModel"/> ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 11645u, NamespaceUri = Namespaces.OpcUa)]
    public class NamespacesModel : BaseObjectModel
    {
        public NamespacesModel() : this(null, null)
        {
        }

        public NamespacesModel(NamespacesModel template, DummyArgument dummy = null) : base(template, null)
        {
        }
    }
}
