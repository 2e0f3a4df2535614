using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SamplingIntervalDiagnosticsDataType Class
	/// <summary>
	/// The SamplingIntervalDiagnosticsDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SamplingIntervalDiagnosticsDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SamplingIntervalDiagnosticsDataType()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors, so this callback is what zeroes the four
			// fields. Members missing from the input keep these zeros because none are required.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// All four values start at zero, including the sampling interval.
			m_samplingInterval = (double)0;
			m_monitoredItemCount = (uint)0;
			m_maxMonitoredItemCount = (uint)0;
			m_disabledMonitoredItemCount = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SamplingInterval.
		/// </summary>
		[DataMember(Name = "SamplingInterval", IsRequired = false, Order = 1)]
		public double SamplingInterval
		{
			get { return m_samplingInterval; }
			set { m_samplingInterval = value; }
		}

		/// <summary>
		/// The MonitoredItemCount.
		/// </summary>
		[DataMember(Name = "MonitoredItemCount", IsRequired = false, Order = 2)]
		public uint MonitoredItemCount
		{
			get { return m_monitoredItemCount; }
			set { m_monitoredItemCount = value; }
		}

		/// <summary>
		/// The MaxMonitoredItemCount.
		/// </summary>
		[DataMember(Name = "MaxMonitoredItemCount", IsRequired = false, Order = 3)]
		public uint MaxMonitoredItemCount
		{
			get { return m_maxMonitoredItemCount; }
			set { m_maxMonitoredItemCount = value; }
		}

		/// <summary>
		/// The DisabledMonitoredItemCount.
		/// </summary>
		[DataMember(Name = "DisabledMonitoredItemCount", IsRequired = false, Order = 4)]
		public uint DisabledMonitoredItemCount
		{
			get { return m_disabledMonitoredItemCount; }
			set { m_disabledMonitoredItemCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SamplingIntervalDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SamplingIntervalDiagnosticsDataType; } }

		/// <summary>
		/// The BinaryEncodingId for SamplingIntervalDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SamplingIntervalDiagnosticsDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SamplingIntervalDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SamplingIntervalDiagnosticsDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Push and Pop must stay paired around the four writes.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order must match Decode and the DataMember Order values 1 to 4. For
			// example, swapping the two count writes would silently exchange MonitoredItemCount
			// and MaxMonitoredItemCount on read, since both are UInt32.
			encoder.WriteDouble("SamplingInterval", SamplingInterval);
			encoder.WriteUInt32("MonitoredItemCount", MonitoredItemCount);
			encoder.WriteUInt32("MaxMonitoredItemCount", MaxMonitoredItemCount);
			encoder.WriteUInt32("DisabledMonitoredItemCount", DisabledMonitoredItemCount);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads follow the exact sequence Encode writes.
			SamplingInterval = decoder.ReadDouble("SamplingInterval");
			MonitoredItemCount = decoder.ReadUInt32("MonitoredItemCount");
			MaxMonitoredItemCount = decoder.ReadUInt32("MaxMonitoredItemCount");
			DisabledMonitoredItemCount = decoder.ReadUInt32("DisabledMonitoredItemCount");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// The as cast gives null both for a null argument and for another type, so either
			// returns false. A subclass instance passes the cast.
			SamplingIntervalDiagnosticsDataType value = encodeable as SamplingIntervalDiagnosticsDataType;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_samplingInterval, value.m_samplingInterval)) return false;
			if (!TypeUtils.IsEqual(m_monitoredItemCount, value.m_monitoredItemCount)) return false;
			if (!TypeUtils.IsEqual(m_maxMonitoredItemCount, value.m_maxMonitoredItemCount)) return false;
			if (!TypeUtils.IsEqual(m_disabledMonitoredItemCount, value.m_disabledMonitoredItemCount)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// All four fields are value types, so MemberwiseClone already gives the clone its own
			// copies. The reassignments below keep the same values.
			SamplingIntervalDiagnosticsDataType clone = (SamplingIntervalDiagnosticsDataType)this.MemberwiseClone();

			clone.m_samplingInterval = (double)TypeUtils.Clone(m_samplingInterval);
			clone.m_monitoredItemCount = (uint)TypeUtils.Clone(m_monitoredItemCount);
			clone.m_maxMonitoredItemCount = (uint)TypeUtils.Clone(m_maxMonitoredItemCount);
			clone.m_disabledMonitoredItemCount = (uint)TypeUtils.Clone(m_disabledMonitoredItemCount);

			return clone;
		}
		#endregion

		#region Private Fields
		private double m_samplingInterval;
		/// <summary>
		/// The counts are unsigned 32-bit, so each ranges from 0 to 4,294,967,295 and can never be
		/// negative.
		/// </summary>
		private uint m_monitoredItemCount;
		private uint m_maxMonitoredItemCount;
		private uint m_disabledMonitoredItemCount;
		#endregion
	}
	#endregion
}
