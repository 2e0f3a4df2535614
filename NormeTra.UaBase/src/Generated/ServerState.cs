using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ServerState Enumeration
	/// <summary>
	/// The ServerState enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum ServerState
	{
		/// <summary>
		/// The Running value.
		/// </summary>
		[EnumMember(Value = "Running_0")]
		Running = 0,

		/// <summary>
		/// The Failed value.
		/// </summary>
		[EnumMember(Value = "Failed_1")]
		Failed = 1,

		/// <summary>
		/// The NoConfiguration value.
		/// </summary>
		[EnumMember(Value = "NoConfiguration_2")]
		NoConfiguration = 2,

		/// <summary>
		/// The Suspended value.
		/// </summary>
		[EnumMember(Value = "Suspended_3")]
		Suspended = 3,

		/// <summary>
		/// The Shutdown value.
		/// </summary>
		[EnumMember(Value = "Shutdown_4")]
		Shutdown = 4,

		/// <summary>
		/// The Test value.
		/// </summary>
		[EnumMember(Value = "Test_5")]
		Test = 5,

		/// <summary>
		/// The CommunicationFault value.
		/// </summary>
		[EnumMember(Value = "CommunicationFault_6")]
		CommunicationFault = 6,

		/// <summary>
		/// The Unknown value.
		/// </summary>
		[EnumMember(Value = "Unknown_7")]
		Unknown = 7
	}
	#endregion
}
