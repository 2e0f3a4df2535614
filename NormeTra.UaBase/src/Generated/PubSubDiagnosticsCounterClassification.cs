using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PubSubDiagnosticsCounterClassification Enumeration
	/// <summary>
	/// The PubSubDiagnosticsCounterClassification enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum PubSubDiagnosticsCounterClassification
	{
		/// <summary>
		/// The Information value.
		/// </summary>
		[EnumMember(Value = "Information_0")]
		Information = 0,

		/// <summary>
		/// The Error value.
		/// </summary>
		[EnumMember(Value = "Error_1")]
		Error = 1
	}
	#endregion
}
