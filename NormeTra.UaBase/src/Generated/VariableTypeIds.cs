namespace NormeTra.UaBase;

/// <summary>
/// The NodeIds of the VariableType nodes that the OPC UA specification defines in namespace 0.
/// </summary>
public static class VariableTypeIds
{
    /// <summary>
    /// These are the numeric identifiers of standard VariableType nodes in namespace 0, fixed by
    /// the OPC UA specification. Editing a value makes this library disagree with every other
    /// server and client. The entries are kept in ascending numeric order, and gaps between numbers
    /// are expected because the other identifiers belong to other node classes.
    /// </summary>
    public static readonly NodeId BaseVariableType = new NodeId(62u);
    /// <summary>
    /// The u suffix makes each literal a uint, so the numeric identifier form is used.
    /// </summary>
    public static readonly NodeId BaseDataVariableType = new NodeId(63u);
    public static readonly NodeId PropertyType = new NodeId(68u);
    public static readonly NodeId DataTypeDescriptionType = new NodeId(69u);
    public static readonly NodeId DataTypeDictionaryType = new NodeId(72u);
    public static readonly NodeId ServerVendorCapabilityType = new NodeId(2137u);
    public static readonly NodeId ServerStatusType = new NodeId(2138u);
    public static readonly NodeId ServerDiagnosticsSummaryType = new NodeId(2150u);
    public static readonly NodeId SamplingIntervalDiagnosticsArrayType = new NodeId(2164u);
    public static readonly NodeId SamplingIntervalDiagnosticsType = new NodeId(2165u);
    public static readonly NodeId SubscriptionDiagnosticsArrayType = new NodeId(2171u);
    public static readonly NodeId SubscriptionDiagnosticsType = new NodeId(2172u);
    public static readonly NodeId SessionDiagnosticsArrayType = new NodeId(2196u);
    public static readonly NodeId SessionDiagnosticsVariableType = new NodeId(2197u);
    public static readonly NodeId SessionSecurityDiagnosticsArrayType = new NodeId(2243u);
    public static readonly NodeId SessionSecurityDiagnosticsType = new NodeId(2244u);
    public static readonly NodeId DataItemType = new NodeId(2365u);
    public static readonly NodeId AnalogItemType = new NodeId(2368u);
    public static readonly NodeId DiscreteItemType = new NodeId(2372u);
    public static readonly NodeId TwoStateDiscreteType = new NodeId(2373u);
    public static readonly NodeId MultiStateDiscreteType = new NodeId(2376u);
    public static readonly NodeId ProgramDiagnosticType = new NodeId(2380u);
    public static readonly NodeId StateVariableType = new NodeId(2755u);
    public static readonly NodeId FiniteStateVariableType = new NodeId(2760u);
    public static readonly NodeId TransitionVariableType = new NodeId(2762u);
    public static readonly NodeId FiniteTransitionVariableType = new NodeId(2767u);
    public static readonly NodeId BuildInfoType = new NodeId(3051u);
    /// <summary>
    /// Keep any new entries in ascending numeric order so that duplicate identifiers stand out when
    /// the list is edited.
    /// </summary>
    public static readonly NodeId TwoStateVariableType = new NodeId(8995u);
    public static readonly NodeId ConditionVariableType = new NodeId(9002u);
    public static readonly NodeId MultiStateValueDiscreteType = new NodeId(11238u);
    public static readonly NodeId OptionSetType = new NodeId(11487u);
    public static readonly NodeId ArrayItemType = new NodeId(12021u);
    public static readonly NodeId YArrayItemType = new NodeId(12029u);
    public static readonly NodeId XYArrayItemType = new NodeId(12038u);
    public static readonly NodeId ImageItemType = new NodeId(12047u);
    public static readonly NodeId CubeItemType = new NodeId(12057u);
    public static readonly NodeId NDimensionArrayItemType = new NodeId(12068u);
    public static readonly NodeId GuardVariableType = new NodeId(15113u);
    public static readonly NodeId ExpressionGuardVariableType = new NodeId(15128u);
    public static readonly NodeId ElseGuardVariableType = new NodeId(15317u);
    public static readonly NodeId BaseAnalogType = new NodeId(15318u);
    public static readonly NodeId ProgramDiagnostic2Type = new NodeId(15383u);
    public static readonly NodeId SelectionListType = new NodeId(16309u);
    public static readonly NodeId AlarmRateVariableType = new NodeId(17277u);
    public static readonly NodeId AnalogUnitType = new NodeId(17497u);
    public static readonly NodeId AnalogUnitRangeType = new NodeId(17570u);
    public static readonly NodeId RationalNumberType = new NodeId(17709u);
    public static readonly NodeId VectorType = new NodeId(17714u);
    public static readonly NodeId ThreeDVectorType = new NodeId(17716u);
    public static readonly NodeId AudioVariableType = new NodeId(17986u);
    public static readonly NodeId CartesianCoordinatesType = new NodeId(18772u);
    public static readonly NodeId ThreeDCartesianCoordinatesType = new NodeId(18774u);
    public static readonly NodeId OrientationType = new NodeId(18779u);
    public static readonly NodeId ThreeDOrientationType = new NodeId(18781u);
    public static readonly NodeId FrameType = new NodeId(18786u);
    public static readonly NodeId ThreeDFrameType = new NodeId(18791u);
    public static readonly NodeId MultiStateDictionaryEntryDiscreteBaseType = new NodeId(19077u);
    public static readonly NodeId MultiStateDictionaryEntryDiscreteType = new NodeId(19084u);
    public static readonly NodeId PubSubDiagnosticsCounterType = new NodeId(19725u);
    public static readonly NodeId AnalogNumberItemType = new NodeId(23906u);
    public static readonly NodeId AnalogNumberUnitRangeType = new NodeId(23918u);
    public static readonly NodeId AlarmStateVariableType = new NodeId(32244u);
    public static readonly NodeId BitFieldType = new NodeId(32431u);
    /// <summary>
    /// Each field is a single static instance shared by every caller.
    /// </summary>
    public static readonly NodeId ReferenceDescriptionVariableType = new NodeId(32657u);
}
