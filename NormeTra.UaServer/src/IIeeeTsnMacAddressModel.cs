/*
 * Holds the destination and source MAC addresses of an interface as byte arrays on a
 * BaseInterfaceModel. The template constructor clones each array, so the new object does not share
 * buffers with its template.
 */
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Provides the MAC addresses for a TSN network interface.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=24199, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class IIeeeTsnMacAddressModel : BaseInterfaceModel
	{
		private byte[] m_DestinationAddress;

		private byte[] m_SourceAddress;

		#region public constructors 
		public IIeeeTsnMacAddressModel () : 
			this((IIeeeTsnMacAddressModel)null, (DummyArgument)null)
		{
		}

		public IIeeeTsnMacAddressModel(
			IIeeeTsnMacAddressModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		    // Array.Clone makes a shallow copy, so later writes into the template's bytes do not
		    // reach this object; a null address is assigned as null.
		    DestinationAddress = ((template.DestinationAddress != null)?((byte[])template.DestinationAddress.Clone()):null);
		    // Unlike the DestinationAddress setter, the SourceAddress setter is not called at all
		    // when the template has no source address, so the field keeps its default null.
		    if (template.SourceAddress != null)
		    {
		        SourceAddress = ((template.SourceAddress != null)?((byte[])template.SourceAddress.Clone()):null);
		    }
		}
		#endregion

		#region public Properties
		/// <summary>
		/// The destination MAC address.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public byte[] DestinationAddress
		{
		    get
		    {
		        return m_DestinationAddress;
		    } 
		    
		    set
		    {
		        SetField(ref m_DestinationAddress, value, "DestinationAddress");
		    }
		}

		/// <summary>
		/// The source MAC address.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public byte[] SourceAddress
		{
		    get
		    {
		        return m_SourceAddress;
		    } 
		    
		    set
		    {
		        SetField(ref m_SourceAddress, value, "SourceAddress");
		    }
		}
		#endregion
	}
}
