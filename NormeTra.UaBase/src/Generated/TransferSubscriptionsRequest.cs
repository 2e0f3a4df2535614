using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region TransferSubscriptionsRequest Class
	/// <summary>
	/// The TransferSubscriptionsRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class TransferSubscriptionsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public TransferSubscriptionsRequest()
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
			m_subscriptionIds = new UInt32Collection();
			m_sendInitialValues = false;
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
		/// The SubscriptionIds.
		/// </summary>
		[DataMember(Name = "SubscriptionIds", IsRequired = false, Order = 2)]
		public UInt32Collection SubscriptionIds
		{
			get { return m_subscriptionIds; }

			set
			{
				m_subscriptionIds = value;

				if (value == null)
				{
					m_subscriptionIds = new UInt32Collection();
				}
			}
		}

		/// <summary>
		/// The SendInitialValues.
		/// </summary>
		[DataMember(Name = "SendInitialValues", IsRequired = false, Order = 3)]
		public bool SendInitialValues
		{
			get { return m_sendInitialValues; }
			set { m_sendInitialValues = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for TransferSubscriptionsRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.TransferSubscriptionsRequest; } }

		/// <summary>
		/// The BinaryEncodingId for TransferSubscriptionsRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.TransferSubscriptionsRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for TransferSubscriptionsRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.TransferSubscriptionsRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32Array("SubscriptionIds", SubscriptionIds);
			encoder.WriteBoolean("SendInitialValues", SendInitialValues);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			SubscriptionIds = decoder.ReadUInt32Array("SubscriptionIds");
			SendInitialValues = decoder.ReadBoolean("SendInitialValues");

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

			TransferSubscriptionsRequest value = encodeable as TransferSubscriptionsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionIds, value.m_subscriptionIds)) return false;
			if (!TypeUtils.IsEqual(m_sendInitialValues, value.m_sendInitialValues)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			TransferSubscriptionsRequest clone = (TransferSubscriptionsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_subscriptionIds = (UInt32Collection)TypeUtils.Clone(m_subscriptionIds);
			clone.m_sendInitialValues = (bool)TypeUtils.Clone(m_sendInitialValues);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private UInt32Collection m_subscriptionIds;
		private bool m_sendInitialValues;
		#endregion
	}
	#endregion
}
