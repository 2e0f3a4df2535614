using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DiagnosticsMasks Enumeration
	/// <summary>
	/// The bits of the ReturnDiagnostics field of a request header, which select the diagnostics that a server returns.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	[Flags]
	public enum DiagnosticsMasks
	{
		/// <summary>
		/// No diagnostics are returned.
		/// </summary>
		[EnumMember]
		None = 0,

		/// <summary>
		/// The symbolic id of the service result.
		/// </summary>
		[EnumMember]
		ServiceSymbolicId = 1,

		/// <summary>
		/// The localized text of the service result.
		/// </summary>
		[EnumMember]
		ServiceLocalizedText = 2,

		/// <summary>
		/// The additional info of the service result.
		/// </summary>
		[EnumMember]
		ServiceAdditionalInfo = 4,

		/// <summary>
		/// The inner status code of the service result.
		/// </summary>
		[EnumMember]
		ServiceInnerStatusCode = 8,

		/// <summary>
		/// The inner diagnostics of the service result.
		/// </summary>
		[EnumMember]
		ServiceInnerDiagnostics = 16,

		/// <summary>
		/// The symbolic id and the localized text of the service result.
		/// </summary>
		[EnumMember]
		ServiceSymbolicIdAndText = 3,

		/// <summary>
		/// All service level diagnostics except the inner status code and inner diagnostics.
		/// </summary>
		[EnumMember]
		ServiceNoInnerStatus = 7,

		/// <summary>
		/// All service level diagnostics.
		/// </summary>
		[EnumMember]
		ServiceAll = 31,

		/// <summary>
		/// The symbolic id of each operation result.
		/// </summary>
		[EnumMember]
		OperationSymbolicId = 32,

		/// <summary>
		/// The localized text of each operation result.
		/// </summary>
		[EnumMember]
		OperationLocalizedText = 64,

		/// <summary>
		/// The additional info of each operation result.
		/// </summary>
		[EnumMember]
		OperationAdditionalInfo = 128,

		/// <summary>
		/// The inner status code of each operation result.
		/// </summary>
		[EnumMember]
		OperationInnerStatusCode = 256,

		/// <summary>
		/// The inner diagnostics of each operation result.
		/// </summary>
		[EnumMember]
		OperationInnerDiagnostics = 512,

		/// <summary>
		/// The symbolic id and the localized text of each operation result.
		/// </summary>
		[EnumMember]
		OperationSymbolicIdAndText = 96,

		/// <summary>
		/// All operation level diagnostics.
		/// </summary>
		[EnumMember]
		OperationAll = 992,

		/// <summary>
		/// The symbolic ids and localized texts at the service and the operation level.
		/// </summary>
		[EnumMember]
		SymbolicIdAndText = 99,

		/// <summary>
		/// All diagnostics.
		/// </summary>
		[EnumMember]
		All = 1023
	}
	#endregion
}
