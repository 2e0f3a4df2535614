#region Using Directives


using NormeTra.UaBase;

#endregion

namespace NormeTra.UaBase
{
	#region VariableTypes Class

	/// <summary>
	/// A set of constants for the identifiers of the variable types.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
	public static class VariableTypes
	{
		#region Public Constants

		/// <summary>
		/// The identifier for the BaseVariableType variable type.
		/// </summary>
		public const uint BaseVariableType = 62;

		/// <summary>
		/// The identifier for the BaseDataVariableType variable type.
		/// </summary>
		public const uint BaseDataVariableType = 63;

		/// <summary>
		/// The identifier for the PropertyType variable type.
		/// </summary>
		public const uint PropertyType = 68;

		/// <summary>
		/// The identifier for the DataTypeDescriptionType variable type.
		/// </summary>
		public const uint DataTypeDescriptionType = 69;

		/// <summary>
		/// The identifier for the DataTypeDictionaryType variable type.
		/// </summary>
		public const uint DataTypeDictionaryType = 72;

		/// <summary>
		/// The identifier for the ServerVendorCapabilityType variable type.
		/// </summary>
		public const uint ServerVendorCapabilityType = 2137;

		/// <summary>
		/// The identifier for the ServerStatusType variable type.
		/// </summary>
		public const uint ServerStatusType = 2138;

		/// <summary>
		/// The identifier for the BuildInfoType variable type.
		/// </summary>
		public const uint BuildInfoType = 3051;

		/// <summary>
		/// The identifier for the ServerDiagnosticsSummaryType variable type.
		/// </summary>
		public const uint ServerDiagnosticsSummaryType = 2150;

		/// <summary>
		/// The identifier for the SamplingIntervalDiagnosticsArrayType variable type.
		/// </summary>
		public const uint SamplingIntervalDiagnosticsArrayType = 2164;

		/// <summary>
		/// The identifier for the SamplingIntervalDiagnosticsType variable type.
		/// </summary>
		public const uint SamplingIntervalDiagnosticsType = 2165;

		/// <summary>
		/// The identifier for the SubscriptionDiagnosticsArrayType variable type.
		/// </summary>
		public const uint SubscriptionDiagnosticsArrayType = 2171;

		/// <summary>
		/// The identifier for the SubscriptionDiagnosticsType variable type.
		/// </summary>
		public const uint SubscriptionDiagnosticsType = 2172;

		/// <summary>
		/// The identifier for the SessionDiagnosticsArrayType variable type.
		/// </summary>
		public const uint SessionDiagnosticsArrayType = 2196;

		/// <summary>
		/// The identifier for the SessionDiagnosticsVariableType variable type.
		/// </summary>
		public const uint SessionDiagnosticsVariableType = 2197;

		/// <summary>
		/// The identifier for the SessionSecurityDiagnosticsArrayType variable type.
		/// </summary>
		public const uint SessionSecurityDiagnosticsArrayType = 2243;

		/// <summary>
		/// The identifier for the SessionSecurityDiagnosticsType variable type.
		/// </summary>
		public const uint SessionSecurityDiagnosticsType = 2244;

		/// <summary>
		/// The identifier for the OptionSetType variable type.
		/// </summary>
		public const uint OptionSetType = 11487;

		/// <summary>
		/// The identifier for the SelectionListType variable type.
		/// </summary>
		public const uint SelectionListType = 16309;

		/// <summary>
		/// The identifier for the AudioVariableType variable type.
		/// </summary>
		public const uint AudioVariableType = 17986;

		/// <summary>
		/// The identifier for the StateVariableType variable type.
		/// </summary>
		public const uint StateVariableType = 2755;

		/// <summary>
		/// The identifier for the TransitionVariableType variable type.
		/// </summary>
		public const uint TransitionVariableType = 2762;

		/// <summary>
		/// The identifier for the FiniteStateVariableType variable type.
		/// </summary>
		public const uint FiniteStateVariableType = 2760;

		/// <summary>
		/// The identifier for the FiniteTransitionVariableType variable type.
		/// </summary>
		public const uint FiniteTransitionVariableType = 2767;

		/// <summary>
		/// The identifier for the GuardVariableType variable type.
		/// </summary>
		public const uint GuardVariableType = 15113;

		/// <summary>
		/// The identifier for the ExpressionGuardVariableType variable type.
		/// </summary>
		public const uint ExpressionGuardVariableType = 15128;

		/// <summary>
		/// The identifier for the ElseGuardVariableType variable type.
		/// </summary>
		public const uint ElseGuardVariableType = 15317;

		/// <summary>
		/// The identifier for the RationalNumberType variable type.
		/// </summary>
		public const uint RationalNumberType = 17709;

		/// <summary>
		/// The identifier for the VectorType variable type.
		/// </summary>
		public const uint VectorType = 17714;

		/// <summary>
		/// The identifier for the ThreeDVectorType variable type.
		/// </summary>
		public const uint ThreeDVectorType = 17716;

		/// <summary>
		/// The identifier for the CartesianCoordinatesType variable type.
		/// </summary>
		public const uint CartesianCoordinatesType = 18772;

		/// <summary>
		/// The identifier for the ThreeDCartesianCoordinatesType variable type.
		/// </summary>
		public const uint ThreeDCartesianCoordinatesType = 18774;

		/// <summary>
		/// The identifier for the OrientationType variable type.
		/// </summary>
		public const uint OrientationType = 18779;

		/// <summary>
		/// The identifier for the ThreeDOrientationType variable type.
		/// </summary>
		public const uint ThreeDOrientationType = 18781;

		/// <summary>
		/// The identifier for the FrameType variable type.
		/// </summary>
		public const uint FrameType = 18786;

		/// <summary>
		/// The identifier for the ThreeDFrameType variable type.
		/// </summary>
		public const uint ThreeDFrameType = 18791;

		/// <summary>
		/// The identifier for the BitFieldType variable type.
		/// </summary>
		public const uint BitFieldType = 32431;

		/// <summary>
		/// The identifier for the DataItemType variable type.
		/// </summary>
		public const uint DataItemType = 2365;

		/// <summary>
		/// The identifier for the BaseAnalogType variable type.
		/// </summary>
		public const uint BaseAnalogType = 15318;

		/// <summary>
		/// The identifier for the AnalogItemType variable type.
		/// </summary>
		public const uint AnalogItemType = 2368;

		/// <summary>
		/// The identifier for the AnalogUnitType variable type.
		/// </summary>
		public const uint AnalogUnitType = 17497;

		/// <summary>
		/// The identifier for the AnalogUnitRangeType variable type.
		/// </summary>
		public const uint AnalogUnitRangeType = 17570;

		/// <summary>
		/// The identifier for the DiscreteItemType variable type.
		/// </summary>
		public const uint DiscreteItemType = 2372;

		/// <summary>
		/// The identifier for the TwoStateDiscreteType variable type.
		/// </summary>
		public const uint TwoStateDiscreteType = 2373;

		/// <summary>
		/// The identifier for the MultiStateDiscreteType variable type.
		/// </summary>
		public const uint MultiStateDiscreteType = 2376;

		/// <summary>
		/// The identifier for the MultiStateValueDiscreteType variable type.
		/// </summary>
		public const uint MultiStateValueDiscreteType = 11238;

		/// <summary>
		/// The identifier for the ArrayItemType variable type.
		/// </summary>
		public const uint ArrayItemType = 12021;

		/// <summary>
		/// The identifier for the YArrayItemType variable type.
		/// </summary>
		public const uint YArrayItemType = 12029;

		/// <summary>
		/// The identifier for the XYArrayItemType variable type.
		/// </summary>
		public const uint XYArrayItemType = 12038;

		/// <summary>
		/// The identifier for the ImageItemType variable type.
		/// </summary>
		public const uint ImageItemType = 12047;

		/// <summary>
		/// The identifier for the CubeItemType variable type.
		/// </summary>
		public const uint CubeItemType = 12057;

		/// <summary>
		/// The identifier for the NDimensionArrayItemType variable type.
		/// </summary>
		public const uint NDimensionArrayItemType = 12068;

		/// <summary>
		/// The identifier for the TwoStateVariableType variable type.
		/// </summary>
		public const uint TwoStateVariableType = 8995;

		/// <summary>
		/// The identifier for the ConditionVariableType variable type.
		/// </summary>
		public const uint ConditionVariableType = 9002;

		/// <summary>
		/// The identifier for the AlarmRateVariableType variable type.
		/// </summary>
		public const uint AlarmRateVariableType = 17277;

		/// <summary>
		/// The identifier for the AlarmStateVariableType variable type.
		/// </summary>
		public const uint AlarmStateVariableType = 32244;

		/// <summary>
		/// The identifier for the ProgramDiagnosticType variable type.
		/// </summary>
		public const uint ProgramDiagnosticType = 2380;

		/// <summary>
		/// The identifier for the ProgramDiagnostic2Type variable type.
		/// </summary>
		public const uint ProgramDiagnostic2Type = 15383;

		/// <summary>
		/// The identifier for the PubSubDiagnosticsCounterType variable type.
		/// </summary>
		public const uint PubSubDiagnosticsCounterType = 19725;

		/// <summary>
		/// The identifier for the MultiStateDictionaryEntryDiscreteBaseType variable type.
		/// </summary>
		public const uint MultiStateDictionaryEntryDiscreteBaseType = 19077;

		/// <summary>
		/// The identifier for the MultiStateDictionaryEntryDiscreteType variable type.
		/// </summary>
		public const uint MultiStateDictionaryEntryDiscreteType = 19084;

		/// <summary>
		/// The identifier for the ReferenceDescriptionVariableType variable type.
		/// </summary>
		public const uint ReferenceDescriptionVariableType = 32657;

		#endregion
	}

	#endregion
}
