/*
 * Describes one priority mapping entry: a mapping URI, a label, and optional DSCP and PCP priority
 * values. The template constructor copies the two strings every time and each nullable value only
 * when the template has one. A copy therefore ends up with the same mix of present and absent
 * priorities as its template.
 */
using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// The priority a signal applies to a specific mapping enumeration type.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=24205, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class IPriorityMappingEntryModel : BaseInterfaceModel
	{
		private string m_MappingUri;

		private string m_PriorityLabel;

		/// <summary>
		/// Null means no DSCP value; the nullable uint keeps absence distinct from zero.
		/// </summary>
		private uint? m_PriorityValue_DSCP;

		/// <summary>
		/// The field is a nullable byte, so null means no PCP value and any value present lies in 0
		/// through 255.
		/// </summary>
		private byte? m_PriorityValue_PCP;

		#region public constructors 
		public IPriorityMappingEntryModel () : 
			this((IPriorityMappingEntryModel)null, (DummyArgument)null)
		{
		}

		public IPriorityMappingEntryModel(
			IPriorityMappingEntryModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		    // string.Clone returns the same string instance, so both objects refer to one
		    // immutable string.
		    MappingUri = ((template.MappingUri != null)?((string)template.MappingUri.Clone())as string:null);
		    PriorityLabel = ((template.PriorityLabel != null)?((string)template.PriorityLabel.Clone())as string:null);
		    // Example: a template with PriorityValue_DSCP 10 and PriorityValue_PCP null yields a
		    // copy with DSCP 10, while the PCP setter is never called and its field stays null.
		    if (template.PriorityValue_DSCP != null)
		    {
		        PriorityValue_DSCP = template.PriorityValue_DSCP;
		    }
		    if (template.PriorityValue_PCP != null)
		    {
		        PriorityValue_PCP = template.PriorityValue_PCP;
		    }
		}
		#endregion

		#region public Properties
		/// <summary>
		/// The URI for the mapping.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public string MappingUri
		{
		    get
		    {
		        return m_MappingUri;
		    } 
		    
		    set
		    {
		        SetField(ref m_MappingUri, value, "MappingUri");
		    }
		}

		/// <summary>
		/// The description of the priority.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public string PriorityLabel
		{
		    get
		    {
		        return m_PriorityLabel;
		    } 
		    
		    set
		    {
		        SetField(ref m_PriorityLabel, value, "PriorityLabel");
		    }
		}

		/// <summary>
		/// The priority value for DSCP.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public uint? PriorityValue_DSCP
		{
		    get
		    {
		        return m_PriorityValue_DSCP;
		    } 
		    
		    set
		    {
		        SetField(ref m_PriorityValue_DSCP, value, "PriorityValue_DSCP");
		    }
		}

		/// <summary>
		/// The priority value for PCP.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public byte? PriorityValue_PCP
		{
		    get
		    {
		        return m_PriorityValue_PCP;
		    } 
		    
		    set
		    {
		        SetField(ref m_PriorityValue_PCP, value, "PriorityValue_PCP");
		    }
		}
		#endregion
	}
}
