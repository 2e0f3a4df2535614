using System.Linq;
using NormeTra.UaBase;

namespace NormeTra.UaServer
{
    /// <summary>
    /// An interface to expose the status and the properties exclusive to TSN interface adaptors configured for the reception of TSN streams.
    /// </summary>
    [UaTypeDefinition(NodeId = UaBase.ObjectTypes.IIeeeTsnInterfaceConfigurationListenerType, NamespaceUri = Namespaces.OpcUa)]
    public class IIeeeTsnInterfaceConfigurationListenerModel : IIeeeTsnInterfaceConfigurationModel
    {
        /// <summary>
        /// Null means the receive offset is not provided.
        /// </summary>
        private uint? m_ReceiveOffset;
        /// <summary>
        /// The amount of time the endstation provisions for processing debt.
        /// </summary>

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public uint? ReceiveOffset
        {
            get
            {
                return m_ReceiveOffset;
            }

            set
            {
                SetField(ref m_ReceiveOffset, value, "ReceiveOffset");
            }
        }

        #region Constructors
        /// <summary>
        /// The default constructor.
        /// </summary>
        public IIeeeTsnInterfaceConfigurationListenerModel()
        :
            this(null, null)
        {
        }

        /// <summary>
        /// Initializes the object with a template.
        /// </summary>
        /// <param name="template">The template to construct this instance from. The template must have the same or a more derived type than the object itself.</param>
        /// <param name="dummy"></param>
        public IIeeeTsnInterfaceConfigurationListenerModel(IIeeeTsnInterfaceConfigurationListenerModel template, DummyArgument dummy = null)
        :
        base(template)
        {
            // The base constructor has already copied InterfaceName and MacAddress; only the
            // listener's own ReceiveOffset is handled here.
            if (template != null)
            {
                if (template.ReceiveOffset != null)
                {
                    ReceiveOffset = template.ReceiveOffset;
                }
            }
        }
        #endregion
    }
}
