using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SetPublishingModeRequest Class
	/// <summary>
	/// The SetPublishingModeRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SetPublishingModeRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SetPublishingModeRequest()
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
			m_publishingEnabled = false;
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
		/// The PublishingEnabled.
		/// </summary>
		[DataMember(Name = "PublishingEnabled", IsRequired = false, Order = 2)]
		public bool PublishingEnabled
		{
			get { return m_publishingEnabled; }
			set { m_publishingEnabled = value; }
		}

		/// <summary>
		/// The SubscriptionIds.
		/// </summary>
		[DataMember(Name = "SubscriptionIds", IsRequired = false, Order = 3)]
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
		/// The DataType Id for SetPublishingModeRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SetPublishingModeRequest; } }

		/// <summary>
		/// The BinaryEncodingId for SetPublishingModeRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SetPublishingModeRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SetPublishingModeRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SetPublishingModeRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteBoolean("PublishingEnabled", PublishingEnabled);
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
			PublishingEnabled = decoder.ReadBoolean("PublishingEnabled");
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

			SetPublishingModeRequest value = encodeable as SetPublishingModeRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_publishingEnabled, value.m_publishingEnabled)) return false;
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
			SetPublishingModeRequest clone = (SetPublishingModeRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_publishingEnabled = (bool)TypeUtils.Clone(m_publishingEnabled);
			clone.m_subscriptionIds = (UInt32Collection)TypeUtils.Clone(m_subscriptionIds);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private bool m_publishingEnabled;
		private UInt32Collection m_subscriptionIds;
		#endregion
	}
	#endregion
}
