using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region InterfaceAdminStatus Enumeration
	/// <summary>
	/// The InterfaceAdminStatus enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum InterfaceAdminStatus
	{
		/// <summary>
		/// The Up value.
		/// </summary>
		[EnumMember(Value = "Up_0")]
		Up = 0,

		/// <summary>
		/// The Down value.
		/// </summary>
		[EnumMember(Value = "Down_1")]
		Down = 1,

		/// <summary>
		/// The Testing value.
		/// </summary>
		[EnumMember(Value = "Testing_2")]
		Testing = 2
	}
	#endregion
}
