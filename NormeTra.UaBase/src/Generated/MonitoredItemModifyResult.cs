using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region MonitoredItemModifyResult Class
	/// <summary>
	/// The MonitoredItemModifyResult structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class MonitoredItemModifyResult : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public MonitoredItemModifyResult()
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
			m_statusCode = StatusCodes.Good;
			m_revisedSamplingInterval = (double)0;
			m_revisedQueueSize = (uint)0;
			m_filterResult = null;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The StatusCode.
		/// </summary>
		[DataMember(Name = "StatusCode", IsRequired = false, Order = 1)]
		public StatusCode StatusCode
		{
			get { return m_statusCode; }
			set { m_statusCode = value; }
		}

		/// <summary>
		/// The RevisedSamplingInterval.
		/// </summary>
		[DataMember(Name = "RevisedSamplingInterval", IsRequired = false, Order = 2)]
		public double RevisedSamplingInterval
		{
			get { return m_revisedSamplingInterval; }
			set { m_revisedSamplingInterval = value; }
		}

		/// <summary>
		/// The RevisedQueueSize.
		/// </summary>
		[DataMember(Name = "RevisedQueueSize", IsRequired = false, Order = 3)]
		public uint RevisedQueueSize
		{
			get { return m_revisedQueueSize; }
			set { m_revisedQueueSize = value; }
		}

		/// <summary>
		/// The FilterResult.
		/// </summary>
		[DataMember(Name = "FilterResult", IsRequired = false, Order = 4)]
		public ExtensionObject FilterResult
		{
			get { return m_filterResult; }
			set { m_filterResult = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for MonitoredItemModifyResult.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.MonitoredItemModifyResult; } }

		/// <summary>
		/// The BinaryEncodingId for MonitoredItemModifyResult.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.MonitoredItemModifyResult_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for MonitoredItemModifyResult.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.MonitoredItemModifyResult_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteStatusCode("StatusCode", StatusCode);
			encoder.WriteDouble("RevisedSamplingInterval", RevisedSamplingInterval);
			encoder.WriteUInt32("RevisedQueueSize", RevisedQueueSize);
			encoder.WriteExtensionObject("FilterResult", FilterResult);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			StatusCode = decoder.ReadStatusCode("StatusCode");
			RevisedSamplingInterval = decoder.ReadDouble("RevisedSamplingInterval");
			RevisedQueueSize = decoder.ReadUInt32("RevisedQueueSize");
			FilterResult = decoder.ReadExtensionObject("FilterResult");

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

			MonitoredItemModifyResult value = encodeable as MonitoredItemModifyResult;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_statusCode, value.m_statusCode)) return false;
			if (!TypeUtils.IsEqual(m_revisedSamplingInterval, value.m_revisedSamplingInterval)) return false;
			if (!TypeUtils.IsEqual(m_revisedQueueSize, value.m_revisedQueueSize)) return false;
			if (!TypeUtils.IsEqual(m_filterResult, value.m_filterResult)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			MonitoredItemModifyResult clone = (MonitoredItemModifyResult)this.MemberwiseClone();

			clone.m_statusCode = (StatusCode)TypeUtils.Clone(m_statusCode);
			clone.m_revisedSamplingInterval = (double)TypeUtils.Clone(m_revisedSamplingInterval);
			clone.m_revisedQueueSize = (uint)TypeUtils.Clone(m_revisedQueueSize);
			clone.m_filterResult = (ExtensionObject)TypeUtils.Clone(m_filterResult);

			return clone;
		}
		#endregion

		#region Private Fields
		private StatusCode m_statusCode;
		private double m_revisedSamplingInterval;
		private uint m_revisedQueueSize;
		private ExtensionObject m_filterResult;
		#endregion
	}
	#endregion
}
