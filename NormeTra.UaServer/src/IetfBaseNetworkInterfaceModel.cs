/*
 * Models an IETF base network interface object with an administrative status, an operational
 * status, a physical address string and a Speed child of type AnalogUnitModel<ulong>. The copy
 * constructor creates an empty Speed model or builds one from the template's, and copies the
 * status enums and the address.
 */
#region Using Directives
using NormeTra.UaBase;
#endregion

namespace NormeTra.UaServer
{
    /// <summary>
    /// A description for the <see cref="IetfBaseNetworkInterfaceModel"/> ObjectType.
    /// </summary>
    [UaTypeDefinition(NodeId = 25221u, NamespaceUri = Namespaces.OpcUa)]
    public class IetfBaseNetworkInterfaceModel : BaseObjectModel
    {
        private InterfaceAdminStatus m_AdminStatus;
        private InterfaceOperStatus m_OperStatus;
        private string m_PhysAddress;

        public IetfBaseNetworkInterfaceModel() : this(null, null)
        {
        }

        public IetfBaseNetworkInterfaceModel(IetfBaseNetworkInterfaceModel template, DummyArgument dummy = null) : base(template, null)
        {
            if (template == null)
            {
                // With no template only Speed is created; both status enums keep their default
                // value and PhysAddress stays null.
                Speed = new AnalogUnitModel<ulong>();
                return;
            }
            // The two status values are non-nullable enums, so they are copied without a check,
            // while PhysAddress is copied only when non-null.
            this.AdminStatus = template.AdminStatus;
            this.OperStatus = template.OperStatus;
            if (template.PhysAddress != null)
            {
                this.PhysAddress = (string)template.PhysAddress.Clone();
            }
            // Speed is rebuilt from the template's child rather than shared with it.
            this.Speed = new AnalogUnitModel<ulong>(template.Speed);
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public InterfaceAdminStatus AdminStatus
        {
            get
            {
                return m_AdminStatus;
            }

            set
            {
                SetField(ref m_AdminStatus, value, "AdminStatus");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public InterfaceOperStatus OperStatus
        {
            get
            {
                return m_OperStatus;
            }

            set
            {
                SetField(ref m_OperStatus, value, "OperStatus");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public string PhysAddress
        {
            get
            {
                return m_PhysAddress;
            }

            set
            {
                SetField(ref m_PhysAddress, value, "PhysAddress");
            }
        }

        [UaInstanceDeclaration(NamespaceUri = Namespaces.OpcUa)]
        public AnalogUnitModel<ulong> Speed { get; set; }

    }
}
