using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryUpdateType Enumeration
	/// <summary>
	/// The HistoryUpdateType enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum HistoryUpdateType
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
		/// The Delete value.
		/// </summary>
		[EnumMember(Value = "Delete_4")]
		Delete = 4
	}
	#endregion
}
