/*
 * An object model that adds no members of its own; both constructors only pass the template, or
 * null, to BaseObjectModel.
 */
using System.Security.Cryptography.X509Certificates;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    [UaTypeDefinition(NodeId = 2033, NamespaceUri = "http://opcfoundation.org/UA/")]
    public class VendorServerInfoModel : BaseObjectModel
    {
        #region Constructors
        /// <summary>
        /// Initializes the instance.
        /// </summary>
        public VendorServerInfoModel() : this(null) {}
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        public VendorServerInfoModel(VendorServerInfoModel template, DummyArgument dummy = null) : base(template)
        {
        }
        #endregion
    }
}
