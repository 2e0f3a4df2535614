using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An interface to describe the status of the IEEE 802.3 auto-negotiation function of an Ethernet interface.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.IIeeeAutoNegotiationStatusType, NamespaceUri = Namespaces.OpcUa)]
    public class IIeeeAutoNegotiationStatusModel : BaseInterfaceModel
    {
        /// <summary>
        /// Without a template this holds the enum's default value, which may not be a meaningful
        /// negotiation state.
        /// </summary>
        private NegotiationStatus m_NegotiationStatus;
        /// <summary>
        /// Indicates whether or not auto-negotiation is turned on and running.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public NegotiationStatus NegotiationStatus
        {
            get
            {
                return m_NegotiationStatus;
            }

            set
            {
                SetField(ref m_NegotiationStatus, value, "NegotiationStatus");
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public IIeeeAutoNegotiationStatusModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public IIeeeAutoNegotiationStatusModel(IIeeeAutoNegotiationStatusModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            if (template != null)
            {
                // Enum value, copied directly; no cloning is needed.
                NegotiationStatus = template.NegotiationStatus;
            }
        }
        #endregion
    }
}
