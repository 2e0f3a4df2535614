using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An interface to expose the status and the properties common to all TSN interface adaptors.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.IIeeeTsnInterfaceConfigurationType, NamespaceUri = Namespaces.OpcUa)]
    public class IIeeeTsnInterfaceConfigurationModel : BaseInterfaceModel
    {
        private string m_InterfaceName;
        /// <summary>
        /// The host system interface name of the TSN interface.
        /// </summary>
        /// <example>
        /// Under Linux the name may be eth0.
        /// </example>
        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string InterfaceName
        {
            get
            {
                return m_InterfaceName;
            }

            set
            {
                SetField(ref m_InterfaceName, value, "InterfaceName");
            }
        }
        private string m_MacAddress;
        /// <summary>
        /// The unique MAC address associated with this TSN interface.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string MacAddress
        {
            get
            {
                return m_MacAddress;
            }

            set
            {
                SetField(ref m_MacAddress, value, "MacAddress");
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public IIeeeTsnInterfaceConfigurationModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public IIeeeTsnInterfaceConfigurationModel(IIeeeTsnInterfaceConfigurationModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            if (template != null)
            {
                // InterfaceName is only assigned when present, unlike MacAddress below, which is
                // always assigned, null included.
                if (template.InterfaceName != null)
                {
                    InterfaceName = template.InterfaceName.Clone() as string;
                }
                MacAddress = template.MacAddress == null ? null : template.MacAddress.Clone() as string;
            }
        }
        #endregion
    }
}
