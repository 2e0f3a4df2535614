using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MonitoringParameters Class
	/// <summary>
	/// The MonitoringParameters structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class MonitoringParameters : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoringParameters()
		{
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_clientHandle = (uint)0;
			m_samplingInterval = (double)0;
			m_filter = null;
			m_queueSize = (uint)0;
			m_discardOldest = false;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ClientHandle.
		/// </summary>
		[DataMember(Name = "ClientHandle", IsRequired = false, Order = 1)]
		public uint ClientHandle
		{
			get { return m_clientHandle; }
			set { m_clientHandle = value; }
		}

		/// <summary>
		/// The SamplingInterval.
		/// </summary>
		[DataMember(Name = "SamplingInterval", IsRequired = false, Order = 2)]
		public double SamplingInterval
		{
			get { return m_samplingInterval; }
			set { m_samplingInterval = value; }
		}

		/// <summary>
		/// The Filter.
		/// </summary>
		[DataMember(Name = "Filter", IsRequired = false, Order = 3)]
		public ExtensionObject Filter
		{
			get { return m_filter; }
			set { m_filter = value; }
		}

		/// <summary>
		/// The QueueSize.
		/// </summary>
		[DataMember(Name = "QueueSize", IsRequired = false, Order = 4)]
		public uint QueueSize
		{
			get { return m_queueSize; }
			set { m_queueSize = value; }
		}

		/// <summary>
		/// The DiscardOldest.
		/// </summary>
		[DataMember(Name = "DiscardOldest", IsRequired = false, Order = 5)]
		public bool DiscardOldest
		{
			get { return m_discardOldest; }
			set { m_discardOldest = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for MonitoringParameters.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.MonitoringParameters; } }

		/// <summary>
		/// The BinaryEncodingId for MonitoringParameters.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.MonitoringParameters_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for MonitoringParameters.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.MonitoringParameters_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("ClientHandle", ClientHandle);
			encoder.WriteDouble("SamplingInterval", SamplingInterval);
			encoder.WriteExtensionObject("Filter", Filter);
			encoder.WriteUInt32("QueueSize", QueueSize);
			encoder.WriteBoolean("DiscardOldest", DiscardOldest);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			ClientHandle = decoder.ReadUInt32("ClientHandle");
			SamplingInterval = decoder.ReadDouble("SamplingInterval");
			Filter = decoder.ReadExtensionObject("Filter");
			QueueSize = decoder.ReadUInt32("QueueSize");
			DiscardOldest = decoder.ReadBoolean("DiscardOldest");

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

			MonitoringParameters value = encodeable as MonitoringParameters;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_clientHandle, value.m_clientHandle)) return false;
			if (!TypeUtils.IsEqual(m_samplingInterval, value.m_samplingInterval)) return false;
			if (!TypeUtils.IsEqual(m_filter, value.m_filter)) return false;
			if (!TypeUtils.IsEqual(m_queueSize, value.m_queueSize)) return false;
			if (!TypeUtils.IsEqual(m_discardOldest, value.m_discardOldest)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoringParameters clone = (MonitoringParameters)this.MemberwiseClone();

			clone.m_clientHandle = (uint)TypeUtils.Clone(m_clientHandle);
			clone.m_samplingInterval = (double)TypeUtils.Clone(m_samplingInterval);
			clone.m_filter = (ExtensionObject)TypeUtils.Clone(m_filter);
			clone.m_queueSize = (uint)TypeUtils.Clone(m_queueSize);
			clone.m_discardOldest = (bool)TypeUtils.Clone(m_discardOldest);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_clientHandle;
		private double m_samplingInterval;
		private ExtensionObject m_filter;
		private uint m_queueSize;
		private bool m_discardOldest;
		#endregion
	}
	#endregion
}
