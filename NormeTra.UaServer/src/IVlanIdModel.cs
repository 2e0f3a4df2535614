/*
 * Carries one ushort VLAN id on a BaseInterfaceModel, copied by value from a template; without a
 * template it starts at zero.
 */
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Base interface for supporting VLAN ids.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=25218, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class IVlanIdModel : BaseInterfaceModel
	{
		private ushort m_VlanId;

		#region public constructors 
		public IVlanIdModel () : 
			this((IVlanIdModel)null, (DummyArgument)null)
		{
		}

		public IVlanIdModel(
			IVlanIdModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		    // The template's VlanId is copied even when it is zero, since a ushort has no unset
		    // state.
		    VlanId = template.VlanId;
		}
		#endregion

		#region public Properties
		/// <summary>
		/// The 12-bit VLAN id to use.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public ushort VlanId
		{
		    get
		    {
		        return m_VlanId;
		    } 
		    
		    set
		    {
		        SetField(ref m_VlanId, value, "VlanId");
		    }
		}
		#endregion
	}
}
