using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region AggregateFilterResult Class
	/// <summary>
	/// The AggregateFilterResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class AggregateFilterResult : MonitoringFilterResult
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public AggregateFilterResult()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors, so this hook restores the defaults of the
			// members declared here before the stream is read.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_revisedStartTime = DateTime.MinValue;
			m_revisedProcessingInterval = (double)0;
			// The nested configuration starts as a new instance. However, its setter accepts null,
			// and Decode assigns whatever ReadEncodeable returns.
			m_revisedAggregateConfiguration = new AggregateConfiguration();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RevisedStartTime.
		/// </summary>
		[DataMember(Name = "RevisedStartTime", IsRequired = false, Order = 1)]
		public DateTime RevisedStartTime
		{
			get { return m_revisedStartTime; }
			set { m_revisedStartTime = value; }
		}

		/// <summary>
		/// The RevisedProcessingInterval.
		/// </summary>
		[DataMember(Name = "RevisedProcessingInterval", IsRequired = false, Order = 2)]
		public double RevisedProcessingInterval
		{
			get { return m_revisedProcessingInterval; }
			set { m_revisedProcessingInterval = value; }
		}

		/// <summary>
		/// The RevisedAggregateConfiguration.
		/// </summary>
		[DataMember(Name = "RevisedAggregateConfiguration", IsRequired = false, Order = 3)]
		public AggregateConfiguration RevisedAggregateConfiguration
		{
			get { return m_revisedAggregateConfiguration; }
			set { m_revisedAggregateConfiguration = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for AggregateFilterResult.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.AggregateFilterResult; } }

		/// <summary>
		/// The BinaryEncodingId for AggregateFilterResult.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.AggregateFilterResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for AggregateFilterResult.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.AggregateFilterResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// Base members are written first and this class's members after them. Decode reads in
			// the same sequence, so both methods must change together.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDateTime("RevisedStartTime", RevisedStartTime);
			encoder.WriteDouble("RevisedProcessingInterval", RevisedProcessingInterval);
			encoder.WriteEncodeable("RevisedAggregateConfiguration", RevisedAggregateConfiguration, typeof(AggregateConfiguration));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			// Base members are read first, mirroring the order in Encode.
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RevisedStartTime = decoder.ReadDateTime("RevisedStartTime");
			RevisedProcessingInterval = decoder.ReadDouble("RevisedProcessingInterval");
			// The result of ReadEncodeable is cast to AggregateConfiguration and stored unchanged,
			// so a null result leaves the property null.
			RevisedAggregateConfiguration = (AggregateConfiguration)decoder.ReadEncodeable("RevisedAggregateConfiguration", typeof(AggregateConfiguration));

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// The type check comes before base.IsEqual, so an argument of another type returns
			// false without reaching the base comparison.
			AggregateFilterResult value = encodeable as AggregateFilterResult;

			if (value == null)
			{
				return false;
			}

			// Equality requires both the base members and the members below to match.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_revisedStartTime, value.m_revisedStartTime)) return false;
			if (!TypeUtils.IsEqual(m_revisedProcessingInterval, value.m_revisedProcessingInterval)) return false;
			if (!TypeUtils.IsEqual(m_revisedAggregateConfiguration, value.m_revisedAggregateConfiguration)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// base.Clone must return an instance of the runtime type, or this cast throws. The
			// base handles its own members, and the members declared here are replaced next.
			AggregateFilterResult clone = (AggregateFilterResult)base.Clone();

			clone.m_revisedStartTime = (DateTime)TypeUtils.Clone(m_revisedStartTime);
			clone.m_revisedProcessingInterval = (double)TypeUtils.Clone(m_revisedProcessingInterval);
			// The nested configuration is reassigned from TypeUtils.Clone rather than left as the
			// reference copied from the original.
			clone.m_revisedAggregateConfiguration = (AggregateConfiguration)TypeUtils.Clone(m_revisedAggregateConfiguration);

			return clone;
		}
		#endregion

		#region Private Fields
		private DateTime m_revisedStartTime;
		private double m_revisedProcessingInterval;
		private AggregateConfiguration m_revisedAggregateConfiguration;
		#endregion
	}
	#endregion
}
