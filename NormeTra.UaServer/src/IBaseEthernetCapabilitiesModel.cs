using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An interface to describe the capabilities of an Ethernet interface.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.IBaseEthernetCapabilitiesType, NamespaceUri = Namespaces.OpcUa)]
    public class IBaseEthernetCapabilitiesModel : BaseInterfaceModel
    {
        /// <summary>
        /// Defaults to false, so a model built without a template reports the device as not VLAN
        /// tag capable.
        /// </summary>
        private bool m_VlanTagCapable;
        /// <summary>
        /// Indicates whether or not the Ethernet device can handle VLAN tagged Ethernet frames (IEEE 802.1Q).
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public bool VlanTagCapable
        {
            get
            {
                return m_VlanTagCapable;
            }

            set
            {
                SetField(ref m_VlanTagCapable, value, "VlanTagCapable");
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public IBaseEthernetCapabilitiesModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public IBaseEthernetCapabilitiesModel(IBaseEthernetCapabilitiesModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            // The flag is a value type, so a plain assignment fully copies it from the template.
            if (template != null)
            {
                VlanTagCapable = template.VlanTagCapable;
            }
        }
        #endregion
    }
}
