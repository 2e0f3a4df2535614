/*
 * Holds a VLAN priority code point and a VLAN id for an interface on a BaseInterfaceModel. Both
 * are value types, so the template constructor copies them by assignment, and an object built
 * without a template starts with both at zero.
 */
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Provides the VLAN identifier and the priority code point for a TSN network interface.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=24202, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class IIeeeTsnVlanTagModel : BaseInterfaceModel
	{
		private byte m_PriorityCodePoint;

		private ushort m_VlanId;

		#region public constructors 
		public IIeeeTsnVlanTagModel () : 
			this((IIeeeTsnVlanTagModel)null, (DummyArgument)null)
		{
		}

		public IIeeeTsnVlanTagModel(
			IIeeeTsnVlanTagModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		    // Both values are always copied, even when zero, because value types have no null
		    // state to test.
		    PriorityCodePoint = template.PriorityCodePoint;
		    VlanId = template.VlanId;
		}
		#endregion

		#region public Properties
		/// <summary>
		/// The VLAN priority code point.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public byte PriorityCodePoint
		{
		    get
		    {
		        return m_PriorityCodePoint;
		    } 
		    
		    set
		    {
		        // The byte type alone bounds the stored value to 0 through 255.
		        SetField(ref m_PriorityCodePoint, value, "PriorityCodePoint");
		    }
		}

		/// <summary>
		/// The VLAN id.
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
