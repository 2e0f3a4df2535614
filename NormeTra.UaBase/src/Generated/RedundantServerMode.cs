using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RedundantServerMode Enumeration
	/// <summary>
	/// The RedundantServerMode enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum RedundantServerMode
	{
		/// <summary>
		/// The PrimaryWithBackup value.
		/// </summary>
		[EnumMember(Value = "PrimaryWithBackup_0")]
		PrimaryWithBackup = 0,

		/// <summary>
		/// The PrimaryOnly value.
		/// </summary>
		[EnumMember(Value = "PrimaryOnly_1")]
		PrimaryOnly = 1,

		/// <summary>
		/// The BackupReady value.
		/// </summary>
		[EnumMember(Value = "BackupReady_2")]
		BackupReady = 2,

		/// <summary>
		/// The BackupNotReady value.
		/// </summary>
		[EnumMember(Value = "BackupNotReady_3")]
		BackupNotReady = 3
	}
	#endregion
}
