using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NodeClass Enumeration
	/// <summary>
	/// The NodeClass enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum NodeClass
	{
		/// <summary>
		/// The Unspecified value.
		/// </summary>
		[EnumMember(Value = "Unspecified_0")]
		Unspecified = 0,

		/// <summary>
		/// The Object value.
		/// </summary>
		[EnumMember(Value = "Object_1")]
		Object = 1,

		/// <summary>
		/// The Variable value.
		/// </summary>
		[EnumMember(Value = "Variable_2")]
		Variable = 2,

		/// <summary>
		/// The Method value.
		/// </summary>
		[EnumMember(Value = "Method_4")]
		Method = 4,

		/// <summary>
		/// The ObjectType value.
		/// </summary>
		[EnumMember(Value = "ObjectType_8")]
		ObjectType = 8,

		/// <summary>
		/// The VariableType value.
		/// </summary>
		[EnumMember(Value = "VariableType_16")]
		VariableType = 16,

		/// <summary>
		/// The ReferenceType value.
		/// </summary>
		[EnumMember(Value = "ReferenceType_32")]
		ReferenceType = 32,

		/// <summary>
		/// The DataType value.
		/// </summary>
		[EnumMember(Value = "DataType_64")]
		DataType = 64,

		/// <summary>
		/// The View value.
		/// </summary>
		[EnumMember(Value = "View_128")]
		View = 128
	}
	#endregion
}
