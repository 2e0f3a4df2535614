using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region PublishResponse Class
	/// <summary>
	/// The PublishResponse structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class PublishResponse : IEncodeable, ICloneable, IServiceResponse
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public PublishResponse()
		{
			// Every construction path ends in Initialize, so collections and nested structures
			// start non-null.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer skips constructors. This hook supplies the same defaults
			// before members are applied.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			// ResponseHeader and NotificationMessage start as new instances, but their setters
			// keep a null assignment as null.
			m_responseHeader = new ResponseHeader();
			m_subscriptionId = (uint)0;
			m_availableSequenceNumbers = new UInt32Collection();
			m_moreNotifications = false;
			m_notificationMessage = new NotificationMessage();
			m_results = new StatusCodeCollection();
			m_diagnosticInfos = new DiagnosticInfoCollection();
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
		/// The AvailableSequenceNumbers.
		/// </summary>
		[DataMember(Name = "AvailableSequenceNumbers", IsRequired = false, Order = 3)]
		public UInt32Collection AvailableSequenceNumbers
		{
			get { return m_availableSequenceNumbers; }

			set
			{
				// A null assignment becomes an empty collection, so the array writers in Encode
				// never receive null from this property.
				m_availableSequenceNumbers = value;

				if (value == null)
				{
					m_availableSequenceNumbers = new UInt32Collection();
				}
			}
		}

		/// <summary>
		/// The MoreNotifications.
		/// </summary>
		[DataMember(Name = "MoreNotifications", IsRequired = false, Order = 4)]
		public bool MoreNotifications
		{
			get { return m_moreNotifications; }
			set { m_moreNotifications = value; }
		}

		/// <summary>
		/// The NotificationMessage.
		/// </summary>
		[DataMember(Name = "NotificationMessage", IsRequired = false, Order = 5)]
		public NotificationMessage NotificationMessage
		{
			get { return m_notificationMessage; }
			set { m_notificationMessage = value; }
		}

		/// <summary>
		/// The Results.
		/// </summary>
		[DataMember(Name = "Results", IsRequired = false, Order = 6)]
		public StatusCodeCollection Results
		{
			get { return m_results; }

			set
			{
				m_results = value;

				if (value == null)
				{
					m_results = new StatusCodeCollection();
				}
			}
		}

		/// <summary>
		/// The DiagnosticInfos.
		/// </summary>
		[DataMember(Name = "DiagnosticInfos", IsRequired = false, Order = 7)]
		public DiagnosticInfoCollection DiagnosticInfos
		{
			get { return m_diagnosticInfos; }

			set
			{
				m_diagnosticInfos = value;

				if (value == null)
				{
					m_diagnosticInfos = new DiagnosticInfoCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for PublishResponse.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.PublishResponse; } }

		/// <summary>
		/// The BinaryEncodingId for PublishResponse.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.PublishResponse_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for PublishResponse.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.PublishResponse_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// The namespace push and pop must stay paired. The binary form is positional, so
			// Decode must read the seven fields in this exact order.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is written with WriteEncodeable but read back through DecodeHelpers. Both
			// sides must keep producing and accepting the same encoded header.
			encoder.WriteEncodeable("ResponseHeader", ResponseHeader, typeof(ResponseHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			// AvailableSequenceNumbers, Results and DiagnosticInfos use typed array writers. Their
			// setters guarantee none of them is null here.
			encoder.WriteUInt32Array("AvailableSequenceNumbers", AvailableSequenceNumbers);
			encoder.WriteBoolean("MoreNotifications", MoreNotifications);
			encoder.WriteEncodeable("NotificationMessage", NotificationMessage, typeof(NotificationMessage));
			encoder.WriteStatusCodeArray("Results", Results);
			encoder.WriteDiagnosticInfoArray("DiagnosticInfos", DiagnosticInfos);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is read through DecodeHelpers rather than ReadEncodeable. It still has to
			// come first, matching the write order in Encode.
			ResponseHeader = DecodeHelpers.DecodeResponseHeader(decoder, true);
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			// Array results pass through the setters, so a null array becomes an empty collection.
			AvailableSequenceNumbers = decoder.ReadUInt32Array("AvailableSequenceNumbers");
			MoreNotifications = decoder.ReadBoolean("MoreNotifications");
			NotificationMessage = (NotificationMessage)decoder.ReadEncodeable("NotificationMessage", typeof(NotificationMessage));
			Results = decoder.ReadStatusCodeArray("Results");
			DiagnosticInfos = decoder.ReadDiagnosticInfoArray("DiagnosticInfos");

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// The same reference is equal at once. A null or non-PublishResponse argument fails
			// the as-cast and returns false.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			PublishResponse value = encodeable as PublishResponse;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_responseHeader, value.m_responseHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_availableSequenceNumbers, value.m_availableSequenceNumbers)) return false;
			if (!TypeUtils.IsEqual(m_moreNotifications, value.m_moreNotifications)) return false;
			if (!TypeUtils.IsEqual(m_notificationMessage, value.m_notificationMessage)) return false;
			if (!TypeUtils.IsEqual(m_results, value.m_results)) return false;
			if (!TypeUtils.IsEqual(m_diagnosticInfos, value.m_diagnosticInfos)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone alone would share the header, message and collections with the
			// original. Each reference field is therefore reassigned from TypeUtils.Clone,
			// bypassing the setters.
			PublishResponse clone = (PublishResponse)this.MemberwiseClone();

			clone.m_responseHeader = (ResponseHeader)TypeUtils.Clone(m_responseHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(m_subscriptionId);
			clone.m_availableSequenceNumbers = (UInt32Collection)TypeUtils.Clone(m_availableSequenceNumbers);
			clone.m_moreNotifications = (bool)TypeUtils.Clone(m_moreNotifications);
			clone.m_notificationMessage = (NotificationMessage)TypeUtils.Clone(m_notificationMessage);
			clone.m_results = (StatusCodeCollection)TypeUtils.Clone(m_results);
			clone.m_diagnosticInfos = (DiagnosticInfoCollection)TypeUtils.Clone(m_diagnosticInfos);

			return clone;
		}
		#endregion

		#region Private Fields
		private ResponseHeader m_responseHeader;
		private uint m_subscriptionId;
		private UInt32Collection m_availableSequenceNumbers;
		private bool m_moreNotifications;
		private NotificationMessage m_notificationMessage;
		private StatusCodeCollection m_results;
		private DiagnosticInfoCollection m_diagnosticInfos;
		#endregion
	}
	#endregion
}
