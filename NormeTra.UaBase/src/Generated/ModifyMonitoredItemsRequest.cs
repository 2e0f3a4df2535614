using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region ModifyMonitoredItemsRequest Class
	/// <summary>
	/// The ModifyMonitoredItemsRequest structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class ModifyMonitoredItemsRequest : IEncodeable, ICloneable, IServiceRequest
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public ModifyMonitoredItemsRequest()
		{
			// Field defaults live in Initialize so that construction and deserialization start
			// from the same state.
			Initialize();
		}

		/// <summary>
		/// Called by the .NET framework during deserialization.
		/// </summary>
		[OnDeserializing]
		private void Initialize(StreamingContext context)
		{
			// DataContractSerializer does not run constructors, so without this call the header
			// and item collection would stay null. Members marked IsRequired = false that are
			// absent from the input keep these defaults.
			Initialize();
		}

		/// <summary>
		/// Sets private members to default values.
		/// </summary>
		private void Initialize()
		{
			m_requestHeader = new RequestHeader();
			m_subscriptionId = (uint)0;
			m_timestampsToReturn = (TimestampsToReturn)0;
			// This must stay non-null because Encode calls ItemsToModify.ToArray() with no null
			// check.
			m_itemsToModify = new MonitoredItemModifyRequestCollection();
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
		/// The TimestampsToReturn.
		/// </summary>
		[DataMember(Name = "TimestampsToReturn", IsRequired = false, Order = 3)]
		public TimestampsToReturn TimestampsToReturn
		{
			get { return m_timestampsToReturn; }
			set { m_timestampsToReturn = value; }
		}

		/// <summary>
		/// The ItemsToModify.
		/// </summary>
		[DataMember(Name = "ItemsToModify", IsRequired = false, Order = 4)]
		public MonitoredItemModifyRequestCollection ItemsToModify
		{
			get { return m_itemsToModify; }

			set
			{
				m_itemsToModify = value;

				// Null is swapped for an empty collection, so the getter never returns null and an
				// absent array reads back as zero items.
				if (value == null)
				{
					m_itemsToModify = new MonitoredItemModifyRequestCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for ModifyMonitoredItemsRequest.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.ModifyMonitoredItemsRequest; } }

		/// <summary>
		/// The BinaryEncodingId for ModifyMonitoredItemsRequest.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.ModifyMonitoredItemsRequest_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for ModifyMonitoredItemsRequest.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.ModifyMonitoredItemsRequest_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			// Fields are written in the same order Decode reads them. The binary encoding is
			// positional, so reordering one side alone shifts every later field. Each Push must be
			// matched by a Pop.
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeable("RequestHeader", RequestHeader, typeof(RequestHeader));
			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteEnumerated("TimestampsToReturn", TimestampsToReturn);
			encoder.WriteEncodeableArray("ItemsToModify", ItemsToModify.ToArray(), typeof(MonitoredItemModifyRequest));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			// The header goes through a helper here but through WriteEncodeable in Encode, so both
			// paths must cover the same fields.
			RequestHeader = DecodeHelpers.DecodeRequestHeader(decoder, true);
			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			TimestampsToReturn = (TimestampsToReturn)decoder.ReadEnumerated("TimestampsToReturn", typeof(TimestampsToReturn));
			// The result is assigned through the property, whose setter turns null into an empty
			// collection.
			ItemsToModify = (MonitoredItemModifyRequestCollection)(MonitoredItemModifyRequest[])decoder.ReadEncodeableArray("ItemsToModify", typeof(MonitoredItemModifyRequest));

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public virtual bool IsEqual(IEncodeable encodeable)
		{
			// Comparing an object with itself returns true without visiting any fields.
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			// "as" yields null for a null argument or another type, and both cases compare
			// unequal.
			ModifyMonitoredItemsRequest value = encodeable as ModifyMonitoredItemsRequest;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_requestHeader, value.m_requestHeader)) return false;
			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_timestampsToReturn, value.m_timestampsToReturn)) return false;
			if (!TypeUtils.IsEqual(m_itemsToModify, value.m_itemsToModify)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			// MemberwiseClone shares reference fields. The header and the item collection are
			// replaced below so that the clone does not alias them.
			ModifyMonitoredItemsRequest clone = (ModifyMonitoredItemsRequest)this.MemberwiseClone();

			clone.m_requestHeader = (RequestHeader)TypeUtils.Clone(m_requestHeader);
			clone.m_subscriptionId = (uint)TypeUtils.Clone(m_subscriptionId);
			clone.m_timestampsToReturn = (TimestampsToReturn)TypeUtils.Clone(m_timestampsToReturn);
			clone.m_itemsToModify = (MonitoredItemModifyRequestCollection)TypeUtils.Clone(m_itemsToModify);

			return clone;
		}
		#endregion

		#region Private Fields
		private RequestHeader m_requestHeader;
		private uint m_subscriptionId;
		private TimestampsToReturn m_timestampsToReturn;
		private MonitoredItemModifyRequestCollection m_itemsToModify;
		#endregion
	}
	#endregion
}
