using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PerformUpdateType Enumeration
	/// <summary>
	/// The PerformUpdateType enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum PerformUpdateType
	{
		/// <summary>
		/// The Insert value.
		/// </summary>
		[EnumMember(Value = "Insert_1")]
		Insert = 1,

		/// <summary>
		/// The Replace value.
		/// </summary>
		[EnumMember(Value = "Replace_2")]
		Replace = 2,

		/// <summary>
		/// The Update value.
		/// </summary>
		[EnumMember(Value = "Update_3")]
		Update = 3,

		/// <summary>
		/// The Remove value.
		/// </summary>
		[EnumMember(Value = "Remove_4")]
		Remove = 4
	}
	#endregion
}
