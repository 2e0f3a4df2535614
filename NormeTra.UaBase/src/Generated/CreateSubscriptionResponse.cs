using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CreateSubscriptionResponse Class
	/// <summary>
	/// The CreateSubscriptionResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CreateSubscriptionResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateSubscriptionResponse()
		{
			// A new response starts from the same defaults that deserialization applies.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization skips the constructor, so this applies the defaults
			// first; absent members stay zero and the header stays non-null.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// Every member except the header is a value type, so SubscriptionId is 0 until it is
			// set or decoded.
			m_responseHeader = new ResponseHeader();
			m_subscriptionId = (uint)0;
			m_revisedPublishingInterval = (double)0;
			m_revisedLifetimeCount = (uint)0;
			m_revisedMaxKeepAliveCount = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ResponseHeader.
		/// </summary>
		[DataMember(Name = "ResponseHeader", IsRequired = false, Order = 1)]
		public ResponseHeader ResponseHeader
		{
			get { return m_responseHeader; }
			set { m_responseHeader = value; }
		}

		/// <summary>
		/// The SubscriptionId.
		/// </summary>
		[DataMember(Name = "SubscriptionId", IsRequired = false, Order = 2)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId; }
			set { m_subscriptionId = value; }
		}

		/// <summary>
		/// The RevisedPublishingInterval.
		/// </summary>
		[DataMember(Name = "RevisedPublishingInterval", IsRequired = false, Order = 3)]
		public double RevisedPublishingInterval
		{
			get { return m_revisedPublishingInterval; }
			set { m_revisedPublishingInterval = value; }
		}

		/// <summary>
		/// The RevisedLifetimeCount.
		/// </summary>
		[DataMember(Name = "RevisedLifetimeCount", IsRequired = false, Order = 4)]
		public uint RevisedLifetimeCount
		{
			get { return m_revisedLifetimeCount; }
			set { m_revisedLifetimeCount = value; }
		}

		/// <summary>
		/// The RevisedMaxKeepAliveCount.
		/// </summary>
		[DataMember(Name = "RevisedMaxKeepAliveCount", IsRequired = false, Order = 5)]
		public uint RevisedMaxKeepAliveCount
		{
			get { return m_revisedMaxKeepAliveCount; }
			set { m_revisedMaxKeepAliveCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for CreateSubscriptionResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CreateSubscriptionResponse; } }

		/// <summary>
		/// The BinaryEncodingId for CreateSubscriptionResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CreateSubscriptionResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for CreateSubscriptionResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CreateSubscriptionResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The write sequence matches both Decode and the DataMember Order values; a change on
			// only one side misaligns every later field.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteDouble("RevisedPublishingInterval", RevisedPublishingInterval);
			encoder.WriteUInt32("RevisedLifetimeCount", RevisedLifetimeCount);
			encoder.WriteUInt32("RevisedMaxKeepAliveCount", RevisedMaxKeepAliveCount);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is read through DecodeHelpers, as in the other message types here.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			RevisedPublishingInterval = decoder.ReadDouble("RevisedPublishingInterval");
			RevisedLifetimeCount = decoder.ReadUInt32("RevisedLifetimeCount");
			RevisedMaxKeepAliveCount = decoder.ReadUInt32("RevisedMaxKeepAliveCount");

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

			// A null argument and an object of another type both end here and return false.
			CreateSubscriptionResponse value = encodeable as CreateSubscriptionResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_revisedPublishingInterval, value.m_revisedPublishingInterval)) return false;
			if (!TypeUtils.IsEqual(m_revisedLifetimeCount, value.m_revisedLifetimeCount)) return false;
			if (!TypeUtils.IsEqual(m_revisedMaxKeepAliveCount, value.m_revisedMaxKeepAliveCount)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone has already copied the four value fields; only the header is
			// replaced by a separately cloned object.
			CreateSubscriptionResponse clone = (CreateSubscriptionResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			// The unboxing cast must name the field's exact type, or it throws
			// InvalidCastException.
			clone.m_subscriptionId = (uint)TypeUtils.Clone(m_subscriptionId);
			clone.m_revisedPublishingInterval = (double)TypeUtils.Clone(m_revisedPublishingInterval);
			clone.m_revisedLifetimeCount = (uint)TypeUtils.Clone(m_revisedLifetimeCount);
			clone.m_revisedMaxKeepAliveCount = (uint)TypeUtils.Clone(m_revisedMaxKeepAliveCount);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private uint m_subscriptionId;
		private double m_revisedPublishingInterval;
		private uint m_revisedLifetimeCount;
		private uint m_revisedMaxKeepAliveCount;
		#endregion
	}
	#endregion
}
