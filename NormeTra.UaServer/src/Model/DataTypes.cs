namespace NormeTra.UaServer.Model
{
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;
	using NormeTra.UaBase;

	/// <summary>
	/// The TraceLevel EnumValueType.
	/// </summary>
	[DataContract(Namespace = "http://normetra.com/schemas/uaserver/model/Types.xsd")]
	public enum TraceLevel
	{
		/// <summary>
		/// The None.
		/// </summary>
		[EnumMember(Value = "None_0")]
		None = 0,

		/// <summary>
		/// The Error.
		/// </summary>
		[EnumMember(Value = "Error_1")]
		Error = 1,

		/// <summary>
		/// The Warning.
		/// </summary>
		[EnumMember(Value = "Warning_2")]
		Warning = 2,

		/// <summary>
		/// The System.
		/// </summary>
		[EnumMember(Value = "System_3")]
		System = 3,

		/// <summary>
		/// The Info.
		/// </summary>
		[EnumMember(Value = "Info_4")]
		Info = 4,

		/// <summary>
		/// The InterfaceCall.
		/// </summary>
		[EnumMember(Value = "InterfaceCall_5")]
		InterfaceCall = 5,

		/// <summary>
		/// The Constructor.
		/// </summary>
		[EnumMember(Value = "Constructor_6")]
		Constructor = 6,

		/// <summary>
		/// The ProgramFlow.
		/// </summary>
		[EnumMember(Value = "ProgramFlow_7")]
		ProgramFlow = 7,

		/// <summary>
		/// The Data.
		/// </summary>
		[EnumMember(Value = "Data_8")]
		Data = 8
	}

	/// <summary>
	/// A class that declares constants for all DataTypes in the Design.
	/// </summary>
	[GeneratedCode("UaModeler", "1.6.8")]
	public static class DataTypes
	{
		/// <summary>
		/// The identifier for the TraceLevel DataType.
		/// </summary>
		public const uint TraceLevel = 3002;
	}
}
