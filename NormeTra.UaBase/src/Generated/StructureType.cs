using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region StructureType Enumeration
	/// <summary>
	/// The StructureType enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum StructureType
	{
		/// <summary>
		/// The Structure value.
		/// </summary>
		[EnumMember(Value = "Structure_0")]
		Structure = 0,

		/// <summary>
		/// The StructureWithOptionalFields value.
		/// </summary>
		[EnumMember(Value = "StructureWithOptionalFields_1")]
		StructureWithOptionalFields = 1,

		/// <summary>
		/// The Union value.
		/// </summary>
		[EnumMember(Value = "Union_2")]
		Union = 2,

		/// <summary>
		/// The StructureWithSubtypedValues value.
		/// </summary>
		[EnumMember(Value = "StructureWithSubtypedValues_3")]
		StructureWithSubtypedValues = 3,

		/// <summary>
		/// The UnionWithSubtypedValues value.
		/// </summary>
		[EnumMember(Value = "UnionWithSubtypedValues_4")]
		UnionWithSubtypedValues = 4
	}
	#endregion
}
