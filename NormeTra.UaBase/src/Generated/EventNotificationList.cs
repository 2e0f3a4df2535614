using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region EventNotificationList Class
	/// <summary>
	/// The EventNotificationList structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class EventNotificationList : NotificationData
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public EventNotificationList()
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
			m_events = new EventFieldListCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Events.
		/// </summary>
		[DataMember(Name = "Events", IsRequired = false, Order = 1)]
		public EventFieldListCollection Events
		{
			get { return m_events; }

			set
			{
				m_events = value;

				if (value == null)
				{
					m_events = new EventFieldListCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for EventNotificationList.
		/// </summary>
		public override ExpandedNodeId TypeId { get { return DataTypeIds.EventNotificationList; } }

		/// <summary>
		/// The BinaryEncodingId for EventNotificationList.
		/// </summary>
		public override ExpandedNodeId BinaryEncodingId { get { return ObjectIds.EventNotificationList_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for EventNotificationList.
		/// </summary>
		public override ExpandedNodeId XmlEncodingId { get { return ObjectIds.EventNotificationList_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public override void Encode(IEncoder encoder)
		{
			base.Encode(encoder);

			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("Events", Events.ToArray(), typeof(EventFieldList));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public override void Decode(IDecoder decoder)
		{
			base.Decode(decoder);

			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Events = (EventFieldListCollection)(EventFieldList[])decoder.ReadEncodeableArray("Events", typeof(EventFieldList));

			decoder.PopNamespace();
		}

		/// <summary>
		/// Checks if the object is equal to the specified encodeable.
		/// </summary>
		public override bool IsEqual(IEncodeable encodeable)
		{
			if (Object.ReferenceEquals(this, encodeable))
			{
				return true;
			}

			EventNotificationList value = encodeable as EventNotificationList;

			if (value == null)
			{
				return false;
			}

			if (!base.IsEqual(encodeable))
			{
				return false;
			}

			if (!TypeUtils.IsEqual(m_events, value.m_events)) return false;

			return true;
		}
		#endregion

		#region ICloneable Members
		/// <summary>
		/// Creates a deep copy of the object.
		/// </summary>
		public override object Clone()
		{
			EventNotificationList clone = (EventNotificationList)base.Clone();

			clone.m_events = (EventFieldListCollection)TypeUtils.Clone(m_events);

			return clone;
		}
		#endregion

		#region Private Fields
		private EventFieldListCollection m_events;
		#endregion
	}
	#endregion
}
