using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
	#region HistoryEvent Class
	/// <summary>
	/// The HistoryEvent structure.
	/// </summary>
	[DataContract(Namespace = "http://opcfoundation.org/UA/2008/02/Types.xsd")]
	public class HistoryEvent : IEncodeable, ICloneable
	{
		#region Constructors
		/// <summary>
		/// The default constructor.
		/// </summary>
		public HistoryEvent()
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
			m_events = new HistoryEventFieldListCollection();
		}
		#endregion

		#region Public Properties
		/// <summary>
		/// The Events.
		/// </summary>
		[DataMember(Name = "Events", IsRequired = false, Order = 1)]
		public HistoryEventFieldListCollection Events
		{
			get { return m_events; }

			set
			{
				m_events = value;

				if (value == null)
				{
					m_events = new HistoryEventFieldListCollection();
				}
			}
		}
		#endregion

		#region IEncodeable Members
		/// <summary>
		/// The DataType Id for HistoryEvent.
		/// </summary>
		public virtual ExpandedNodeId TypeId { get { return DataTypeIds.HistoryEvent; } }

		/// <summary>
		/// The BinaryEncodingId for HistoryEvent.
		/// </summary>
		public virtual ExpandedNodeId BinaryEncodingId { get { return ObjectIds.HistoryEvent_Encoding_DefaultBinary; } }

		/// <summary>
		/// The XmlEncodingId for HistoryEvent.
		/// </summary>
		public virtual ExpandedNodeId XmlEncodingId { get { return ObjectIds.HistoryEvent_Encoding_DefaultXml; } }

		/// <summary>
		/// Encodes the object.
		/// </summary>
		public virtual void Encode(IEncoder encoder)
		{
			encoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			encoder.WriteEncodeableArray("Events", Events.ToArray(), typeof(HistoryEventFieldList));

			encoder.PopNamespace();
		}

		/// <summary>
		/// Decodes the object.
		/// </summary>
		public virtual void Decode(IDecoder decoder)
		{
			decoder.PushNamespace("http://opcfoundation.org/UA/2008/02/Types.xsd");

			Events = (HistoryEventFieldListCollection)(HistoryEventFieldList[])decoder.ReadEncodeableArray("Events", typeof(HistoryEventFieldList));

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

			HistoryEvent value = encodeable as HistoryEvent;

			if (value == null)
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
		public virtual object Clone()
		{
			HistoryEvent clone = (HistoryEvent)this.MemberwiseClone();

			clone.m_events = (HistoryEventFieldListCollection)TypeUtils.Clone(m_events);

			return clone;
		}
		#endregion

		#region Private Fields
		private HistoryEventFieldListCollection m_events;
		#endregion
	}
	#endregion
}
