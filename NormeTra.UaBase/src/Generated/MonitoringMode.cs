using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MonitoringMode Enumeration
	/// <summary>
	/// The MonitoringMode enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum MonitoringMode
	{
		/// <summary>
		/// The Disabled value.
		/// </summary>
		[EnumMember(Value = "Disabled_0")]
		Disabled = 0,

		/// <summary>
		/// The Sampling value.
		/// </summary>
		[EnumMember(Value = "Sampling_1")]
		Sampling = 1,

		/// <summary>
		/// The Reporting value.
		/// </summary>
		[EnumMember(Value = "Reporting_2")]
		Reporting = 2
	}
	#endregion
}
