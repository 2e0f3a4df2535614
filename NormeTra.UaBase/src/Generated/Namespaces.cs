namespace NormeTra.UaBase
{
	/// <summary>
	/// The URIs of the namespaces that the OPC UA specification defines and the SDK's files name.
	/// </summary>
	public static class Namespaces
	{
		/// <summary>
		/// The URI of the OPC UA namespace (namespace index 0).
		/// </summary>
		public const string OpcUa = "http://opcfoundation.org/UA/";

		/// <summary>
		/// The URI of the XML schema namespace of the OPC UA types.
		/// </summary>
		public const string OpcUaXsd = "http://opcfoundation.org/UA/2008/02/Types.xsd";

		/// <summary>
		/// The namespace that the data contracts and encodings of the OPC UA types use (the same XML schema namespace).
		/// </summary>
		public const string OpcUaTypes = OpcUaXsd;

		/// <summary>
		/// The namespace of the OPC UA node types (the same XML schema namespace).
		/// </summary>
		public const string UaTypes = OpcUaXsd;
	}
}
