using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ModelChangeStructureVerbMask Enumeration
	/// <summary>
	/// The ModelChangeStructureVerbMask enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum ModelChangeStructureVerbMask
	{
		/// <summary>
		/// The NodeAdded value.
		/// </summary>
		[EnumMember(Value = "NodeAdded_1")]
		NodeAdded = 1,

		/// <summary>
		/// The NodeDeleted value.
		/// </summary>
		[EnumMember(Value = "NodeDeleted_2")]
		NodeDeleted = 2,

		/// <summary>
		/// The ReferenceAdded value.
		/// </summary>
		[EnumMember(Value = "ReferenceAdded_4")]
		ReferenceAdded = 4,

		/// <summary>
		/// The ReferenceDeleted value.
		/// </summary>
		[EnumMember(Value = "ReferenceDeleted_8")]
		ReferenceDeleted = 8,

		/// <summary>
		/// The DataTypeChanged value.
		/// </summary>
		[EnumMember(Value = "DataTypeChanged_16")]
		DataTypeChanged = 16
	}
	#endregion
}
