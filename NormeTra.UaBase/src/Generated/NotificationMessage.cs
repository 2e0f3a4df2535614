using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region NotificationMessage Class
	/// <summary>
	/// The NotificationMessage structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class NotificationMessage : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public NotificationMessage()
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
			m_sequenceNumber = (uint)0;
			m_publishTime = DateTime.MinValue;
			m_notificationData = new ExtensionObjectCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The SequenceNumber.
		/// </summary>
		[DataMember(Name = "SequenceNumber", IsRequired = false, Order = 1)]
		public uint SequenceNumber
		{
			get { return m_sequenceNumber; }
			set { m_sequenceNumber = value; }
		}

		/// <summary>
		/// The PublishTime.
		/// </summary>
		[DataMember(Name = "PublishTime", IsRequired = false, Order = 2)]
		public DateTime PublishTime
		{
			get { return m_publishTime; }
			set { m_publishTime = value; }
		}

		/// <summary>
		/// The NotificationData.
		/// </summary>
		[DataMember(Name = "NotificationData", IsRequired = false, Order = 3)]
		public ExtensionObjectCollection NotificationData
		{
			get { return m_notificationData; }

			set
			{
				m_notificationData = value;

				if (value == null)
				{
					m_notificationData = new ExtensionObjectCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for NotificationMessage.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.NotificationMessage; } }

		/// <summary>
		/// The BinaryEncodingId for NotificationMessage.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.NotificationMessage_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for NotificationMessage.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.NotificationMessage_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteUInt32("SequenceNumber", SequenceNumber);
			encoder.WriteDateTime("PublishTime", PublishTime);
			encoder.WriteExtensionObjectArray("NotificationData", NotificationData);

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			SequenceNumber = decoder.ReadUInt32("SequenceNumber");
			PublishTime = decoder.ReadDateTime("PublishTime");
			NotificationData = decoder.ReadExtensionObjectArray("NotificationData");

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

			NotificationMessage value = encodeable as NotificationMessage;

			if (value == null)
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_sequenceNumber, value.m_sequenceNumber)) return false;
			if (!TypeUtils.IsEqual(m_publishTime, value.m_publishTime)) return false;
			if (!TypeUtils.IsEqual(m_notificationData, value.m_notificationData)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public virtual object Clone()
		{
			NotificationMessage clone = (NotificationMessage)this.MemberwiseClone();

			clone.m_sequenceNumber = (uint)TypeUtils.Clone(m_sequenceNumber);
			clone.m_publishTime = (DateTime)TypeUtils.Clone(m_publishTime);
			clone.m_notificationData = (ExtensionObjectCollection)TypeUtils.Clone(m_notificationData);

			return clone;
		}
		#endregion

		#region Private Fields
		private uint m_sequenceNumber;
		private DateTime m_publishTime;
		private ExtensionObjectCollection m_notificationData;
		#endregion
	}
	#endregion
}
