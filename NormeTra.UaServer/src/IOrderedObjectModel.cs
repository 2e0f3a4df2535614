using System.Xml.Serialization;
using NormeTra.UaBase;
using NormeTra.UaServer;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Specifies the order of this object within an ordered list or array.
	/// </summary>
	[UaTypeDefinitionAttribute(NodeId=23513, 
	    NamespaceUri="http://opcfoundation.org/UA/")]
	public class IOrderedObjectModel : BaseInterfaceModel
	{
		/// <summary>
		/// Typed as object, so any value type or null can be stored; SetField receives it boxed.
		/// </summary>
		private object m_NumberInList;

		#region public constructors 
		public IOrderedObjectModel () : 
			this((IOrderedObjectModel)null, (DummyArgument)null)
		{
		}

		public IOrderedObjectModel(
			IOrderedObjectModel template, 
			DummyArgument dummy = null) : base(template, null)
		{
			if (template == null)
			{
				return;
			}
		    // Only the reference is copied; a mutable object stored here is shared between this
		    // model and its template.
		    NumberInList = template.NumberInList;
		}
		#endregion

		#region public Properties
		/// <summary>
		/// The order of this object in a list or array.
		/// </summary>
		[UaInstanceDeclarationAttribute(NamespaceUri="http://opcfoundation.org/UA/")]
		public object NumberInList
		{
		    get
		    {
		        return m_NumberInList;
		    } 
		    
		    set
		    {
		        SetField(ref m_NumberInList, value, "NumberInList");
		    }
		}
		#endregion
	}
}
