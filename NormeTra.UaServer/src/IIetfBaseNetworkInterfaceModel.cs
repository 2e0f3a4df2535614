using System;
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Contains the base properties of a NetworkInterface object.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=24148, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class IIetfBaseNetworkInterfaceModel : BaseInterfaceModel
	{
		private InterfaceAdminStatus m_AdminStatus;

		private InterfaceOperStatus m_OperStatus;

		private string m_PhysAddress;

		#region public constructors 
		public IIetfBaseNetworkInterfaceModel () : 
			this((IIetfBaseNetworkInterfaceModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// Speed is always created, so after either path the property is never null and callers can
		/// read its members without a check.
		/// </summary>
		public IIetfBaseNetworkInterfaceModel(
			IIetfBaseNetworkInterfaceModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				// With no template, Speed gets a new empty analog model; the other fields keep
				// their type defaults.
				Speed = new AnalogUnitModel<System.UInt64>();
				return;
			}
		    AdminStatus = template.AdminStatus;
		    OperStatus = template.OperStatus;
		    // A null physical address is left as it was; strings are immutable, so Clone returns
		    // the same instance and no separate copy is made.
		    if (template.PhysAddress != null)
		    {
		        PhysAddress = ((template.PhysAddress != null)?((string)template.PhysAddress.Clone())as string:null);
		    }
		    // Speed is rebuilt from the template's Speed, not shared, so later changes to one
		    // model's Speed object do not reach the other.
		    Speed = new AnalogUnitModel<System.UInt64>(template.Speed);
		}
		#endregion

		#region public Properties
		/// <summary>
		/// The desired administrative state of the interface.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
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

		/// <summary>
		/// The current operation state of the interface.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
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

		/// <summary>
		/// The physical address of the interface.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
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

		/// <summary>
		/// An estimate of the current bandwidth for the interface in bits per second.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public AnalogUnitModel<System.UInt64> Speed { get; set; }
		#endregion
	}
}
