using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TimestampsToReturn Enumeration
	/// <summary>
	/// The TimestampsToReturn enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum TimestampsToReturn
	{
		/// <summary>
		/// The Source value.
		/// </summary>
		[EnumMember(Value = "Source_0")]
		Source = 0,

		/// <summary>
		/// The Server value.
		/// </summary>
		[EnumMember(Value = "Server_1")]
		Server = 1,

		/// <summary>
		/// The Both value.
		/// </summary>
		[EnumMember(Value = "Both_2")]
		Both = 2,

		/// <summary>
		/// The Neither value.
		/// </summary>
		[EnumMember(Value = "Neither_3")]
		Neither = 3,

		/// <summary>
		/// The Invalid value.
		/// </summary>
		[EnumMember(Value = "Invalid_4")]
		Invalid = 4
	}
	#endregion
}
