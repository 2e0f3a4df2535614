using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TsnFailureCode Enumeration
	/// <summary>
	/// The TsnFailureCode enumeration.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public enum TsnFailureCode
	{
		/// <summary>
		/// The NoFailure value.
		/// </summary>
		[EnumMember(Value = "NoFailure_0")]
		NoFailure = 0,

		/// <summary>
		/// The InsufficientBandwidth value.
		/// </summary>
		[EnumMember(Value = "InsufficientBandwidth_1")]
		InsufficientBandwidth = 1,

		/// <summary>
		/// The InsufficientResources value.
		/// </summary>
		[EnumMember(Value = "InsufficientResources_2")]
		InsufficientResources = 2,

		/// <summary>
		/// The InsufficientTrafficClassBandwidth value.
		/// </summary>
		[EnumMember(Value = "InsufficientTrafficClassBandwidth_3")]
		InsufficientTrafficClassBandwidth = 3,

		/// <summary>
		/// The StreamIdInUse value.
		/// </summary>
		[EnumMember(Value = "StreamIdInUse_4")]
		StreamIdInUse = 4,

		/// <summary>
		/// The StreamDestinationAddressInUse value.
		/// </summary>
		[EnumMember(Value = "StreamDestinationAddressInUse_5")]
		StreamDestinationAddressInUse = 5,

		/// <summary>
		/// The StreamPreemptedByHigherRank value.
		/// </summary>
		[EnumMember(Value = "StreamPreemptedByHigherRank_6")]
		StreamPreemptedByHigherRank = 6,

		/// <summary>
		/// The LatencyHasChanged value.
		/// </summary>
		[EnumMember(Value = "LatencyHasChanged_7")]
		LatencyHasChanged = 7,

		/// <summary>
		/// The EgressPortNotAvbCapable value.
		/// </summary>
		[EnumMember(Value = "EgressPortNotAvbCapable_8")]
		EgressPortNotAvbCapable = 8,

		/// <summary>
		/// The UseDifferentDestinationAddress value.
		/// </summary>
		[EnumMember(Value = "UseDifferentDestinationAddress_9")]
		UseDifferentDestinationAddress = 9,

		/// <summary>
		/// The OutOfMsrpResources value.
		/// </summary>
		[EnumMember(Value = "OutOfMsrpResources_10")]
		OutOfMsrpResources = 10,

		/// <summary>
		/// The OutOfMmrpResources value.
		/// </summary>
		[EnumMember(Value = "OutOfMmrpResources_11")]
		OutOfMmrpResources = 11,

		/// <summary>
		/// The CannotStoreDestinationAddress value.
		/// </summary>
		[EnumMember(Value = "CannotStoreDestinationAddress_12")]
		CannotStoreDestinationAddress = 12,

		/// <summary>
		/// The PriorityIsNotAnSrcClass value.
		/// </summary>
		[EnumMember(Value = "PriorityIsNotAnSrcClass_13")]
		PriorityIsNotAnSrcClass = 13,

		/// <summary>
		/// The MaxFrameSizeTooLarge value.
		/// </summary>
		[EnumMember(Value = "MaxFrameSizeTooLarge_14")]
		MaxFrameSizeTooLarge = 14,

		/// <summary>
		/// The MaxFanInPortsLimitReached value.
		/// </summary>
		[EnumMember(Value = "MaxFanInPortsLimitReached_15")]
		MaxFanInPortsLimitReached = 15,

		/// <summary>
		/// The FirstValueChangedForStreamId value.
		/// </summary>
		[EnumMember(Value = "FirstValueChangedForStreamId_16")]
		FirstValueChangedForStreamId = 16,

		/// <summary>
		/// The VlanBlockedOnEgress value.
		/// </summary>
		[EnumMember(Value = "VlanBlockedOnEgress_17")]
		VlanBlockedOnEgress = 17,

		/// <summary>
		/// The VlanTaggingDisabledOnEgress value.
		/// </summary>
		[EnumMember(Value = "VlanTaggingDisabledOnEgress_18")]
		VlanTaggingDisabledOnEgress = 18,

		/// <summary>
		/// The SrClassPriorityMismatch value.
		/// </summary>
		[EnumMember(Value = "SrClassPriorityMismatch_19")]
		SrClassPriorityMismatch = 19,

		/// <summary>
		/// The FeatureNotPropagated value.
		/// </summary>
		[EnumMember(Value = "FeatureNotPropagated_20")]
		FeatureNotPropagated = 20,

		/// <summary>
		/// The MaxLatencyExceeded value.
		/// </summary>
		[EnumMember(Value = "MaxLatencyExceeded_21")]
		MaxLatencyExceeded = 21,

		/// <summary>
		/// The BridgeDoesNotProvideNetworkId value.
		/// </summary>
		[EnumMember(Value = "BridgeDoesNotProvideNetworkId_22")]
		BridgeDoesNotProvideNetworkId = 22,

		/// <summary>
		/// The StreamTransformNotSupported value.
		/// </summary>
		[EnumMember(Value = "StreamTransformNotSupported_23")]
		StreamTransformNotSupported = 23,

		/// <summary>
		/// The StreamIdTypeNotSupported value.
		/// </summary>
		[EnumMember(Value = "StreamIdTypeNotSupported_24")]
		StreamIdTypeNotSupported = 24,

		/// <summary>
		/// The FeatureNotSupported value.
		/// </summary>
		[EnumMember(Value = "FeatureNotSupported_25")]
		FeatureNotSupported = 25
	}
	#endregion
}
