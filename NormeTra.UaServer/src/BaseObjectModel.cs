using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Stores an instance of a BaseObjectType.
	/// </summary>
	[UaTypeDefinition(NodeId = 58, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class BaseObjectModel : ModelControllerBase
	{
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public BaseObjectModel() : this((BaseObjectModel)null)
		{
		}

		/// <summary>
		/// Initializes the object by copying the values of a template.
		/// </summary>
		public BaseObjectModel(BaseObjectModel template, DummyArgument dummy = null)
		{
		}
	}
}
