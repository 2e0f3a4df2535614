using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ServerDiagnosticsSummaryDataType Class
	/// <summary>
	/// The ServerDiagnosticsSummaryDataType structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ServerDiagnosticsSummaryDataType : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ServerDiagnosticsSummaryDataType()
		{
			// The constructor and the deserialization callback share Initialize, so both start
			// with all counters at zero.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not call constructors, so this callback is what sets the
			// defaults before members are read. No member is required, so a counter missing from
			// the input stays zero.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// All twelve counters start at zero.
			m_serverViewCount = (uint)0;
			m_currentSessionCount = (uint)0;
			m_cumulatedSessionCount = (uint)0;
			m_securityRejectedSessionCount = (uint)0;
			m_rejectedSessionCount = (uint)0;
			m_sessionTimeoutCount = (uint)0;
			m_sessionAbortCount = (uint)0;
			m_currentSubscriptionCount = (uint)0;
			m_cumulatedSubscriptionCount = (uint)0;
			m_publishingIntervalCount = (uint)0;
			m_securityRejectedRequestsCount = (uint)0;
			m_rejectedRequestsCount = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The ServerViewCount.
		/// </summary>
		[DataMember(Name = "ServerViewCount", IsRequired = false, Order = 1)]
		public uint ServerViewCount
		{
			get { return m_serverViewCount; }
			set { m_serverViewCount = value; }
		}

		/// <summary>
		/// The CurrentSessionCount.
		/// </summary>
		[DataMember(Name = "CurrentSessionCount", IsRequired = false, Order = 2)]
		public uint CurrentSessionCount
		{
			get { return m_currentSessionCount; }
			set { m_currentSessionCount = value; }
		}

		/// <summary>
		/// The CumulatedSessionCount.
		/// </summary>
		[DataMember(Name = "CumulatedSessionCount", IsRequired = false, Order = 3)]
		public uint CumulatedSessionCount
		{
			get { return m_cumulatedSessionCount; }
			set { m_cumulatedSessionCount = value; }
		}

		/// <summary>
		/// The SecurityRejectedSessionCount.
		/// </summary>
		[DataMember(Name = "SecurityRejectedSessionCount", IsRequired = false, Order = 4)]
		public uint SecurityRejectedSessionCount
		{
			get { return m_securityRejectedSessionCount; }
			set { m_securityRejectedSessionCount = value; }
		}

		/// <summary>
		/// The RejectedSessionCount.
		/// </summary>
		[DataMember(Name = "RejectedSessionCount", IsRequired = false, Order = 5)]
		public uint RejectedSessionCount
		{
			get { return m_rejectedSessionCount; }
			set { m_rejectedSessionCount = value; }
		}

		/// <summary>
		/// The SessionTimeoutCount.
		/// </summary>
		[DataMember(Name = "SessionTimeoutCount", IsRequired = false, Order = 6)]
		public uint SessionTimeoutCount
		{
			get { return m_sessionTimeoutCount; }
			set { m_sessionTimeoutCount = value; }
		}

		/// <summary>
		/// The SessionAbortCount.
		/// </summary>
		[DataMember(Name = "SessionAbortCount", IsRequired = false, Order = 7)]
		public uint SessionAbortCount
		{
			get { return m_sessionAbortCount; }
			set { m_sessionAbortCount = value; }
		}

		/// <summary>
		/// The CurrentSubscriptionCount.
		/// </summary>
		[DataMember(Name = "CurrentSubscriptionCount", IsRequired = false, Order = 8)]
		public uint CurrentSubscriptionCount
		{
			get { return m_currentSubscriptionCount; }
			set { m_currentSubscriptionCount = value; }
		}

		/// <summary>
		/// The CumulatedSubscriptionCount.
		/// </summary>
		[DataMember(Name = "CumulatedSubscriptionCount", IsRequired = false, Order = 9)]
		public uint CumulatedSubscriptionCount
		{
			get { return m_cumulatedSubscriptionCount; }
			set { m_cumulatedSubscriptionCount = value; }
		}

		/// <summary>
		/// The PublishingIntervalCount.
		/// </summary>
		[DataMember(Name = "PublishingIntervalCount", IsRequired = false, Order = 10)]
		public uint PublishingIntervalCount
		{
			get { return m_publishingIntervalCount; }
			set { m_publishingIntervalCount = value; }
		}

		/// <summary>
		/// The SecurityRejectedRequestsCount.
		/// </summary>
		[DataMember(Name = "SecurityRejectedRequestsCount", IsRequired = false, Order = 11)]
		public uint SecurityRejectedRequestsCount
		{
			get { return m_securityRejectedRequestsCount; }
			set { m_securityRejectedRequestsCount = value; }
		}

		/// <summary>
		/// The RejectedRequestsCount.
		/// </summary>
		[DataMember(Name = "RejectedRequestsCount", IsRequired = false, Order = 12)]
		public uint RejectedRequestsCount
		{
			get { return m_rejectedRequestsCount; }
			set { m_rejectedRequestsCount = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ServerDiagnosticsSummaryDataType.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ServerDiagnosticsSummaryDataType; } }

		/// <summary>
		/// The BinaryEncodingId for ServerDiagnosticsSummaryDataType.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ServerDiagnosticsSummaryDataType_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ServerDiagnosticsSummaryDataType.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ServerDiagnosticsSummaryDataType_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Push and Pop must stay paired around the twelve writes. A return or throw between
			// them would leave the namespace pushed.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The write order must match Decode and the DataMember Order values 1 to 12. Every
			// field is UInt32, so a mismatch never fails. For example, writing
			// RejectedSessionCount before SecurityRejectedSessionCount while Decode keeps its
			// order would silently swap the two values on read. A new field is safest added at the
			// end of all three sequences.
			encoder.WriteUInt32("ServerViewCount", ServerViewCount);
			encoder.WriteUInt32("CurrentSessionCount", CurrentSessionCount);
			encoder.WriteUInt32("CumulatedSessionCount", CumulatedSessionCount);
			encoder.WriteUInt32("SecurityRejectedSessionCount", SecurityRejectedSessionCount);
			encoder.WriteUInt32("RejectedSessionCount", RejectedSessionCount);
			encoder.WriteUInt32("SessionTimeoutCount", SessionTimeoutCount);
			encoder.WriteUInt32("SessionAbortCount", SessionAbortCount);
			encoder.WriteUInt32("CurrentSubscriptionCount", CurrentSubscriptionCount);
			encoder.WriteUInt32("CumulatedSubscriptionCount", CumulatedSubscriptionCount);
			encoder.WriteUInt32("PublishingIntervalCount", PublishingIntervalCount);
			encoder.WriteUInt32("SecurityRejectedRequestsCount", SecurityRejectedRequestsCount);
			encoder.WriteUInt32("RejectedRequestsCount", RejectedRequestsCount);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// Reads follow the exact sequence Encode writes, one UInt32 per counter.
			ServerViewCount = decoder.ReadUInt32("ServerViewCount");
			CurrentSessionCount = decoder.ReadUInt32("CurrentSessionCount");
			CumulatedSessionCount = decoder.ReadUInt32("CumulatedSessionCount");
			SecurityRejectedSessionCount = decoder.ReadUInt32("SecurityRejectedSessionCount");
			RejectedSessionCount = decoder.ReadUInt32("RejectedSessionCount");
			SessionTimeoutCount = decoder.ReadUInt32("SessionTimeoutCount");
			SessionAbortCount = decoder.ReadUInt32("SessionAbortCount");
			CurrentSubscriptionCount = decoder.ReadUInt32("CurrentSubscriptionCount");
			CumulatedSubscriptionCount = decoder.ReadUInt32("CumulatedSubscriptionCount");
			PublishingIntervalCount = decoder.ReadUInt32("PublishingIntervalCount");
			SecurityRejectedRequestsCount = decoder.ReadUInt32("SecurityRejectedRequestsCount");
			RejectedRequestsCount = decoder.ReadUInt32("RejectedRequestsCount");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same instance is equal without comparing the twelve fields.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// The as cast gives null for a null argument or a different type, so either returns
			// false. A subclass instance passes and is compared on these fields only.
			ServerDiagnosticsSummaryDataType value = encodeable as ServerDiagnosticsSummaryDataType;

			if (value == null)
			{
				return false;
			}

			// The first mismatching counter ends the comparison. A field added to the class needs
			// its own line here, or objects differing only in that field compare equal.
			if (!TypeUtils.IsEqual(m_serverViewCount, value.m_serverViewCount)) return false;
			if (!TypeUtils.IsEqual(m_currentSessionCount, value.m_currentSessionCount)) return false;
			if (!TypeUtils.IsEqual(m_cumulatedSessionCount, value.m_cumulatedSessionCount)) return false;
			if (!TypeUtils.IsEqual(m_securityRejectedSessionCount, value.m_securityRejectedSessionCount)) return false;
			if (!TypeUtils.IsEqual(m_rejectedSessionCount, value.m_rejectedSessionCount)) return false;
			if (!TypeUtils.IsEqual(m_sessionTimeoutCount, value.m_sessionTimeoutCount)) return false;
			if (!TypeUtils.IsEqual(m_sessionAbortCount, value.m_sessionAbortCount)) return false;
			if (!TypeUtils.IsEqual(m_currentSubscriptionCount, value.m_currentSubscriptionCount)) return false;
			if (!TypeUtils.IsEqual(m_cumulatedSubscriptionCount, value.m_cumulatedSubscriptionCount)) return false;
			if (!TypeUtils.IsEqual(m_publishingIntervalCount, value.m_publishingIntervalCount)) return false;
			if (!TypeUtils.IsEqual(m_securityRejectedRequestsCount, value.m_securityRejectedRequestsCount)) return false;
			if (!TypeUtils.IsEqual(m_rejectedRequestsCount, value.m_rejectedRequestsCount)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// All twelve fields are uint, so MemberwiseClone already gives the clone its own
			// values. The reassignments below store the same numbers again.
			ServerDiagnosticsSummaryDataType clone = (ServerDiagnosticsSummaryDataType)this.MemberwiseClone();

			clone.m_serverViewCount = (uint)TypeUtils.Clone(m_serverViewCount);
			clone.m_currentSessionCount = (uint)TypeUtils.Clone(m_currentSessionCount);
			clone.m_cumulatedSessionCount = (uint)TypeUtils.Clone(m_cumulatedSessionCount);
			clone.m_securityRejectedSessionCount = (uint)TypeUtils.Clone(m_securityRejectedSessionCount);
			clone.m_rejectedSessionCount = (uint)TypeUtils.Clone(m_rejectedSessionCount);
			clone.m_sessionTimeoutCount = (uint)TypeUtils.Clone(m_sessionTimeoutCount);
			clone.m_sessionAbortCount = (uint)TypeUtils.Clone(m_sessionAbortCount);
			clone.m_currentSubscriptionCount = (uint)TypeUtils.Clone(m_currentSubscriptionCount);
			clone.m_cumulatedSubscriptionCount = (uint)TypeUtils.Clone(m_cumulatedSubscriptionCount);
			clone.m_publishingIntervalCount = (uint)TypeUtils.Clone(m_publishingIntervalCount);
			clone.m_securityRejectedRequestsCount = (uint)TypeUtils.Clone(m_securityRejectedRequestsCount);
			clone.m_rejectedRequestsCount = (uint)TypeUtils.Clone(m_rejectedRequestsCount);

			return clone;
		}
		#endregion

		#region Private Fields
		/// <summary>
		/// Each counter is unsigned 32-bit, ranging from 0 to 4,294,967,295. Negative values cannot
		/// be stored.
		/// </summary>
		private uint m_serverViewCount;
		private uint m_currentSessionCount;
		private uint m_cumulatedSessionCount;
		private uint m_securityRejectedSessionCount;
		private uint m_rejectedSessionCount;
		private uint m_sessionTimeoutCount;
		private uint m_sessionAbortCount;
		private uint m_currentSubscriptionCount;
		private uint m_cumulatedSubscriptionCount;
		private uint m_publishingIntervalCount;
		private uint m_securityRejectedRequestsCount;
		private uint m_rejectedRequestsCount;
		#endregion
	}
	#endregion
}
