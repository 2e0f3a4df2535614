using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SubscriptionDiagnosticsDataType Class
	/// <summary>
	/// The SubscriptionDiagnosticsDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SubscriptionDiagnosticsDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SubscriptionDiagnosticsDataType()
		{
			// Every construction path runs Initialize, so a new instance has a null SessionId and
			// every numeric field at zero or false.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors. This hook applies the same defaults
			// before members are filled in, so a member missing from the payload reads as zero or
			// false.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// SessionId is the only reference field and the only one that can be null. Its setter
			// does not replace null with a default.
			m_sessionId = null;
			m_subscriptionId = (uint)0;
			// Priority is a byte, so it holds only 0 to 255. It is encoded and decoded with the
			// byte calls, not as UInt32.
			m_priority = (byte)0;
			// PublishingInterval is the only floating-point field and is written as a Double.
			m_publishingInterval = (double)0;
			m_maxKeepAliveCount = (uint)0;
			m_maxLifetimeCount = (uint)0;
			m_maxNotificationsPerPublish = (uint)0;
			m_publishingEnabled = false;
			// The counters from here on are uint, so each holds 0 to 4294967295. This class only
			// stores the values and does no incrementing or wrap handling.
			m_modifyCount = (uint)0;
			m_enableCount = (uint)0;
			m_disableCount = (uint)0;
			m_republishRequestCount = (uint)0;
			m_republishMessageRequestCount = (uint)0;
			m_republishMessageCount = (uint)0;
			m_transferRequestCount = (uint)0;
			m_transferredToAltClientCount = (uint)0;
			m_transferredToSameClientCount = (uint)0;
			m_publishRequestCount = (uint)0;
			m_dataChangeNotificationsCount = (uint)0;
			m_eventNotificationsCount = (uint)0;
			m_notificationsCount = (uint)0;
			m_latePublishRequestCount = (uint)0;
			// The current keep-alive and lifetime counts are held separately from the Max values
			// above. No check here keeps a current count at or below its maximum.
			m_currentKeepAliveCount = (uint)0;
			m_currentLifetimeCount = (uint)0;
			m_unacknowledgedMessageCount = (uint)0;
			m_discardedMessageCount = (uint)0;
			m_monitoredItemCount = (uint)0;
			m_disabledMonitoredItemCount = (uint)0;
			m_monitoringQueueOverflowCount = (uint)0;
			m_nextSequenceNumber = (uint)0;
			m_eventQueueOverFlowCount = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SessionId.
		/// </summary>
		[DataMember(Name = "SessionId", IsRequired = false, Order = 1)]
		public NodeId SessionId
		{
			get { return m_sessionId; }
			set { m_sessionId = value; }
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
		/// The Priority.
		/// </summary>
		[DataMember(Name = "Priority", IsRequired = false, Order = 3)]
		public byte Priority
		{
			get { return m_priority; }
			set { m_priority = value; }
		}

		/// <summary>
		/// The PublishingInterval.
		/// </summary>
		[DataMember(Name = "PublishingInterval", IsRequired = false, Order = 4)]
		public double PublishingInterval
		{
			get { return m_publishingInterval; }
			set { m_publishingInterval = value; }
		}

		/// <summary>
		/// The MaxKeepAliveCount.
		/// </summary>
		[DataMember(Name = "MaxKeepAliveCount", IsRequired = false, Order = 5)]
		public uint MaxKeepAliveCount
		{
			get { return m_maxKeepAliveCount; }
			set { m_maxKeepAliveCount = value; }
		}

		/// <summary>
		/// The MaxLifetimeCount.
		/// </summary>
		[DataMember(Name = "MaxLifetimeCount", IsRequired = false, Order = 6)]
		public uint MaxLifetimeCount
		{
			get { return m_maxLifetimeCount; }
			set { m_maxLifetimeCount = value; }
		}

		/// <summary>
		/// The MaxNotificationsPerPublish.
		/// </summary>
		[DataMember(Name = "MaxNotificationsPerPublish", IsRequired = false, Order = 7)]
		public uint MaxNotificationsPerPublish
		{
			get { return m_maxNotificationsPerPublish; }
			set { m_maxNotificationsPerPublish = value; }
		}

		/// <summary>
		/// The PublishingEnabled.
		/// </summary>
		[DataMember(Name = "PublishingEnabled", IsRequired = false, Order = 8)]
		public bool PublishingEnabled
		{
			get { return m_publishingEnabled; }
			set { m_publishingEnabled = value; }
		}

		/// <summary>
		/// The ModifyCount.
		/// </summary>
		[DataMember(Name = "ModifyCount", IsRequired = false, Order = 9)]
		public uint ModifyCount
		{
			get { return m_modifyCount; }
			set { m_modifyCount = value; }
		}

		/// <summary>
		/// The EnableCount.
		/// </summary>
		[DataMember(Name = "EnableCount", IsRequired = false, Order = 10)]
		public uint EnableCount
		{
			get { return m_enableCount; }
			set { m_enableCount = value; }
		}

		/// <summary>
		/// The DisableCount.
		/// </summary>
		[DataMember(Name = "DisableCount", IsRequired = false, Order = 11)]
		public uint DisableCount
		{
			get { return m_disableCount; }
			set { m_disableCount = value; }
		}

		/// <summary>
		/// The RepublishRequestCount.
		/// </summary>
		[DataMember(Name = "RepublishRequestCount", IsRequired = false, Order = 12)]
		public uint RepublishRequestCount
		{
			get { return m_republishRequestCount; }
			set { m_republishRequestCount = value; }
		}

		/// <summary>
		/// The RepublishMessageRequestCount.
		/// </summary>
		[DataMember(Name = "RepublishMessageRequestCount", IsRequired = false, Order = 13)]
		public uint RepublishMessageRequestCount
		{
			get { return m_republishMessageRequestCount; }
			set { m_republishMessageRequestCount = value; }
		}

		/// <summary>
		/// The RepublishMessageCount.
		/// </summary>
		[DataMember(Name = "RepublishMessageCount", IsRequired = false, Order = 14)]
		public uint RepublishMessageCount
		{
			get { return m_republishMessageCount; }
			set { m_republishMessageCount = value; }
		}

		/// <summary>
		/// The TransferRequestCount.
		/// </summary>
		[DataMember(Name = "TransferRequestCount", IsRequired = false, Order = 15)]
		public uint TransferRequestCount
		{
			get { return m_transferRequestCount; }
			set { m_transferRequestCount = value; }
		}

		/// <summary>
		/// The TransferredToAltClientCount.
		/// </summary>
		[DataMember(Name = "TransferredToAltClientCount", IsRequired = false, Order = 16)]
		public uint TransferredToAltClientCount
		{
			get { return m_transferredToAltClientCount; }
			set { m_transferredToAltClientCount = value; }
		}

		/// <summary>
		/// The TransferredToSameClientCount.
		/// </summary>
		[DataMember(Name = "TransferredToSameClientCount", IsRequired = false, Order = 17)]
		public uint TransferredToSameClientCount
		{
			get { return m_transferredToSameClientCount; }
			set { m_transferredToSameClientCount = value; }
		}

		/// <summary>
		/// The PublishRequestCount.
		/// </summary>
		[DataMember(Name = "PublishRequestCount", IsRequired = false, Order = 18)]
		public uint PublishRequestCount
		{
			get { return m_publishRequestCount; }
			set { m_publishRequestCount = value; }
		}

		/// <summary>
		/// The DataChangeNotificationsCount.
		/// </summary>
		[DataMember(Name = "DataChangeNotificationsCount", IsRequired = false, Order = 19)]
		public uint DataChangeNotificationsCount
		{
			get { return m_dataChangeNotificationsCount; }
			set { m_dataChangeNotificationsCount = value; }
		}

		/// <summary>
		/// The EventNotificationsCount.
		/// </summary>
		[DataMember(Name = "EventNotificationsCount", IsRequired = false, Order = 20)]
		public uint EventNotificationsCount
		{
			get { return m_eventNotificationsCount; }
			set { m_eventNotificationsCount = value; }
		}

		/// <summary>
		/// The NotificationsCount.
		/// </summary>
		[DataMember(Name = "NotificationsCount", IsRequired = false, Order = 21)]
		public uint NotificationsCount
		{
			get { return m_notificationsCount; }
			set { m_notificationsCount = value; }
		}

		/// <summary>
		/// The LatePublishRequestCount.
		/// </summary>
		[DataMember(Name = "LatePublishRequestCount", IsRequired = false, Order = 22)]
		public uint LatePublishRequestCount
		{
			get { return m_latePublishRequestCount; }
			set { m_latePublishRequestCount = value; }
		}

		/// <summary>
		/// The CurrentKeepAliveCount.
		/// </summary>
		[DataMember(Name = "CurrentKeepAliveCount", IsRequired = false, Order = 23)]
		public uint CurrentKeepAliveCount
		{
			get { return m_currentKeepAliveCount; }
			set { m_currentKeepAliveCount = value; }
		}

		/// <summary>
		/// The CurrentLifetimeCount.
		/// </summary>
		[DataMember(Name = "CurrentLifetimeCount", IsRequired = false, Order = 24)]
		public uint CurrentLifetimeCount
		{
			get { return m_currentLifetimeCount; }
			set { m_currentLifetimeCount = value; }
		}

		/// <summary>
		/// The UnacknowledgedMessageCount.
		/// </summary>
		[DataMember(Name = "UnacknowledgedMessageCount", IsRequired = false, Order = 25)]
		public uint UnacknowledgedMessageCount
		{
			get { return m_unacknowledgedMessageCount; }
			set { m_unacknowledgedMessageCount = value; }
		}

		/// <summary>
		/// The DiscardedMessageCount.
		/// </summary>
		[DataMember(Name = "DiscardedMessageCount", IsRequired = false, Order = 26)]
		public uint DiscardedMessageCount
		{
			get { return m_discardedMessageCount; }
			set { m_discardedMessageCount = value; }
		}

		/// <summary>
		/// The MonitoredItemCount.
		/// </summary>
		[DataMember(Name = "MonitoredItemCount", IsRequired = false, Order = 27)]
		public uint MonitoredItemCount
		{
			get { return m_monitoredItemCount; }
			set { m_monitoredItemCount = value; }
		}

		/// <summary>
		/// The DisabledMonitoredItemCount.
		/// </summary>
		[DataMember(Name = "DisabledMonitoredItemCount", IsRequired = false, Order = 28)]
		public uint DisabledMonitoredItemCount
		{
			get { return m_disabledMonitoredItemCount; }
			set { m_disabledMonitoredItemCount = value; }
		}

		/// <summary>
		/// The MonitoringQueueOverflowCount.
		/// </summary>
		[DataMember(Name = "MonitoringQueueOverflowCount", IsRequired = false, Order = 29)]
		public uint MonitoringQueueOverflowCount
		{
			get { return m_monitoringQueueOverflowCount; }
			set { m_monitoringQueueOverflowCount = value; }
		}

		/// <summary>
		/// The NextSequenceNumber.
		/// </summary>
		[DataMember(Name = "NextSequenceNumber", IsRequired = false, Order = 30)]
		public uint NextSequenceNumber
		{
			get { return m_nextSequenceNumber; }
			set { m_nextSequenceNumber = value; }
		}

		/// <summary>
		/// The EventQueueOverFlowCount.
		/// </summary>
		[DataMember(Name = "EventQueueOverflowCount", IsRequired = false, Order = 31)]
		public uint EventQueueOverFlowCount
		{
			get { return m_eventQueueOverFlowCount; }
			set { m_eventQueueOverFlowCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SubscriptionDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SubscriptionDiagnosticsDataType; } }

		/// <summary>
		/// The BinaryEncodingId for SubscriptionDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SubscriptionDiagnosticsDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SubscriptionDiagnosticsDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SubscriptionDiagnosticsDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// All 31 fields are written in DataMember Order 1 to 31. Binary decoding is
			// positional, so Decode must read them in exactly this sequence and with the same
			// types.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteNodeId("SessionId", SessionId);
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			// This writes a single byte. Changing the type of Priority means changing both this
			// call and ReadByte in Decode.
			encoder.WriteByte("Priority", Priority);
			encoder.WriteDouble("PublishingInterval", PublishingInterval);
			encoder.WriteUInt32("MaxKeepAliveCount", MaxKeepAliveCount);
			encoder.WriteUInt32("MaxLifetimeCount", MaxLifetimeCount);
			encoder.WriteUInt32("MaxNotificationsPerPublish", MaxNotificationsPerPublish);
			encoder.WriteBoolean("PublishingEnabled", PublishingEnabled);
			encoder.WriteUInt32("ModifyCount", ModifyCount);
			encoder.WriteUInt32("EnableCount", EnableCount);
			encoder.WriteUInt32("DisableCount", DisableCount);
			encoder.WriteUInt32("RepublishRequestCount", RepublishRequestCount);
			encoder.WriteUInt32("RepublishMessageRequestCount", RepublishMessageRequestCount);
			encoder.WriteUInt32("RepublishMessageCount", RepublishMessageCount);
			encoder.WriteUInt32("TransferRequestCount", TransferRequestCount);
			encoder.WriteUInt32("TransferredToAltClientCount", TransferredToAltClientCount);
			encoder.WriteUInt32("TransferredToSameClientCount", TransferredToSameClientCount);
			encoder.WriteUInt32("PublishRequestCount", PublishRequestCount);
			encoder.WriteUInt32("DataChangeNotificationsCount", DataChangeNotificationsCount);
			encoder.WriteUInt32("EventNotificationsCount", EventNotificationsCount);
			encoder.WriteUInt32("NotificationsCount", NotificationsCount);
			encoder.WriteUInt32("LatePublishRequestCount", LatePublishRequestCount);
			encoder.WriteUInt32("CurrentKeepAliveCount", CurrentKeepAliveCount);
			encoder.WriteUInt32("CurrentLifetimeCount", CurrentLifetimeCount);
			encoder.WriteUInt32("UnacknowledgedMessageCount", UnacknowledgedMessageCount);
			encoder.WriteUInt32("DiscardedMessageCount", DiscardedMessageCount);
			encoder.WriteUInt32("MonitoredItemCount", MonitoredItemCount);
			encoder.WriteUInt32("DisabledMonitoredItemCount", DisabledMonitoredItemCount);
			encoder.WriteUInt32("MonitoringQueueOverflowCount", MonitoringQueueOverflowCount);
			encoder.WriteUInt32("NextSequenceNumber", NextSequenceNumber);
			// This uses the wire spelling of the name, not the property's OverFlow spelling.
			encoder.WriteUInt32("EventQueueOverflowCount", EventQueueOverFlowCount);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			// Reads mirror Encode line for line. An inserted or reordered read shifts every later
			// counter by one field.
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Whatever the decoder returns is stored as is, with no null substitution.
			SessionId = decoder.ReadNodeId("SessionId");
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			// ReadByte pairs with WriteByte in Encode. Reading this as UInt32 would consume four
			// bytes instead of one and shift every later field.
			Priority = decoder.ReadByte("Priority");
			PublishingInterval = decoder.ReadDouble("PublishingInterval");
			MaxKeepAliveCount = decoder.ReadUInt32("MaxKeepAliveCount");
			MaxLifetimeCount = decoder.ReadUInt32("MaxLifetimeCount");
			MaxNotificationsPerPublish = decoder.ReadUInt32("MaxNotificationsPerPublish");
			PublishingEnabled = decoder.ReadBoolean("PublishingEnabled");
			ModifyCount = decoder.ReadUInt32("ModifyCount");
			EnableCount = decoder.ReadUInt32("EnableCount");
			DisableCount = decoder.ReadUInt32("DisableCount");
			RepublishRequestCount = decoder.ReadUInt32("RepublishRequestCount");
			RepublishMessageRequestCount = decoder.ReadUInt32("RepublishMessageRequestCount");
			RepublishMessageCount = decoder.ReadUInt32("RepublishMessageCount");
			TransferRequestCount = decoder.ReadUInt32("TransferRequestCount");
			TransferredToAltClientCount = decoder.ReadUInt32("TransferredToAltClientCount");
			TransferredToSameClientCount = decoder.ReadUInt32("TransferredToSameClientCount");
			PublishRequestCount = decoder.ReadUInt32("PublishRequestCount");
			DataChangeNotificationsCount = decoder.ReadUInt32("DataChangeNotificationsCount");
			EventNotificationsCount = decoder.ReadUInt32("EventNotificationsCount");
			NotificationsCount = decoder.ReadUInt32("NotificationsCount");
			LatePublishRequestCount = decoder.ReadUInt32("LatePublishRequestCount");
			CurrentKeepAliveCount = decoder.ReadUInt32("CurrentKeepAliveCount");
			CurrentLifetimeCount = decoder.ReadUInt32("CurrentLifetimeCount");
			UnacknowledgedMessageCount = decoder.ReadUInt32("UnacknowledgedMessageCount");
			DiscardedMessageCount = decoder.ReadUInt32("DiscardedMessageCount");
			MonitoredItemCount = decoder.ReadUInt32("MonitoredItemCount");
			DisabledMonitoredItemCount = decoder.ReadUInt32("DisabledMonitoredItemCount");
			MonitoringQueueOverflowCount = decoder.ReadUInt32("MonitoringQueueOverflowCount");
			NextSequenceNumber = decoder.ReadUInt32("NextSequenceNumber");
			// This is the same name string as in Encode. A mismatch would not affect the binary
			// form, but it would break the XML encoding, which matches elements by name.
			EventQueueOverFlowCount = decoder.ReadUInt32("EventQueueOverflowCount");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance short-circuits here. A null or differently typed argument fails
			// the as-cast below and returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			SubscriptionDiagnosticsDataType value = encodeable as SubscriptionDiagnosticsDataType;

			if (value == null)
			{
				return false;
			}

			// Fields are compared in declaration order, and the first mismatch returns false. Two
			// snapshots that differ only in a late counter still pass through every earlier
			// comparison.
			if (!TypeUtils.IsEqual(m_sessionId, value.m_sessionId)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_priority, value.m_priority)) return false;
			if (!TypeUtils.IsEqual(m_publishingInterval, value.m_publishingInterval)) return false;
			if (!TypeUtils.IsEqual(m_maxKeepAliveCount, value.m_maxKeepAliveCount)) return false;
			if (!TypeUtils.IsEqual(m_maxLifetimeCount, value.m_maxLifetimeCount)) return false;
			if (!TypeUtils.IsEqual(m_maxNotificationsPerPublish, value.m_maxNotificationsPerPublish)) return false;
			if (!TypeUtils.IsEqual(m_publishingEnabled, value.m_publishingEnabled)) return false;
			if (!TypeUtils.IsEqual(m_modifyCount, value.m_modifyCount)) return false;
			if (!TypeUtils.IsEqual(m_enableCount, value.m_enableCount)) return false;
			if (!TypeUtils.IsEqual(m_disableCount, value.m_disableCount)) return false;
			if (!TypeUtils.IsEqual(m_republishRequestCount, value.m_republishRequestCount)) return false;
			if (!TypeUtils.IsEqual(m_republishMessageRequestCount, value.m_republishMessageRequestCount)) return false;
			if (!TypeUtils.IsEqual(m_republishMessageCount, value.m_republishMessageCount)) return false;
			if (!TypeUtils.IsEqual(m_transferRequestCount, value.m_transferRequestCount)) return false;
			if (!TypeUtils.IsEqual(m_transferredToAltClientCount, value.m_transferredToAltClientCount)) return false;
			if (!TypeUtils.IsEqual(m_transferredToSameClientCount, value.m_transferredToSameClientCount)) return false;
			if (!TypeUtils.IsEqual(m_publishRequestCount, value.m_publishRequestCount)) return false;
			if (!TypeUtils.IsEqual(m_dataChangeNotificationsCount, value.m_dataChangeNotificationsCount)) return false;
			if (!TypeUtils.IsEqual(m_eventNotificationsCount, value.m_eventNotificationsCount)) return false;
			if (!TypeUtils.IsEqual(m_notificationsCount, value.m_notificationsCount)) return false;
			if (!TypeUtils.IsEqual(m_latePublishRequestCount, value.m_latePublishRequestCount)) return false;
			if (!TypeUtils.IsEqual(m_currentKeepAliveCount, value.m_currentKeepAliveCount)) return false;
			if (!TypeUtils.IsEqual(m_currentLifetimeCount, value.m_currentLifetimeCount)) return false;
			if (!TypeUtils.IsEqual(m_unacknowledgedMessageCount, value.m_unacknowledgedMessageCount)) return false;
			if (!TypeUtils.IsEqual(m_discardedMessageCount, value.m_discardedMessageCount)) return false;
			if (!TypeUtils.IsEqual(m_monitoredItemCount, value.m_monitoredItemCount)) return false;
			if (!TypeUtils.IsEqual(m_disabledMonitoredItemCount, value.m_disabledMonitoredItemCount)) return false;
			if (!TypeUtils.IsEqual(m_monitoringQueueOverflowCount, value.m_monitoringQueueOverflowCount)) return false;
			if (!TypeUtils.IsEqual(m_nextSequenceNumber, value.m_nextSequenceNumber)) return false;
			if (!TypeUtils.IsEqual(m_eventQueueOverFlowCount, value.m_eventQueueOverFlowCount)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone already copies the value-type fields. SessionId is the only field
			// whose instance would otherwise be shared with the original.
			SubscriptionDiagnosticsDataType clone = (SubscriptionDiagnosticsDataType)this.MemberwiseClone();

			clone.m_sessionId = (NodeId)TypeUtils.Clone(m_sessionId);
			// Each unboxing cast must name the field's exact type. For example, unboxing a boxed
			// byte as uint throws InvalidCastException.
			clone.m_subscriptionId = (uint)TypeUtils.Clone(m_subscriptionId);
			clone.m_priority = (byte)TypeUtils.Clone(m_priority);
			clone.m_publishingInterval = (double)TypeUtils.Clone(m_publishingInterval);
			clone.m_maxKeepAliveCount = (uint)TypeUtils.Clone(m_maxKeepAliveCount);
			clone.m_maxLifetimeCount = (uint)TypeUtils.Clone(m_maxLifetimeCount);
			clone.m_maxNotificationsPerPublish = (uint)TypeUtils.Clone(m_maxNotificationsPerPublish);
			clone.m_publishingEnabled = (bool)TypeUtils.Clone(m_publishingEnabled);
			clone.m_modifyCount = (uint)TypeUtils.Clone(m_modifyCount);
			clone.m_enableCount = (uint)TypeUtils.Clone(m_enableCount);
			clone.m_disableCount = (uint)TypeUtils.Clone(m_disableCount);
			clone.m_republishRequestCount = (uint)TypeUtils.Clone(m_republishRequestCount);
			clone.m_republishMessageRequestCount = (uint)TypeUtils.Clone(m_republishMessageRequestCount);
			clone.m_republishMessageCount = (uint)TypeUtils.Clone(m_republishMessageCount);
			clone.m_transferRequestCount = (uint)TypeUtils.Clone(m_transferRequestCount);
			clone.m_transferredToAltClientCount = (uint)TypeUtils.Clone(m_transferredToAltClientCount);
			clone.m_transferredToSameClientCount = (uint)TypeUtils.Clone(m_transferredToSameClientCount);
			clone.m_publishRequestCount = (uint)TypeUtils.Clone(m_publishRequestCount);
			clone.m_dataChangeNotificationsCount = (uint)TypeUtils.Clone(m_dataChangeNotificationsCount);
			clone.m_eventNotificationsCount = (uint)TypeUtils.Clone(m_eventNotificationsCount);
			clone.m_notificationsCount = (uint)TypeUtils.Clone(m_notificationsCount);
			clone.m_latePublishRequestCount = (uint)TypeUtils.Clone(m_latePublishRequestCount);
			clone.m_currentKeepAliveCount = (uint)TypeUtils.Clone(m_currentKeepAliveCount);
			clone.m_currentLifetimeCount = (uint)TypeUtils.Clone(m_currentLifetimeCount);
			clone.m_unacknowledgedMessageCount = (uint)TypeUtils.Clone(m_unacknowledgedMessageCount);
			clone.m_discardedMessageCount = (uint)TypeUtils.Clone(m_discardedMessageCount);
			clone.m_monitoredItemCount = (uint)TypeUtils.Clone(m_monitoredItemCount);
			clone.m_disabledMonitoredItemCount = (uint)TypeUtils.Clone(m_disabledMonitoredItemCount);
			clone.m_monitoringQueueOverflowCount = (uint)TypeUtils.Clone(m_monitoringQueueOverflowCount);
			clone.m_nextSequenceNumber = (uint)TypeUtils.Clone(m_nextSequenceNumber);
			clone.m_eventQueueOverFlowCount = (uint)TypeUtils.Clone(m_eventQueueOverFlowCount);

			return clone;
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// A field added here must also be added to Initialize, the properties, Encode, Decode,
		/// IsEqual and Clone, because none of them enumerate fields automatically.
		/// </summary>
		private NodeId m_sessionId;
		private uint m_subscriptionId;
		private byte m_priority;
		private double m_publishingInterval;
		private uint m_maxKeepAliveCount;
		private uint m_maxLifetimeCount;
		private uint m_maxNotificationsPerPublish;
		private bool m_publishingEnabled;
		private uint m_modifyCount;
		private uint m_enableCount;
		private uint m_disableCount;
		private uint m_republishRequestCount;
		private uint m_republishMessageRequestCount;
		private uint m_republishMessageCount;
		private uint m_transferRequestCount;
		private uint m_transferredToAltClientCount;
		private uint m_transferredToSameClientCount;
		private uint m_publishRequestCount;
		private uint m_dataChangeNotificationsCount;
		private uint m_eventNotificationsCount;
		private uint m_notificationsCount;
		private uint m_latePublishRequestCount;
		private uint m_currentKeepAliveCount;
		private uint m_currentLifetimeCount;
		private uint m_unacknowledgedMessageCount;
		private uint m_discardedMessageCount;
		private uint m_monitoredItemCount;
		private uint m_disabledMonitoredItemCount;
		private uint m_monitoringQueueOverflowCount;
		private uint m_nextSequenceNumber;
		private uint m_eventQueueOverFlowCount;
		#endregion
	}
	#endregion
}
