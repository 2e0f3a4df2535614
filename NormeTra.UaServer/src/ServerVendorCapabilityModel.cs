/*
 * Serves as the type for vendor-specific capability variables and adds no state of its own; both
 * constructors only forward to the base, the parameterless one passing a null template.
 */
#region Using Directives


using NormeTra.UaBase;

#endregion
namespace NormeTra.UaServer
{
    #region ServerVendorCapabilityModel Class

    /// <summary>
    /// Vendor specific capabilities of the server.
    /// </summary>
    [UaTypeDefinition(NodeId = 2137, NamespaceUri = Namespaces.OpcUa)]
    public class ServerVendorCapabilityModel : BaseDataVariableModel
    {
        #region Constructors

        public ServerVendorCapabilityModel()
            : this(null)
        {
        }

        /// <summary>
        /// The dummy parameter defaults to null and is not used; all copying is left to the base
        /// constructor.
        /// </summary>
        public ServerVendorCapabilityModel(
            ServerVendorCapabilityModel template, 
            DummyArgument dummy = null)
            : base(template)
        {
        }
        #endregion
    }
    #endregion
}
