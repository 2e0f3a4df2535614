using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region SubscriptionAcknowledgement Class
	/// <summary>
	/// The SubscriptionAcknowledgement structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class SubscriptionAcknowledgement : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public SubscriptionAcknowledgement()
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
			m_subscriptionId = (uint)0;
			m_sequenceNumber = (uint)0;
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SubscriptionId.
		/// </summary>
		[DataMember(Name = "SubscriptionId", IsRequired = false, Order = 1)]
		public uint SubscriptionId
		{
			get { return m_subscriptionId; }
			set { m_subscriptionId = value; }
		}

		/// <summary>
		/// The SequenceNumber.
		/// </summary>
		[DataMember(Name = "SequenceNumber", IsRequired = false, Order = 2)]
		public uint SequenceNumber
		{
			get { return m_sequenceNumber; }
			set { m_sequenceNumber = value; }
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for SubscriptionAcknowledgement.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.SubscriptionAcknowledgement; } }

		/// <summary>
		/// The BinaryEncodingId for SubscriptionAcknowledgement.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.SubscriptionAcknowledgement_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for SubscriptionAcknowledgement.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.SubscriptionAcknowledgement_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("SubscriptionId", SubscriptionId);
			encoder.WriteUInt32("SequenceNumber", SequenceNumber);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			SubscriptionId = decoder.ReadUInt32("SubscriptionId");
			SequenceNumber = decoder.ReadUInt32("SequenceNumber");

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

			SubscriptionAcknowledgement value = encodeable as SubscriptionAcknowledgement;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_subscriptionId, value.m_subscriptionId)) return false;
			if (!TypeUtils.IsEqual(m_sequenceNumber, value.m_sequenceNumber)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			SubscriptionAcknowledgement clone = (SubscriptionAcknowledgement)this.MemberwiseClone();

			clone.m_subscriptionId = (uint)TypeUtils.Clone(m_subscriptionId);
			clone.m_sequenceNumber = (uint)TypeUtils.Clone(m_sequenceNumber);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_subscriptionId;
		private uint m_sequenceNumber;
		#endregion
	}
	#endregion
}
