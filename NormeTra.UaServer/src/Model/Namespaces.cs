namespace NormeTra.UaServer.Model
{
	/// <summary>
	/// A class that declares constants for all Namespaces referenced by the model design.
	/// </summary>
	/// <exclude/>
	public static class Namespaces
	{
		/// <summary>
		/// The URI for the OpcUa Namespace.
		/// </summary>
		public const string OpcUa = "http://opcfoundation.org/UA/";

		/// <summary>
		/// The URI for the OpcUaXsd Namespace.
		/// </summary>
		public const string OpcUaXsd = "http://opcfoundation.org/UA/2008/02/Types.xsd";

		/// <summary>
		/// The URI for the Model Namespace.
		/// </summary>
		public const string Model = "http://normetra.com/schemas/uaserver/model";

		/// <summary>
		/// The URI for the ModelXsd Namespace.
		/// </summary>
		public const string ModelXsd = "http://normetra.com/schemas/uaserver/model/Types.xsd";
	}
}
