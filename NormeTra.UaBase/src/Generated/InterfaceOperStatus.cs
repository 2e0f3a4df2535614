using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region InterfaceOperStatus Enumeration
	/// <summary>
	/// The InterfaceOperStatus enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum InterfaceOperStatus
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
		Testing = 2,

		/// <summary>
		/// The Unknown value.
		/// </summary>
		[EnumMember(Value = "Unknown_3")]
		Unknown = 3,

		/// <summary>
		/// The Dormant value.
		/// </summary>
		[EnumMember(Value = "Dormant_4")]
		Dormant = 4,

		/// <summary>
		/// The NotPresent value.
		/// </summary>
		[EnumMember(Value = "NotPresent_5")]
		NotPresent = 5,

		/// <summary>
		/// The LowerLayerDown value.
		/// </summary>
		[EnumMember(Value = "LowerLayerDown_6")]
		LowerLayerDown = 6
	}
	#endregion
}
