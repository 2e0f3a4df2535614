using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region RepublishRequest Class
	/// <summary>
	/// The RepublishRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class RepublishRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public RepublishRequest()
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
			m_requestHeader = new RequestHeader();
			m_subscriptionId = (uint)0;
			m_retransmitSequenceNumber = (uint)0;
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
			set { m_requestHeader = value; }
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
		/// The RetransmitSequenceNumber.
		/// </summary>
		[DataMember(Name = "RetransmitSequenceNumber", IsRequired = false, Order = 3)]
		public uint RetransmitSequenceNumber
		{
			get { return m_retransmitSequenceNumber; }
			set { m_retransmitSequenceNumber = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for RepublishRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.RepublishRequest; } }

		/// <summary>
		/// The BinaryEncodingId for RepublishRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.RepublishRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for RepublishRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.RepublishRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteUInt32("RetransmitSequenceNumber", RetransmitSequenceNumber);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			RetransmitSequenceNumber = decoder.ReadUInt32("RetransmitSequenceNumber");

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

			RepublishRequest value = encodeable as RepublishRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_retransmitSequenceNumber, value.m_retransmitSequenceNumber)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			RepublishRequest clone = (RepublishRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(m_subscriptionId);
			clone.m_retransmitSequenceNumber = (uint)TypeUtils.Clone(m_retransmitSequenceNumber);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private uint m_retransmitSequenceNumber;
		#endregion
	}
	#endregion
}
