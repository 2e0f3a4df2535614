using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Provides a set of parameters for a TSN time aware talker.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=24191, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class IIeeeTsnInterfaceConfigurationTalkerModel : 
		IIeeeTsnInterfaceConfigurationModel
	{
		/// <summary>
		/// Null means the offset was never set; the template constructor copies it only when the
		/// template has a value, so a null leaves the default unchanged.
		/// </summary>
		private uint? m_TimeAwareOffset;

		#region public constructors 
		public IIeeeTsnInterfaceConfigurationTalkerModel () : 
			this((IIeeeTsnInterfaceConfigurationTalkerModel)null, (DummyArgument)null)
		{
		}

		/// <summary>
		/// The template is copied field by field after the base constructor has copied the
		/// inherited members; a null template leaves every field at its default.
		/// </summary>
		public IIeeeTsnInterfaceConfigurationTalkerModel(
			IIeeeTsnInterfaceConfigurationTalkerModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		    // A null offset is skipped, not copied, so SetField is never called with null from
		    // here.
		    if (template.TimeAwareOffset != null)
		    {
		        TimeAwareOffset = template.TimeAwareOffset;
		    }
		}
		#endregion

		#region public Properties
		/// <summary>
		/// The number of nanoseconds before the Qbv start before packets are released by the talker.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public uint? TimeAwareOffset
		{
		    get
		    {
		        return m_TimeAwareOffset;
		    } 
		    
		    set
		    {
		        SetField(ref m_TimeAwareOffset, value, "TimeAwareOffset");
		    }
		}
		#endregion
	}
}
