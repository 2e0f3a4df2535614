/*
 * Describes a stream reservation class by a byte identifier, a byte priority and a ushort VLAN id
 * on a BaseInterfaceModel. The template constructor assigns all three by value, and an instance
 * built without a template leaves them at zero.
 */
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// A stream reservation class.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=24169, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class ISrClassModel : BaseInterfaceModel
	{
		private byte m_Id;

		private byte m_Priority;

		private ushort m_Vid;

		#region public constructors 
		public ISrClassModel () : 
			this((ISrClassModel)null, (DummyArgument)null)
		{
		}

		public ISrClassModel(
			ISrClassModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		    // The values are copied through the properties rather than the fields, so each copied
		    // value goes through SetField like any later write.
		    Id = template.Id;
		    Priority = template.Priority;
		    Vid = template.Vid;
		}
		#endregion

		#region public Properties
		/// <summary>
		/// The class identifier.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public byte Id
		{
		    get
		    {
		        return m_Id;
		    } 
		    
		    set
		    {
		        SetField(ref m_Id, value, "Id");
		    }
		}

		/// <summary>
		/// The priority of the stream reservation.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public byte Priority
		{
		    get
		    {
		        return m_Priority;
		    } 
		    
		    set
		    {
		        SetField(ref m_Priority, value, "Priority");
		    }
		}

		/// <summary>
		/// The VLAN id to use.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public ushort Vid
		{
		    get
		    {
		        return m_Vid;
		    } 
		    
		    set
		    {
		        // The ushort type is the only bound on Vid here, 0 through 65535.
		        SetField(ref m_Vid, value, "Vid");
		    }
		}
		#endregion
	}
}
