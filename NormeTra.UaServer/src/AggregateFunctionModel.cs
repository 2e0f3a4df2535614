using NormeTra.UaBase;

namespace NormeTra.UaServer
{
	/// <summary>
	/// Stores an instance of a AggregateFunctionType.
	/// </summary>
	[UaTypeDefinition(NodeId = 2340, NamespaceUri = "http://opcfoundation.org/UA/")]
	public class AggregateFunctionModel : BaseObjectModel
	{
		/// <summary>
		/// Initializes the object with default values.
		/// </summary>
		public AggregateFunctionModel() : this((AggregateFunctionModel)null)
		{
		}

		/// <summary>
		/// Initializes the object by copying the values of a template.
		/// </summary>
		public AggregateFunctionModel(AggregateFunctionModel template, DummyArgument dummy = null) : base(template)
		{
		}
	}
}
