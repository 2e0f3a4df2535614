using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region CreateSubscriptionRequest Class
	/// <summary>
	/// The CreateSubscriptionRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class CreateSubscriptionRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public CreateSubscriptionRequest()
		{
			// A new request starts from the same defaults that deserialization applies.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContract deserialization skips the constructor, so this applies the defaults
			// first; any member absent from the payload stays zero or false, and RequestHeader
			// stays non-null.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// Only the header is a reference type. Every other member defaults to zero or false,
			// so a request that is sent unchanged asks for a zero publishing interval and zero
			// counts, with publishing disabled.
			m_requestHeader = new RequestHeader();
			m_requestedPublishingInterval = (double)0;
			m_requestedLifetimeCount = (uint)0;
			m_requestedMaxKeepAliveCount = (uint)0;
			m_maxNotificationsPerPublish = (uint)0;
			m_publishingEnabled = false;
			m_priority = (byte)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The RequestHeader.
		/// </summary>
		[DataMember(Name = "RequestHeader", IsRequired = false, Order = 1)]
		public RequestHeader RequestHeader
		{
			get { return m_requestHeader; }
			// The setter accepts null, and Encode passes the value to WriteEncodeable unchanged.
			set { m_requestHeader = value; }
		}

		/// <summary>
		/// The RequestedPublishingInterval.
		/// </summary>
		[DataMember(Name = "RequestedPublishingInterval", IsRequired = false, Order = 2)]
		public double RequestedPublishingInterval
		{
			get { return m_requestedPublishingInterval; }
			set { m_requestedPublishingInterval = value; }
		}

		/// <summary>
		/// The RequestedLifetimeCount.
		/// </summary>
		[DataMember(Name = "RequestedLifetimeCount", IsRequired = false, Order = 3)]
		public uint RequestedLifetimeCount
		{
			get { return m_requestedLifetimeCount; }
			set { m_requestedLifetimeCount = value; }
		}

		/// <summary>
		/// The RequestedMaxKeepAliveCount.
		/// </summary>
		[DataMember(Name = "RequestedMaxKeepAliveCount", IsRequired = false, Order = 4)]
		public uint RequestedMaxKeepAliveCount
		{
			get { return m_requestedMaxKeepAliveCount; }
			set { m_requestedMaxKeepAliveCount = value; }
		}

		/// <summary>
		/// The MaxNotificationsPerPublish.
		/// </summary>
		[DataMember(Name = "MaxNotificationsPerPublish", IsRequired = false, Order = 5)]
		public uint MaxNotificationsPerPublish
		{
			get { return m_maxNotificationsPerPublish; }
			set { m_maxNotificationsPerPublish = value; }
		}

		/// <summary>
		/// The PublishingEnabled.
		/// </summary>
		[DataMember(Name = "PublishingEnabled", IsRequired = false, Order = 6)]
		public bool PublishingEnabled
		{
			get { return m_publishingEnabled; }
			set { m_publishingEnabled = value; }
		}

		/// <summary>
		/// The Priority.
		/// </summary>
		[DataMember(Name = "Priority", IsRequired = false, Order = 7)]
		public byte Priority
		{
			get { return m_priority; }
			set { m_priority = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for CreateSubscriptionRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.CreateSubscriptionRequest; } }

		/// <summary>
		/// The BinaryEncodingId for CreateSubscriptionRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.CreateSubscriptionRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for CreateSubscriptionRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.CreateSubscriptionRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Fields are written in DataMember Order sequence, and Decode reads them in the same
			// sequence; reordering only one side makes every later field decode from the wrong
			// position.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteDouble("RequestedPublishingInterval", RequestedPublishingInterval);
			encoder.WriteUInt32("RequestedLifetimeCount", RequestedLifetimeCount);
			encoder.WriteUInt32("RequestedMaxKeepAliveCount", RequestedMaxKeepAliveCount);
			encoder.WriteUInt32("MaxNotificationsPerPublish", MaxNotificationsPerPublish);
			encoder.WriteBoolean("PublishingEnabled", PublishingEnabled);
			// Priority is a single byte, so it ranges from 0 to 255.
			encoder.WriteByte("Priority", Priority);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is read through DecodeHelpers, as in the other message types here.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			RequestedPublishingInterval = decoder.ReadDouble("RequestedPublishingInterval");
			RequestedLifetimeCount = decoder.ReadUInt32("RequestedLifetimeCount");
			RequestedMaxKeepAliveCount = decoder.ReadUInt32("RequestedMaxKeepAliveCount");
			MaxNotificationsPerPublish = decoder.ReadUInt32("MaxNotificationsPerPublish");
			PublishingEnabled = decoder.ReadBoolean("PublishingEnabled");
			Priority = decoder.ReadByte("Priority");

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

			CreateSubscriptionRequest value = encodeable as CreateSubscriptionRequest;

			// A null argument and an object of another type both end here and return false.
			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_requestedPublishingInterval, value.m_requestedPublishingInterval)) return false;
			if (!TypeUtils.IsEqual(m_requestedLifetimeCount, value.m_requestedLifetimeCount)) return false;
			if (!TypeUtils.IsEqual(m_requestedMaxKeepAliveCount, value.m_requestedMaxKeepAliveCount)) return false;
			if (!TypeUtils.IsEqual(m_maxNotificationsPerPublish, value.m_maxNotificationsPerPublish)) return false;
			if (!TypeUtils.IsEqual(m_publishingEnabled, value.m_publishingEnabled)) return false;
			if (!TypeUtils.IsEqual(m_priority, value.m_priority)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone has already copied every value field; only the header needs a
			// separate object here, and the other lines round-trip through object.
			CreateSubscriptionRequest clone = (CreateSubscriptionRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			// The unboxing cast must name the field's exact type, or it throws
			// InvalidCastException.
			clone.m_requestedPublishingInterval = (double)TypeUtils.Clone(m_requestedPublishingInterval);
			clone.m_requestedLifetimeCount = (uint)TypeUtils.Clone(m_requestedLifetimeCount);
			clone.m_requestedMaxKeepAliveCount = (uint)TypeUtils.Clone(m_requestedMaxKeepAliveCount);
			clone.m_maxNotificationsPerPublish = (uint)TypeUtils.Clone(m_maxNotificationsPerPublish);
			clone.m_publishingEnabled = (bool)TypeUtils.Clone(m_publishingEnabled);
			clone.m_priority = (byte)TypeUtils.Clone(m_priority);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private double m_requestedPublishingInterval;
		private uint m_requestedLifetimeCount;
		private uint m_requestedMaxKeepAliveCount;
		private uint m_maxNotificationsPerPublish;
		private bool m_publishingEnabled;
		private byte m_priority;
		#endregion
	}
	#endregion
}
