using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SetTriggeringRequest Class
	/// <summary>
	/// The SetTriggeringRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SetTriggeringRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SetTriggeringRequest()
		{
			// The constructor and deserialization both funnel into Initialize, so the defaults are
			// defined in one place.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// Runs before DataContractSerializer fills members, since it skips constructors. This
			// keeps both link lists non-null even when a member is absent from the payload.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_requestHeader = new RequestHeader();
			m_subscriptionId = (uint)0;
			m_triggeringItemId = (uint)0;
			// Both link lists start empty. Their setters map null back to an empty collection, so
			// they are never null after construction.
			m_linksToAdd = new UInt32Collection();
			m_linksToRemove = new UInt32Collection();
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
		/// The TriggeringItemId.
		/// </summary>
		[DataMember(Name = "TriggeringItemId", IsRequired = false, Order = 3)]
		public uint TriggeringItemId
		{
			get { return m_triggeringItemId; }
			set { m_triggeringItemId = value; }
		}

		/// <summary>
		/// The LinksToAdd.
		/// </summary>
		[DataMember(Name = "LinksToAdd", IsRequired = false, Order = 4)]
		public UInt32Collection LinksToAdd
		{
			get { return m_linksToAdd; }

			set
			{
				m_linksToAdd = value;

				// This also covers a null array returned by ReadUInt32Array during Decode.
				if (value == null)
				{
					m_linksToAdd = new UInt32Collection();
				}
			}
		}

		/// <summary>
		/// The LinksToRemove.
		/// </summary>
		[DataMember(Name = "LinksToRemove", IsRequired = false, Order = 5)]
		public UInt32Collection LinksToRemove
		{
			get { return m_linksToRemove; }

			set
			{
				m_linksToRemove = value;

				if (value == null)
				{
					m_linksToRemove = new UInt32Collection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SetTriggeringRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SetTriggeringRequest; } }

		/// <summary>
		/// The BinaryEncodingId for SetTriggeringRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SetTriggeringRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SetTriggeringRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SetTriggeringRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Field order here must match Decode and the DataMember Order values. Binary encoding
			// carries no names, so a swapped pair would decode into the wrong property.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteUInt32("TriggeringItemId", TriggeringItemId);
			encoder.WriteUInt32Array("LinksToAdd", LinksToAdd);
			encoder.WriteUInt32Array("LinksToRemove", LinksToRemove);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header is decoded first through DecodeHelpers, mirroring its position in Encode.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			TriggeringItemId = decoder.ReadUInt32("TriggeringItemId");
			// Adds are read before removes, in the same sequence Encode writes them.
			LinksToAdd = decoder.ReadUInt32Array("LinksToAdd");
			LinksToRemove = decoder.ReadUInt32Array("LinksToRemove");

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

			SetTriggeringRequest value = encodeable as SetTriggeringRequest;

			if (value == null)
			{
				return false;
			}

			// Comparison stops at the first differing field and returns false.
			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_triggeringItemId, value.m_triggeringItemId)) return false;
			if (!TypeUtils.IsEqual(m_linksToAdd, value.m_linksToAdd)) return false;
			if (!TypeUtils.IsEqual(m_linksToRemove, value.m_linksToRemove)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// A field added to this class must also be reassigned here, or the clone shares it
			// with the original through MemberwiseClone.
			SetTriggeringRequest clone = (SetTriggeringRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(m_subscriptionId);
			clone.m_triggeringItemId = (uint)TypeUtils.Clone(m_triggeringItemId);
			clone.m_linksToAdd = (UInt32Collection)TypeUtils.Clone(m_linksToAdd);
			clone.m_linksToRemove = (UInt32Collection)TypeUtils.Clone(m_linksToRemove);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private uint m_triggeringItemId;
		private UInt32Collection m_linksToAdd;
		private UInt32Collection m_linksToRemove;
		#endregion
	}
	#endregion
}
