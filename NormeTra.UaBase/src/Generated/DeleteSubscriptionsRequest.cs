using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region DeleteSubscriptionsRequest Class
	/// <summary>
	/// The DeleteSubscriptionsRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class DeleteSubscriptionsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public DeleteSubscriptionsRequest()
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
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for DeleteSubscriptionsRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.DeleteSubscriptionsRequest; } }

		/// <summary>
		/// The BinaryEncodingId for DeleteSubscriptionsRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.DeleteSubscriptionsRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for DeleteSubscriptionsRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.DeleteSubscriptionsRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32Array("SubscriptionIds", SubscriptionIds);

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

			DeleteSubscriptionsRequest value = encodeable as DeleteSubscriptionsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionIds, value.m_subscriptionIds)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			DeleteSubscriptionsRequest clone = (DeleteSubscriptionsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_subscriptionIds = (UInt32Collection)TypeUtils.Clone(m_subscriptionIds);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private UInt32Collection m_subscriptionIds;
		#endregion
	}
	#endregion
}
