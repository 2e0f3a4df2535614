using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ReadProcessedDetails Class
	/// <summary>
	/// The ReadProcessedDetails structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ReadProcessedDetails : HistoryReadDetails
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ReadProcessedDetails()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors, so this hook supplies the defaults for a
			// deserialized instance.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// At defaults, StartTime and EndTime are both DateTime.MinValue and ProcessingInterval
			// is 0. IsValid passes these to ValidateHistoryDetails exactly as they are.
			m_startTime = DateTime.MinValue;
			m_endTime = DateTime.MinValue;
			m_processingInterval = (double)0;
			// AggregateType starts empty and its setter keeps it non-null.
			m_aggregateType = new NodeIdCollection();
			m_aggregateConfiguration = new AggregateConfiguration();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The StartTime.
		/// </summary>
		[DataMember(Name = "StartTime", IsRequired = false, Order = 1)]
		public DateTime StartTime
		{
			get { return m_startTime; }
			set { m_startTime = value; }
		}

		/// <summary>
		/// The EndTime.
		/// </summary>
		[DataMember(Name = "EndTime", IsRequired = false, Order = 2)]
		public DateTime EndTime
		{
			get { return m_endTime; }
			set { m_endTime = value; }
		}

		/// <summary>
		/// The ProcessingInterval.
		/// </summary>
		[DataMember(Name = "ProcessingInterval", IsRequired = false, Order = 3)]
		public double ProcessingInterval
		{
			get { return m_processingInterval; }
			set { m_processingInterval = value; }
		}

		/// <summary>
		/// The AggregateType.
		/// </summary>
		[DataMember(Name = "AggregateType", IsRequired = false, Order = 4)]
		public NodeIdCollection AggregateType
		{
			get { return m_aggregateType; }

			set
			{
				m_aggregateType = value;

				if (value == null)
				{
					m_aggregateType = new NodeIdCollection();
				}
			}
		}

		/// <summary>
		/// The AggregateConfiguration.
		/// </summary>
		[DataMember(Name = "AggregateConfiguration", IsRequired = false, Order = 5)]
		public AggregateConfiguration AggregateConfiguration
		{
			get { return m_aggregateConfiguration; }
			set { m_aggregateConfiguration = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ReadProcessedDetails.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.ReadProcessedDetails; } }

		/// <summary>
		/// The BinaryEncodingId for ReadProcessedDetails.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ReadProcessedDetails_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ReadProcessedDetails.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.ReadProcessedDetails_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			// Base class fields are written first, outside this namespace push. Decode reads them
			// at the same point, so both overrides must keep the base call first.
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteDateTime("StartTime", StartTime);
			encoder.WriteDateTime("EndTime", EndTime);
			encoder.WriteDouble("ProcessingInterval", ProcessingInterval);
			encoder.WriteNodeIdArray("AggregateType", AggregateType);
			encoder.WriteEncodeable("AggregateConfiguration", AggregateConfiguration, typeof(AggregateConfiguration));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			// This mirrors Encode: base fields come first, then these five in the same order.
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StartTime = decoder.ReadDateTime("StartTime");
			EndTime = decoder.ReadDateTime("EndTime");
			ProcessingInterval = decoder.ReadDouble("ProcessingInterval");
			// A null array from the decoder becomes an empty collection through the setter.
			AggregateType = decoder.ReadNodeIdArray("AggregateType");
			AggregateConfiguration = (AggregateConfiguration)decoder.ReadEncodeable("AggregateConfiguration", typeof(AggregateConfiguration));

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

			ReadProcessedDetails value = encodeable as ReadProcessedDetails;

			if (value == null)
			{
				return false;
			}

			// The type check runs before the base comparison, so base.IsEqual is only reached for
			// a ReadProcessedDetails.
			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_startTime, value.m_startTime)) return false;
			if (!TypeUtils.IsEqual(m_endTime, value.m_endTime)) return false;
			if (!TypeUtils.IsEqual(m_processingInterval, value.m_processingInterval)) return false;
			if (!TypeUtils.IsEqual(m_aggregateType, value.m_aggregateType)) return false;
			if (!TypeUtils.IsEqual(m_aggregateConfiguration, value.m_aggregateConfiguration)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			// The cast relies on base.Clone returning an instance of this runtime type. Only this
			// class's own fields are re-cloned after it.
			ReadProcessedDetails clone = (ReadProcessedDetails)base.Clone();

			clone.m_startTime = (DateTime)TypeUtils.Clone(m_startTime);
			clone.m_endTime = (DateTime)TypeUtils.Clone(m_endTime);
			clone.m_processingInterval = (double)TypeUtils.Clone(m_processingInterval);
			clone.m_aggregateType = (NodeIdCollection)TypeUtils.Clone(m_aggregateType);
			clone.m_aggregateConfiguration = (AggregateConfiguration)TypeUtils.Clone(m_aggregateConfiguration);

			return clone;
		}
		#endregion

		#region HistoryReadDetails Members
		/// <summary>
		/// Checks that the details select a valid time range.
		/// </summary>
		public override bool IsValid()
		{
			// Validity depends only on the time range and interval. AggregateType and
			// AggregateConfiguration are not checked here.
			return ValidateHistoryDetails(StartTime, EndTime, ProcessingInterval);
		}
		#endregion

		#region Private Fields
		private DateTime m_startTime;
		private DateTime m_endTime;
		private double m_processingInterval;
		private NodeIdCollection m_aggregateType;
		private AggregateConfiguration m_aggregateConfiguration;
		#endregion
	}
	#endregion
}
